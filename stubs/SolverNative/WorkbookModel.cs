// Part of the stand-in for the native solver engine under 007_SolverPlatform: reads a Solver model
// from a workbook through the spreadsheet stand-in (stubs/ExcelStandIn) and evaluates it by
// recalculating the workbook. The model is where the spreadsheet's Solver keeps it: the defined
// names solver_adj (decision cells), solver_opt and solver_typ (objective cell; 1 maximize,
// 2 minimize, 3 value of solver_val), solver_neg (1: decision cells non-negative), solver_num and
// solver_lhs/rel/rhs N (constraints; rel 1 <=, 2 =, 3 >=). Cells whose formula calls PsiNormal,
// PsiUniform or PsiTriangular are uncertain variables, cells whose formula holds PsiOutput() are
// uncertain functions, and every other visible name on cells holding constants is an input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using MathNet.Numerics.Distributions;
using Newtonsoft.Json.Linq;
using Xl = ExcelStandIn;

namespace SolverNative
{
	internal sealed class WorkbookModel
	{
		static readonly Regex s_reDistribution = new Regex(@"\bPsi(Normal|Uniform|Triangular)\s*\(", RegexOptions.IgnoreCase);
		static readonly Regex s_reOutput = new Regex(@"\bPsiOutput\s*\(", RegexOptions.IgnoreCase);

		readonly Xl.Application m_app = new Xl.Application();
		Xl.Workbook m_wb;
		SolverModel m_model;
		readonly Dictionary<string, Xl.Range> m_ranges = new Dictionary<string, Xl.Range>(StringComparer.OrdinalIgnoreCase);
		readonly Dictionary<string, string> m_formulas = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		internal static void Load(SolverModel mdl, string strFile)
		{
			WorkbookModel book = new WorkbookModel { m_model = mdl };
			book.m_app.Calculation = Xl.Application.CalculationManual;
			book.m_app.UserFunction = book.PsiFunction;
			try { book.m_wb = book.m_app.Workbooks.Open(strFile); }
			catch (Exception e) when (e is IOException || e is FormatException || e is ArgumentException)
			{
				throw new EngineException(42, Path.GetFileName(strFile) + " is not a workbook: " + e.Message);
			}
			mdl.Book = book;
			mdl.Name = book.m_wb.Name;
			book.Read();
		}

		string NameValue(string strName)
		{
			foreach (Xl.DefinedName n in this.m_wb.Names)
				if (string.Equals(n.Name, strName, StringComparison.OrdinalIgnoreCase))
					return (n.RefersTo ?? "").TrimStart('=');
			return null;
		}

		Xl.Range RangeOf(string strRef)
		{
			try { return (Xl.Range)this.m_app.get_Range(strRef); }
			catch (ArgumentException) { throw new EngineException(42, "\"" + strRef + "\" is not a range of the workbook."); }
		}

		static string Address(Xl.Range r)
		{
			string strSheet = r.Worksheet.Name;
			if (!Regex.IsMatch(strSheet, "^[A-Za-z0-9_]+$"))
				strSheet = "'" + strSheet + "'";
			return strSheet + "!" + r.get_Address(false, false);
		}

		ModelItem Item(Xl.Range r, bool bFunction, int nType)
		{
			ModelItem item = new ModelItem { Name = Address(r), IsFunction = bFunction, Type = nType,
				Rows = r.Rows.Count, Cols = r.Columns.Count };
			this.m_ranges[item.Name] = r;
			this.m_formulas[item.Name] = r.Count == 1 ? Convert.ToString(r.Formula, CultureInfo.InvariantCulture) : item.Name;
			return item;
		}

