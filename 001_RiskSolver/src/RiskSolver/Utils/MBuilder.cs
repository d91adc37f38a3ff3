/*
 * Writes the M expression of a table partition that holds a solver data frame. The frame's rows
 * become a literal table whose first column, __rowid, numbers the rows from 0; the other columns
 * follow colNames, with parentheses turned into underscores as the engine's column names are
 * compared in TableWriter. A column whose values are all numbers (or all logicals) is typed so,
 * any other column is text. The merged form keeps data columns of the previous table that the new
 * frame lacks by joining the previous expression's rows on __rowid.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace RiskSolver.Utils {
	public static class MBuilder{

		internal const string RowId = "__rowid";

		/// <summary>
		/// Example: colNames ["x", "f(x)"] and rows [[1, 2.5], [2, "a"]] give
		/// let Source = #table(type table [#"__rowid" = Int64.Type, #"x" = number, #"f_x_" = text],
		/// {{0, 1, "2.5"}, {1, 2, "a"}}) in Source.
		/// </summary>
		public static string BuildMExpression(SolverDataFrame df){
			return "let\r\n    Source = " + Table(df) + "\r\nin\r\n    Source";
		}

		/// <summary>
		/// The new frame's table, left-joined on __rowid to the previous expression's table, from
		/// which only the named columns are brought in. Rows the previous table lacks get nulls in
		/// those columns.
		/// </summary>
		public static string BuildMergedExpression(SolverDataFrame df, string prevSource, IEnumerable<string> names){
			string cols = "{" + string.Join(", ", names.Select(Text)) + "}";
			return "let\r\n" +
				"    Source = " + Table(df) + ",\r\n" +
				"    Previous = " + prevSource + ",\r\n" +
				"    Joined = Table.NestedJoin(Source, {\"" + RowId + "\"}, Previous, {\"" + RowId + "\"}, \"__previous\", JoinKind.LeftOuter),\r\n" +
				"    Merged = Table.ExpandTableColumn(Joined, \"__previous\", " + cols + ", " + cols + ")\r\n" +
				"in\r\n    Merged";
		}

		static string Table(SolverDataFrame df){
			List<string> names = df.colNames.Select(c => c.Replace("(", "_").Replace(")", "_")).ToList();
			List<object[]> rows = df.rows ?? new List<object[]>();
			var types = new StringBuilder("type table [" + Identifier(RowId) + " = Int64.Type");
			for(int c = 0; c < names.Count; c++)
				types.Append(", " + Identifier(names[c]) + " = " + ColumnType(rows, c));
			var values = new StringBuilder("{");
			for(int r = 0; r < rows.Count; r++){
				values.Append(r == 0 ? "{" : ", {").Append(r.ToString(CultureInfo.InvariantCulture));
				for(int c = 0; c < names.Count; c++)
					values.Append(", ").Append(Value(c < rows[r].Length ? rows[r][c] : null, ColumnType(rows, c)));
				values.Append("}");
			}
			values.Append("}");
			return "#table(" + types + "], " + values + ")";
		}

		static string ColumnType(List<object[]> rows, int c){
			var cells = rows.Select(r => c < r.Length ? r[c] : null).Where(v => v != null).ToList();
			if(cells.Count > 0 && cells.All(v => v is bool))
				return "logical";
			if(cells.All(IsNumber))
				return "number";
			return "text";
		}

		static bool IsNumber(object v){
			return v is double || v is float || v is decimal || v is int || v is long || v is short || v is byte;
		}

		static string Value(object v, string type){
			if(v == null)
				return "null";
			if(type == "logical")
				return (bool)v ? "true" : "false";
			if(type == "number"){
				double d = Convert.ToDouble(v, CultureInfo.InvariantCulture);
				if(double.IsNaN(d)) return "#nan";
				if(double.IsPositiveInfinity(d)) return "#infinity";
				if(double.IsNegativeInfinity(d)) return "-#infinity";
				return d.ToString("R", CultureInfo.InvariantCulture);
			}
			return Text(Convert.ToString(v, CultureInfo.InvariantCulture));
		}

		// An M text literal: double quotes are doubled.
		static string Text(string s){
			return "\"" + s.Replace("\"", "\"\"") + "\"";
		}

		// A quoted M identifier, which takes any column name.
		static string Identifier(string s){
			return "#" + Text(s);
		}
	}
}
