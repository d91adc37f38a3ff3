// Part of the stand-in for the native solver engine under 007_SolverPlatform: a model read from a
// RASON file (JSON with data, variables, uncertainVariables, formulas, constraints, objective,
// uncertainFunctions and modelSettings.numTrials / randomSeed) or from a workbook (WorkbookModel.cs).
// It evaluates the formulas,
// optimizes (Optimizer.cs), simulates the uncertain variables over trials (MathNet.Numerics for
// the distributions and statistics) and calculates a calculation model's formulas.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using MathNet.Numerics.Random;
using MathNet.Numerics.Statistics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SolverNative
{
	/// <summary>Codes shared with SolverPlatform's enums (File_Format, Variable_Type, Function_Type, Solver_Type).</summary>
	internal static class Codes
	{
		internal const int FF_Model = 0, FF_XLStd = 4, FF_XLWB = 6, FF_JSON = 7, FF_X32 = 8, FF_RASONv2 = 9;
		internal const int Type_All = 0, Type_Uncertain = 2, Var_Decision = 4, Fcn_Objective = 4, Fcn_Constraint = 8;
		internal const int Solver_Simulate = 0, Solver_Minimize = 1, Solver_Maximize = 2, Solver_FindFeas = 3;
	}

	/// <summary>One input of the model: a "data" entry, cells holding numbers or text.</summary>
	internal sealed class DataItem
	{
		internal string Name;
		internal int Rows, Cols;
		/// <summary>0 for a single value, 1 for a list, 2 for a list of rows: how it is written back.</summary>
		internal int Shape;
		internal object[] Cells;
	}

	/// <summary>A variable or a function of the model.</summary>
	internal sealed class ModelItem
	{
		internal string Name;
		internal bool IsFunction;
		internal int Type;
		internal Formula Formula;
		internal JToken LowerSpec, UpperSpec;
		internal int Rows = 1, Cols = 1;
		internal double[] Lower, Upper, Final;
		internal double[][] Trials;
		internal double[] Mean, StdDev, Min, Max;
		internal double[,] Percentiles;
		internal int Size { get { return Rows * Cols; } }
	}

	internal sealed class SolverModel : IEvalContext
	{
		internal string Name = "";
		internal int FileFormat;
		internal int SolverType;
		internal string EngineName = "";
		internal int NumTrials = 1000;
		internal int Seed = 1;
		internal readonly List<DataItem> Data = new List<DataItem>();
		internal readonly List<ModelItem> Variables = new List<ModelItem>();
		internal readonly List<ModelItem> Functions = new List<ModelItem>();
		internal readonly List<ModelItem> Formulas = new List<ModelItem>();
		internal readonly Dictionary<string, object> Params = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		/// <summary>The workbook the model was read from, or null for a RASON model.</summary>
		internal WorkbookModel Book;
		internal int OptimizeStatus = -10, SimulateStatus = -10, CalcStatus = -10, TrialsRun;
		internal string OptimizeStatusText = "", SimulateStatusText = "", CalcStatusText = "";
		readonly object m_lock = new object();
		JObject m_src;
		Dictionary<string, Val> m_memo;
		HashSet<string> m_evaluating;
		System.Random m_rng;

		internal SolverModel(int nSolverType) { SolverType = nSolverType; }

		public System.Random Rng { get { return m_rng; } }
		internal object Lock { get { return m_lock; } }

		internal bool IsOptimization { get { return Variables.Any(v => v.Type == Codes.Var_Decision) && Functions.Any(f => f.Type != Codes.Type_Uncertain); } }
		internal bool IsSimulation { get { return Variables.Any(v => v.Type == Codes.Type_Uncertain); } }

		// ------------------------------------------------------------ reading

		internal void Load(string strFile, int nFormat)
		{
			bool bWorkbook = nFormat == Codes.FF_XLStd || nFormat == Codes.FF_X32 || (nFormat == Codes.FF_Model && IsWorkbook(strFile));
			if (!bWorkbook && nFormat != Codes.FF_Model && nFormat != Codes.FF_JSON && nFormat != Codes.FF_RASONv2)
				throw new EngineException(19, "File format " + nFormat + " is not supported.");
			if (!File.Exists(strFile))
				throw new EngineException(42, "The file " + strFile + " does not exist.");
			if (bWorkbook)
			{
				WorkbookModel.Load(this, strFile);
				if (Variables.Count == 0 && Functions.Count == 0)
					throw new EngineException(42, Path.GetFileName(strFile) + " holds no Solver model.");
				Finish(strFile);
				return;
			}
			JObject src;
			try
			{
				using (JsonTextReader rdr = new JsonTextReader(new StringReader(File.ReadAllText(strFile))) { FloatParseHandling = FloatParseHandling.Double })
					src = JObject.Load(rdr);
			}
			catch (JsonException e) { throw new EngineException(42, Path.GetFileName(strFile) + " is not a RASON model: " + e.Message); }
			string[] sections = { "variables", "uncertainVariables", "formulas", "constraints", "objective", "uncertainFunctions" };
			if (!sections.Any(s => src[s] is JObject))
				throw new EngineException(42, Path.GetFileName(strFile) + " has no variables, formulas, constraints, objective or uncertain functions.");

			m_src = src;
			FileFormat = Codes.FF_JSON;
			Name = (string)src["modelName"] ?? Path.GetFileNameWithoutExtension(strFile);
			foreach (JProperty p in Section("data"))
				Data.Add(ReadData(p));
			foreach (JProperty p in Section("variables"))
				Variables.Add(ReadItem(p, false, Codes.Var_Decision));
			foreach (JProperty p in Section("uncertainVariables"))
				Variables.Add(ReadItem(p, false, Codes.Type_Uncertain));
			foreach (JProperty p in Section("objective"))
				Functions.Add(ReadItem(p, true, Codes.Fcn_Objective));
			foreach (JProperty p in Section("constraints"))
				Functions.Add(ReadItem(p, true, Codes.Fcn_Constraint));
			foreach (JProperty p in Section("uncertainFunctions"))
				Functions.Add(ReadItem(p, true, Codes.Type_Uncertain));
			foreach (JProperty p in Section("formulas"))
				Formulas.Add(ReadItem(p, true, -1));
			if (Functions.Count(f => f.Type == Codes.Fcn_Objective) > 1)
				throw new EngineException(42, "A model has one objective.");
			ModelItem obj = Functions.FirstOrDefault(f => f.Type == Codes.Fcn_Objective);
			if (obj != null)
				SolverType = string.Equals((string)src["objective"][obj.Name]["type"], "maximize", StringComparison.OrdinalIgnoreCase) ? Codes.Solver_Maximize : Codes.Solver_Minimize;
			else
				SolverType = IsSimulation && !Variables.Any(v => v.Type == Codes.Var_Decision) ? Codes.Solver_Simulate : Codes.Solver_FindFeas;
			JObject settings = src["modelSettings"] as JObject;
			if (settings != null)
			{
				NumTrials = (int?)settings["numTrials"] ?? NumTrials;
				Seed = (int?)settings["randomSeed"] ?? Seed;
			}
			if (NumTrials < 1)
				throw new EngineException(26, "numTrials must be at least 1.");
			Finish(strFile);
		}

		/// <summary>Checks the names, sizes the functions and sets the parameters, for either kind of file.</summary>
		void Finish(string strFile)
		{

			// Every name must be known, and one evaluation at the base case (each distribution at
			// its mean) gives the size of every function.
			HashSet<string> known = new HashSet<string>(Data.Select(d => d.Name).Concat(Variables.Concat(Functions).Concat(Formulas).Select(i => i.Name)), StringComparer.OrdinalIgnoreCase);
			foreach (ModelItem item in Variables.Concat(Functions).Concat(Formulas))
				foreach (string strName in item.Formula != null ? item.Formula.Names : Enumerable.Empty<string>())
					if (!known.Contains(strName))
						throw new EngineException(42, item.Name + " refers to " + strName + ", which the model does not define.");
			try
			{
				BeginPass(null);
				foreach (ModelItem f in Functions.Concat(Formulas))
				{
					Val v = Lookup(f.Name);
					f.Rows = v.Rows; f.Cols = v.Cols;
					f.Final = Enumerable.Repeat(double.NaN, f.Size).ToArray();
				}
				if (Functions.Any(f => f.Type == Codes.Fcn_Objective && f.Size != 1))
					throw new EngineException(42, "The objective must be a single value.");
			}
			catch (EngineException e) { throw new EngineException(42, Path.GetFileName(strFile) + ": " + e.Message); }
			EngineName = IsOptimization ? (Optimizer.IsLinear(this) ? "Simplex LP" : "Pattern Search") : "";

			Params["OptModel"] = IsOptimization ? 1.0 : 0.0;
			Params["SimModel"] = IsSimulation ? 1.0 : 0.0;
			Params["FileFormat"] = (double)FileFormat;
			Params["NumTrials"] = (double)NumTrials;
		}

		static bool IsWorkbook(string strFile)
		{
			string strExt = Path.GetExtension(strFile).ToLowerInvariant();
			return strExt == ".xls" || strExt == ".xlsx" || strExt == ".xlsm" || strExt == ".xlsb";
		}

		IEnumerable<JProperty> Section(string strName)
		{
			JObject sec = m_src[strName] as JObject;
			return sec != null ? sec.Properties() : Enumerable.Empty<JProperty>();
		}

		static DataItem ReadData(JProperty p)
		{
			JToken val = p.Value is JObject ? p.Value["value"] : p.Value;
			DataItem d = new DataItem { Name = p.Name };
			if (val is JArray && ((JArray)val).Count > 0 && ((JArray)val)[0] is JArray)
			{
				JArray rows = (JArray)val;
				d.Shape = 2; d.Rows = rows.Count; d.Cols = ((JArray)rows[0]).Count;
				if (rows.Any(r => !(r is JArray) || ((JArray)r).Count != d.Cols))
					throw new EngineException(42, "The rows of " + p.Name + " differ in length.");
				d.Cells = rows.SelectMany(r => (JArray)r).Select(Cell).ToArray();
			}
			else if (val is JArray)
			{
				d.Shape = 1; d.Rows = 1; d.Cols = ((JArray)val).Count;
				d.Cells = ((JArray)val).Select(Cell).ToArray();
			}
			else if (val != null)
			{
				d.Rows = d.Cols = 1;
				d.Cells = new[] { Cell(val) };
			}
			else
				throw new EngineException(42, "The data " + p.Name + " has no value.");
			return d;
		}

		static object Cell(JToken t)
		{
			if (t.Type == JTokenType.Float || t.Type == JTokenType.Integer)
				return (double)t;
			if (t.Type == JTokenType.Boolean)
				return (bool)t ? 1.0 : 0.0;
			return (string)t ?? "";
		}

		static ModelItem ReadItem(JProperty p, bool bFunction, int nType)
		{
			JObject spec = p.Value as JObject;
			if (spec == null)
				throw new EngineException(42, p.Name + " must be an object.");
			ModelItem item = new ModelItem { Name = p.Name, IsFunction = bFunction, Type = nType,
				LowerSpec = spec["lower"], UpperSpec = spec["upper"] };
			string strFormula = (string)spec["formula"];
			if (strFormula != null)
				item.Formula = new Formula(strFormula);
			else if (bFunction || nType == Codes.Type_Uncertain)
				throw new EngineException(42, p.Name + " has no formula.");
			JArray dims = spec["dimensions"] as JArray;
			if (dims != null && dims.Count > 0)
			{
				item.Rows = dims.Count > 1 ? (int)dims[0] : 1;
				item.Cols = (int)dims[dims.Count - 1];
			}
			if (!bFunction)
			{
				item.Final = new double[item.Size];
				JToken init = spec["value"];
				for (int i = 0; i < item.Size; i++)
					item.Final[i] = init is JArray ? (double)((JArray)init)[i] : init != null ? (double)init : 0;
			}
			return item;
		}

		// ------------------------------------------------------------ evaluating

		/// <summary>Starts a fresh evaluation: a null generator puts each distribution at its mean.</summary>
		internal void BeginPass(System.Random rng)
		{
			m_rng = rng;
			m_memo = new Dictionary<string, Val>(StringComparer.OrdinalIgnoreCase);
			m_evaluating = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			if (Book != null)
				Book.Recalc();
		}

		public Val Lookup(string strName)
		{
			Val v;
			if (m_memo.TryGetValue(strName, out v))
				return v;
			DataItem d = Data.FirstOrDefault(x => string.Equals(x.Name, strName, StringComparison.OrdinalIgnoreCase));
			if (d != null)
				return new Val(d.Cells.Select(c => Number(d, c)).ToArray(), d.Rows, d.Cols);
			ModelItem item = Variables.Concat(Functions).Concat(Formulas).FirstOrDefault(x => string.Equals(x.Name, strName, StringComparison.OrdinalIgnoreCase));
			if (item == null)
				throw new EngineException(31, strName + " is not defined.");
			if (item.Type == Codes.Var_Decision && !item.IsFunction)
				return new Val((double[])item.Final.Clone(), item.Rows, item.Cols);
			if (Book != null)
				return m_memo[strName] = Book.Read(item);
			if (!m_evaluating.Add(strName))
				throw new EngineException(42, strName + " depends on itself.");
			try
			{
				if (item.IsFunction)
					v = item.Formula.Eval(this);
				else
				{
					// An uncertain variable draws each of its cells separately.
					double[] a = new double[item.Size];
					for (int i = 0; i < a.Length; i++)
						a[i] = item.Formula.Eval(this).Scalar(item.Name);
					v = new Val(a, item.Rows, item.Cols);
				}
			}
			finally { m_evaluating.Remove(strName); }
			m_memo[strName] = v;
			return v;
		}

		static double Number(DataItem d, object cell)
		{
			if (cell is double)
				return (double)cell;
			double f;
			if (double.TryParse((string)cell, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
				return f;
			throw new EngineException(44, d.Name + " holds the text \"" + cell + "\", not a number.");
		}

		/// <summary>A bound as numbers: none, a value, a list of values (null: no bound there) or a formula.</summary>
		internal double[] Bound(JToken spec, int nSize, double fNone)
		{
			if (spec == null || spec.Type == JTokenType.Null)
				return Enumerable.Repeat(fNone, nSize).ToArray();
			Val v;
			if (spec.Type == JTokenType.String)
				v = Book != null ? Book.Evaluate((string)spec) : new Formula((string)spec).Eval(this);
			else if (spec is JArray)
				v = new Val(((JArray)spec).Select(t => t.Type == JTokenType.Null ? fNone : (double)t).ToArray(), 1, ((JArray)spec).Count);
			else
				v = new Val((double)spec);
			if (v.A.Length == 1)
				return Enumerable.Repeat(v.A[0], nSize).ToArray();
			if (v.A.Length != nSize)
				throw new EngineException(43, "A bound has " + v.A.Length + " values for " + nSize + " cells.");
			return v.A;
		}

		// ------------------------------------------------------------ solving

		internal void Optimize()
		{
			OptimizeStatus = 13; // Api_Err until the run below finishes
			OptimizeStatusText = "";
			if (!IsOptimization)
				throw new EngineException(9, "The model has no decision variables with an objective or constraints to optimize.");
			try
			{
				Optimizer.Run(this);
			}
			catch (EngineException e)
			{
				OptimizeStatus = 12;
				OptimizeStatusText = "Solver could not evaluate the model: " + e.Message;
			}
		}

		/// <summary>Evaluates every function at the decision variables' current values.</summary>
		internal void EvaluateFunctions()
		{
			BeginPass(null);
			foreach (ModelItem f in Functions)
			{
				Val v = Lookup(f.Name);
				f.Final = (double[])v.A.Clone();
				f.Lower = Bound(f.LowerSpec, f.Size, double.NegativeInfinity);
				f.Upper = Bound(f.UpperSpec, f.Size, double.PositiveInfinity);
			}
		}

		internal void Simulate()
		{
			SimulateStatus = 13;
			SimulateStatusText = "";
			TrialsRun = 0;
			List<ModelItem> items = Variables.Where(v => v.Type == Codes.Type_Uncertain).Concat(Functions.Where(f => f.Type == Codes.Type_Uncertain)).ToList();
			if (!IsSimulation)
				throw new EngineException(9, "The model has no uncertain variables to simulate.");
			foreach (ModelItem item in items)
				item.Trials = Enumerable.Range(0, item.Size).Select(i => new double[NumTrials]).ToArray();
			try
			{
				MersenneTwister rng = new MersenneTwister(Seed);
				for (int t = 0; t < NumTrials; t++)
				{
					BeginPass(rng);
					foreach (ModelItem item in items)
					{
						Val v = Lookup(item.Name);
						if (v.A.Length != item.Size)
							throw new EngineException(43, item.Name + " changed size during the simulation.");
						for (int i = 0; i < item.Size; i++)
							item.Trials[i][t] = v.A[i];
					}
					TrialsRun = t + 1;
				}
			}
			catch (EngineException e)
			{
				SimulateStatus = 12;
				SimulateStatusText = "Simulation stopped at trial " + (TrialsRun + 1) + ": " + e.Message;
				return;
			}
			foreach (ModelItem item in items)
			{
				int n = item.Size;
				item.Mean = new double[n]; item.StdDev = new double[n]; item.Min = new double[n]; item.Max = new double[n];
				item.Percentiles = new double[n, 99];
				for (int i = 0; i < n; i++)
				{
					double[] sorted = (double[])item.Trials[i].Clone();
					Array.Sort(sorted);
					item.Mean[i] = ArrayStatistics.Mean(sorted);
					item.StdDev[i] = NumTrials > 1 ? ArrayStatistics.StandardDeviation(sorted) : 0;
					item.Min[i] = sorted[0];
					item.Max[i] = sorted[sorted.Length - 1];
					for (int p = 1; p <= 99; p++)
						item.Percentiles[i, p - 1] = SortedArrayStatistics.Quantile(sorted, p / 100.0);
				}
				if (!item.IsFunction)
					continue;
				item.Final = (double[])item.Mean.Clone();
			}
			SimulateStatus = 0;
			SimulateStatusText = "Simulation finished successfully.";
		}

		internal void Calculate()
		{
			CalcStatus = 1;
			try
			{
				BeginPass(null);
				foreach (ModelItem f in Formulas.Concat(Functions))
				{
					Val v = Lookup(f.Name);
					f.Rows = v.Rows; f.Cols = v.Cols;
					f.Final = (double[])v.A.Clone();
				}
				CalcStatus = 0;
				CalcStatusText = "Calculation finished.";
			}
			catch (EngineException e) { CalcStatusText = "Calculation failed: " + e.Message; }
		}

		// ------------------------------------------------------------ writing

		internal void Save(string strFile, int nFormat)
		{
			if (m_src == null && Book == null)
				throw new EngineException(40, "No model has been loaded.");
			if (nFormat != Codes.FF_JSON && nFormat != Codes.FF_RASONv2 && nFormat != Codes.FF_Model)
				throw new EngineException(40, "This engine writes RASON models only.");
			if (Book != null)
			{
				JObject rason = Book.ToRason();
				rason["modelName"] = Name;
				File.WriteAllText(strFile, rason.ToString(Formatting.Indented));
				return;
			}
			JObject dst = (JObject)m_src.DeepClone();
			dst["modelName"] = Name;
			foreach (DataItem d in Data)
			{
				JToken val = Shaped(d.Rows, d.Cols, d.Shape, d.Cells.Select(c => c is double ? new JValue((double)c) : new JValue((string)c)).ToArray());
				if (dst["data"][d.Name] is JObject)
					dst["data"][d.Name]["value"] = val;
				else
					dst["data"][d.Name] = val;
			}
			File.WriteAllText(strFile, dst.ToString(Formatting.Indented));
		}

		internal void SaveResults(string strFile)
		{
			JObject results = new JObject();
			foreach (ModelItem f in Formulas.Concat(Functions))
				if (f.Final != null)
					results[f.Name] = Shaped(f.Rows, f.Cols, f.Size == 1 ? 0 : f.Rows == 1 ? 1 : 2, f.Final.Select(x => new JValue(x)).ToArray());
			JObject doc = new JObject
			{
				["modelName"] = Name,
				["status"] = new JObject { ["code"] = CalcStatus, ["codeText"] = CalcStatusText },
				["results"] = results
			};
			File.WriteAllText(strFile, doc.ToString(Formatting.Indented));
		}

		static JToken Shaped(int nRows, int nCols, int nShape, JValue[] cells)
		{
			if (nShape == 0)
				return cells[0];
			if (nShape == 1)
				return new JArray(cells);
			return new JArray(Enumerable.Range(0, nRows).Select(r => new JArray(cells.Skip(r * nCols).Take(nCols))));
		}
	}
}