		void Read()
		{
			SolverModel mdl = this.m_model;
			List<Xl.Range> decisions = new List<Xl.Range>();
			string strAdj = NameValue("solver_adj");
			if (strAdj != null)
				foreach (Xl.Range area in RangeOf(strAdj).Areas)
				{
					ModelItem v = Item(area, false, Codes.Var_Decision);
					v.Final = Values(area);
					if (NameValue("solver_neg") == "1")
						v.LowerSpec = new JValue(0.0);
					mdl.Variables.Add(v);
					decisions.Add(area);
				}
			string strOpt = NameValue("solver_opt");
			if (strOpt != null)
			{
				string strTyp = NameValue("solver_typ") ?? "1";
				ModelItem obj = Item(RangeOf(strOpt), true, strTyp == "3" ? Codes.Fcn_Constraint : Codes.Fcn_Objective);
				if (strTyp == "3")
					obj.LowerSpec = obj.UpperSpec = new JValue(NameValue("solver_val") ?? "0");
				mdl.Functions.Add(obj);
				mdl.SolverType = strTyp == "2" ? Codes.Solver_Minimize : strTyp == "1" ? Codes.Solver_Maximize : Codes.Solver_FindFeas;
			}
			int nCons;
			int.TryParse(NameValue("solver_num") ?? "0", out nCons);
			for (int i = 1; i <= nCons; i++)
			{
				string strLhs = NameValue("solver_lhs" + i), strRel = NameValue("solver_rel" + i), strRhs = NameValue("solver_rhs" + i);
				if (strLhs == null || strRel == null || (strRhs == null && strRel != "4" && strRel != "5"))
					throw new EngineException(42, "Constraint " + i + " of the workbook's Solver model is incomplete.");
				if (strRel != "1" && strRel != "2" && strRel != "3")
					throw new EngineException(19, "Constraint " + i + " is an integer, binary or alldifferent constraint, which this engine does not handle.");
				ModelItem c = Item(RangeOf(strLhs), true, Codes.Fcn_Constraint);
				if (strRel != "3") c.UpperSpec = new JValue(strRhs);
				if (strRel != "1") c.LowerSpec = new JValue(strRhs);
				mdl.Functions.Add(c);
			}
			foreach (Xl.Worksheet ws in this.m_wb.Worksheets)
				foreach (Xl.Range cell in ws.UsedRange)
				{
					string strFormula = cell.HasFormula ? Convert.ToString(cell.Formula, CultureInfo.InvariantCulture) : "";
					if (s_reDistribution.IsMatch(strFormula))
						mdl.Variables.Add(Item(cell, false, Codes.Type_Uncertain));
					else if (s_reOutput.IsMatch(strFormula))
						mdl.Functions.Add(Item(cell, true, Codes.Type_Uncertain));
				}
			foreach (Xl.DefinedName n in this.m_wb.Names)
			{
				if (!n.Visible || n.Name.StartsWith("solver_", StringComparison.OrdinalIgnoreCase))
					continue;
				Xl.Range r;
				try { r = n.RefersToRange; }
				catch (InvalidOperationException) { continue; }
				if (r.Areas.Count != 1 || r.Cells.Cast<Xl.Range>().Any(c => c.HasFormula) || decisions.Any(d => m_app.Intersect(d, r) != null))
					continue;
				DataItem d = new DataItem { Name = Address(r), Rows = r.Rows.Count, Cols = r.Columns.Count, Shape = 2 };
				d.Cells = r.Cells.Cast<Xl.Range>().Select(c => c.Value2 is double ? c.Value2 : Convert.ToString(c.Value2, CultureInfo.InvariantCulture) ?? "").ToArray();
				this.m_ranges[d.Name] = r;
				mdl.Data.Add(d);
			}
			mdl.FileFormat = Codes.FF_XLStd;
		}

		static double[] Values(Xl.Range r)
		{
			return r.Cells.Cast<Xl.Range>().Select(c => Number(c)).ToArray();
		}

		static double Number(Xl.Range c)
		{
			object v = c.Value2;
			if (v is double) return (double)v;
			if (v == null) return 0;
			throw new EngineException(44, Address(c) + " holds " + (v is int ? "an error" : "\"" + v + "\"") + ", not a number.");
		}

		/// <summary>Writes the inputs and decision values into the workbook and recalculates it.</summary>
		internal void Recalc()
		{
			foreach (DataItem d in this.m_model.Data)
			{
				object[,] arr = new object[d.Rows, d.Cols];
				for (int i = 0; i < d.Cells.Length; i++) arr[i / d.Cols, i % d.Cols] = d.Cells[i];
				this.m_ranges[d.Name].Value2 = arr;
			}
			foreach (ModelItem v in this.m_model.Variables.Where(x => x.Type == Codes.Var_Decision))
			{
				object[,] arr = new object[v.Rows, v.Cols];
				for (int i = 0; i < v.Size; i++) arr[i / v.Cols, i % v.Cols] = v.Final[i];
				this.m_ranges[v.Name].Value2 = arr;
			}
			this.m_app.Calculate();
		}

		internal Val Read(ModelItem item)
		{
			return new Val(Values(this.m_ranges[item.Name]), item.Rows, item.Cols);
		}

