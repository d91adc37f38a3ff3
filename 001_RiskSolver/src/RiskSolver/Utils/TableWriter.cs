/*
 * Pushes a solver data frame into the first database's model as a table whose single partition is
 * an M expression. It creates the table or repoints an existing one, then requests a full refresh
 * so the engine reloads the data. Table names are derived from the frame's key.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.AnalysisServices.Tabular;
using Database = Microsoft.AnalysisServices.Tabular.Database;


namespace RiskSolver.Utils {
	public static class TableWriter{
		
		/// <summary>
		/// Example: " a..b " becomes " a__b ", then "_a__b_", then "_a_b_", and finally "a_b";
		/// blank input gives an empty string.
		/// </summary>
		internal static string NormalizeTableName(string name){
			if(string.IsNullOrWhiteSpace(name))
				return string.Empty;
			// Replace '.' and other invalid/special characters with '_'
			name = Regex.Replace(name, @"[.<>:""/\\|?*]", "_");
			// Replace spaces with '_'
			name = Regex.Replace(name, @"\s+", "_");
			// Collapse multiple '_' into one
			name = Regex.Replace(name, @"_+", "_");
			// Trim leading/trailing '_'
			name = Regex.Replace(name, @"^_+|_+$", "");
			return name;
		}

		public static void CreateOrReplaceTable(Server server, SolverDataFrame df){
			/* Get existing model */
			Microsoft.AnalysisServices.Tabular.Model model = server.Databases[0].Model;
			// The normalized name is written back onto the frame, so the caller's frame carries it
			// afterwards.
			df.name = NormalizeTableName(df.key);
			if(model.Tables.Contains(df.name)){
				Microsoft.AnalysisServices.Tabular.Table tbl = model.Tables[df.name];
				// Assumes the first partition holds an M source; any other source kind throws on
				// this cast.
				string prevSource = ((MPartitionSource)tbl.Partitions[0].Source).Expression;
				// Incoming column names are compared case-insensitively, with parentheses turned
				// into underscores, and __rowid always counts as present.
				var newDfColumns = new HashSet<string>(df.colNames.Select(c=>c.Replace("(","_").Replace(")","_")), StringComparer.OrdinalIgnoreCase);
				newDfColumns.Add("__rowid");
				// Collects data columns already in the table but absent from the new frame. When
				// any exist, the previous expression and these names go to BuildMergedExpression
				// instead of building a fresh expression.
				var diffNames = tbl.Columns
							.Where(c => c.Type != ColumnType.RowNumber)
							.Where(c => c.Type != ColumnType.Calculated)
							.Select(c => c.Name)
							.Where(name => !newDfColumns.Contains(name)).ToList();
				string newSource = diffNames.Any() ? MBuilder.BuildMergedExpression(df, prevSource, diffNames) : MBuilder.BuildMExpression(df);
				((MPartitionSource)tbl.Partitions[0].Source).Expression = newSource;	//point to updated data
				tbl.RequestRefresh(RefreshType.Full);
				model.SaveChanges();
			}else{
				Microsoft.AnalysisServices.Tabular.Table newTable = new Microsoft.AnalysisServices.Tabular.Table {Name = df.name};
				Partition partition = new Partition
				{
					Name = "Data",
					Source = new MPartitionSource
					{
						Expression = MBuilder.BuildMExpression(df)
					}
				};
				newTable.Partitions.Add(partition);
				model.Tables.Add(newTable);
				// The first save adds the table on the engine, and the second carries out the full
				// refresh requested on it.
				model.SaveChanges();
				model.Tables[df.name].RequestRefresh(RefreshType.Full);
				model.SaveChanges();
			}
		}
	}
}