		/// <summary>A bound written in the workbook: a number or a reference, evaluated on the active sheet.</summary>
		internal Val Evaluate(string strText)
		{
			object v;
			try { v = this.m_app.Evaluate(strText.TrimStart('=')); }
			catch (Exception e) when (!(e is EngineException)) { throw new EngineException(44, "\"" + strText + "\" cannot be evaluated: " + e.Message); }
			Xl.Range r = v as Xl.Range;
			if (r != null)
				return new Val(Values(r), r.Rows.Count, r.Columns.Count);
			if (v is double)
				return new Val((double)v);
			throw new EngineException(44, "\"" + strText + "\" is not a number.");
		}

		/// <summary>
		/// The engine's worksheet functions: a distribution draws from the pass's generator, or
		/// gives its mean when there is none; PsiOutput marks an output and adds nothing.
		/// </summary>
		object PsiFunction(string strName, object[] args, Xl.Range caller)
		{
			string strUpper = strName.ToUpperInvariant();
			if (strUpper == "PSIOUTPUT")
				return 0.0;
			double[] p = args.Select(a => a is Xl.Range ? Number((Xl.Range)a) : Convert.ToDouble(a, CultureInfo.InvariantCulture)).ToArray();
			IContinuousDistribution dist;
			switch (strUpper)
			{
				case "PSINORMAL": dist = new Normal(p[0], p[1]); break;
				case "PSIUNIFORM": dist = new ContinuousUniform(p[0], p[1]); break;
				case "PSITRIANGULAR": dist = new Triangular(p[0], p[2], p[1]); break;
				default: return null;
			}
			if (this.m_model.Rng == null)
				return dist.Mean;
			dist.RandomSource = this.m_model.Rng;
			return dist.Sample();
		}

		static readonly Regex s_reReference = new Regex(@"(?<![A-Za-z0-9_.$!])((?:'[^']+'|[A-Za-z_][A-Za-z0-9_.]*)!)?(\$?[A-Za-z]{1,3}\$?\d+(?::\$?[A-Za-z]{1,3}\$?\d+)?|[A-Za-z_][A-Za-z0-9_.]*)(?![A-Za-z0-9_.(!])");

		/// <summary>
		/// The model as RASON that opens again as the same model. Every item, and every cell that
		/// their formulas reach, is written under a name that the model defines: its address as a
		/// name (Mix!B10 is Mix_B10, Mix!B2:C2 is Mix_B2_C2); a cell inside a range item is that
		/// item indexed (Mix_B2_C2[2]); other cells of constants become data, other formula cells
		/// formulas. A function on a cell without a formula refers to that cell.
		/// </summary>
		internal JObject ToRason()
		{
			SolverModel mdl = this.m_model;
			List<KeyValuePair<string, Xl.Range>> defined = mdl.Data.Select(d => d.Name).Concat(mdl.Variables.Concat(mdl.Functions).Select(i => i.Name))
				.Select(n => new KeyValuePair<string, Xl.Range>(n, this.m_ranges[n])).ToList();
			JObject data = new JObject(), formulas = new JObject();
			Func<string, Xl.Worksheet, string, string> translate = null;
			// The name for a range; strSelf is the function whose own formula is being written.
			Func<Xl.Range, string, string> nameOf = (r, strSelf) =>
			{
				// A cell is first the data or variable it is, then the one it is in, then the function it is.
				string strAddress = Address(r);
				int nInputs = mdl.Data.Count + mdl.Variables.Count;
				foreach (var kv in defined.Take(nInputs).Where(kv => Address(kv.Value) == strAddress))
					return RasonName(kv.Key);
				if (r.Count == 1)
					foreach (var kv in defined.Take(nInputs).Where(kv => kv.Value.Count > 1 && m_app.Intersect(kv.Value, r) != null))
						return RasonName(kv.Key) + "[" + ((r.Row - kv.Value.Row) * kv.Value.Columns.Count + r.Column - kv.Value.Column + 1) + "]";
				foreach (var kv in defined.Skip(nInputs).Where(kv => kv.Key != strSelf && Address(kv.Value) == strAddress))
					return RasonName(kv.Key);
				string strName = RasonName(strAddress);
				if (data[strName] != null || formulas[strName] != null)
					return strName;
				List<Xl.Range> cells = r.Cells.Cast<Xl.Range>().ToList();
				if (!cells.Any(c => c.HasFormula))
				{
					JValue[] values = cells.Select(c => new JValue(c.Value2 is double ? c.Value2 : Convert.ToString(c.Value2, CultureInfo.InvariantCulture) ?? "")).ToArray();
					data[strName] = new JObject { ["value"] = cells.Count == 1 ? (JToken)values[0] : new JArray(Enumerable.Range(0, r.Rows.Count).Select(i => new JArray(values.Skip(i * r.Columns.Count).Take(r.Columns.Count)))) };
				}
				else if (cells.Count == 1)
				{
					formulas[strName] = new JObject();
					formulas[strName]["formula"] = translate(Convert.ToString(r.Formula, CultureInfo.InvariantCulture), r.Worksheet, null);
				}
				else
					throw new EngineException(42, strAddress + " holds formulas and is not an item of the model.");
				return strName;
			};
			// A formula with each reference and defined name replaced by its name in the model.
			translate = (strFormula, ws, strSelf) =>
			{
				string[] parts = Regex.Replace(strFormula, @"\bPsiOutput\s*\(\s*\)", "0", RegexOptions.IgnoreCase).Split('"');
				for (int i = 0; i < parts.Length; i += 2)
					parts[i] = s_reReference.Replace(parts[i], m =>
					{
						Xl.Range r = null;
						string strSheet = m.Groups[1].Success ? m.Groups[1].Value : "'" + ws.Name + "'!";
						if (Regex.IsMatch(m.Groups[2].Value, @"^\$?[A-Za-z]{1,3}\$?\d+"))
							r = RangeOf(strSheet + m.Groups[2].Value);
						else if (!m.Groups[1].Success)
							foreach (Xl.DefinedName n in this.m_wb.Names)
								if (n.Visible && string.Equals(n.Name, m.Value, StringComparison.OrdinalIgnoreCase))
									r = n.RefersToRange;
						return r == null ? m.Value : nameOf(r, strSelf);
					});
				return string.Join("\"", parts);
			};
			Func<ModelItem, JObject> withFormula = item =>
			{
				Xl.Range r = this.m_ranges[item.Name];
				string strFormula = r.Count == 1 && !r.HasFormula ? "=" + item.Name : this.m_formulas[item.Name];
				return new JObject { ["formula"] = translate(strFormula, r.Worksheet, item.Name) };
			};
			Func<ModelItem, JObject, JObject> bounds = (item, spec) =>
			{
				foreach (string strBound in new[] { "lower", "upper" })
				{
					JToken t = strBound == "lower" ? item.LowerSpec : item.UpperSpec;
					if (t == null) continue;
					double f;
					string strText = t.Type == JTokenType.String ? translate((string)t, this.m_ranges[item.Name].Worksheet, null) : null;
					spec[strBound] = strText == null ? t.DeepClone() : double.TryParse(strText, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? new JValue(f) : new JValue(strText);
				}
				return spec;
			};
			Func<IEnumerable<ModelItem>, Func<ModelItem, JObject>, JObject> section = (items, make) =>
				new JObject(items.Select(i => new JProperty(RasonName(i.Name), make(i))));
			JObject doc = new JObject { ["modelName"] = mdl.Name, ["data"] = data };
			foreach (DataItem d in mdl.Data)
				data[RasonName(d.Name)] = new JObject { ["value"] = d.Cells.Length == 1 ? new JValue(d.Cells[0])
					: new JArray(Enumerable.Range(0, d.Rows).Select(i => new JArray(d.Cells.Skip(i * d.Cols).Take(d.Cols)))) };
			doc["variables"] = section(mdl.Variables.Where(v => v.Type == Codes.Var_Decision), v => bounds(v, v.Size == 1
				? new JObject { ["value"] = v.Final[0] } : new JObject { ["dimensions"] = new JArray(v.Rows, v.Cols), ["value"] = new JArray(v.Final) }));
			doc["uncertainVariables"] = section(mdl.Variables.Where(v => v.Type == Codes.Type_Uncertain), withFormula);
			doc["objective"] = section(mdl.Functions.Where(f => f.Type == Codes.Fcn_Objective), f => { JObject o = withFormula(f); o.AddFirst(new JProperty("type", mdl.SolverType == Codes.Solver_Minimize ? "minimize" : "maximize")); return o; });
			doc["constraints"] = section(mdl.Functions.Where(f => f.Type == Codes.Fcn_Constraint), f => bounds(f, withFormula(f)));
			doc["uncertainFunctions"] = section(mdl.Functions.Where(f => f.Type == Codes.Type_Uncertain), withFormula);
			doc["formulas"] = formulas;
			foreach (string strEmpty in doc.Properties().Where(p => p.Value is JObject && !((JObject)p.Value).HasValues).Select(p => p.Name).ToList())
				doc.Remove(strEmpty);
			return doc;
		}

		/// <summary>An address as a name formulas can use: Mix!B2:C2 is Mix_B2_C2.</summary>
		static string RasonName(string strAddress)
		{
			return Regex.Replace(strAddress.Replace("'", "").Replace("$", ""), "[^A-Za-z0-9_]", "_");
		}
	}
}
