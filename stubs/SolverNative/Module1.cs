// Stands in for the native solver engine's flat function layer (Module1) that 007_SolverPlatform
// calls with its unmanaged pointers (and the model service stand-in, for a simulation's trials).
// Functions that can fail return an API error code (0 for success, else a SolverPlatform APIerr
// value) and leave the message for Error_Text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using SolverNative;

public static unsafe class Module1
{
	[ThreadStatic] static string s_strError;
	static bool s_bRSPMode;
	static string s_strSession;

	/// <summary>The message of the last failed call on this thread.</summary>
	public static string Error_Text() { return s_strError ?? ""; }

	static int Call(Action action)
	{
		try
		{
			action();
			return 0;
		}
		catch (EngineException e)
		{
			s_strError = e.Message;
			return e.Code;
		}
	}

	/// <summary>What a problem or calculator handle points to: the model it has loaded.</summary>
	sealed class ModelBox
	{
		internal SolverModel Model;
		internal readonly Dictionary<string, int> ParamIds = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
	}

	/// <summary>An input (a data entry) of a box's model, found by name on every call.</summary>
	sealed class InputRef
	{
		internal ModelBox Box;
		internal string Name;
		internal DataItem Item
		{
			get
			{
				DataItem d = Box.Model.Data.FirstOrDefault(x => x.Name == Name);
				if (d == null)
					throw new EngineException(49, "The model holding input " + Name + " has been reloaded.");
				return d;
			}
		}
	}

	/// <summary>A parameter pointer: it can be pointed at another box's parameter.</summary>
	sealed class ParamSlot
	{
		internal ModelBox Box;
		internal string Name;
	}

	// ------------------------------------------------------------------ problem

	public static CProblem* Problem_New(int nSolverType, int nNumVars, int nNumFcns)
	{
		return Handles.New<CProblem>(new ModelBox { Model = new SolverModel(nSolverType) });
	}

	public static void Problem_Delete(CProblem* p) { Handles.Free(p); }

	static SolverModel Model(void* p) { return Handles.Get<ModelBox>(p).Model; }

	public static void Problem_Lock(CProblem* p) { Monitor.Enter(Model(p).Lock); }

	public static void Problem_Unlock(CProblem* p) { Monitor.Exit(Model(p).Lock); }

	/// <summary>The class type id of problem objects.</summary>
	public static uint Problem_CTID() { return 1; }

	public static int Problem_Load(CProblem* p, string strFile, int nFormat, string strParams)
	{
		return Call(delegate
		{
			ModelBox box = Handles.Get<ModelBox>(p);
			SolverModel mdl = new SolverModel(box.Model.SolverType);
			mdl.Load(strFile, nFormat);
			box.Model = mdl;
		});
	}

	public static int Problem_Save(CProblem* p, string strFile, int nFormat)
	{
		return Call(delegate { Model(p).Save(strFile, nFormat); });
	}

	public static string Problem_GetName(CProblem* p) { return Model(p).Name; }

	public static void Problem_SetName(CProblem* p, string strName) { Model(p).Name = strName ?? ""; }

	public static int Problem_SolverType(CProblem* p) { return Model(p).SolverType; }

	public static int Problem_EngineName(CProblem* p, out string strName)
	{
		string str = Model(p).EngineName;
		strName = str;
		return Call(delegate
		{
			if (str == "")
				throw new EngineException(19, "No optimization engine is selected for this model.");
		});
	}

	public static int Problem_NumVariables(CProblem* p, int nType)
	{
		return Model(p).Variables.Where(v => nType == Codes.Type_All || v.Type == nType).Sum(v => v.Size);
	}

	public static int Problem_NumFunctions(CProblem* p, int nType)
	{
		return Model(p).Functions.Where(f => nType == Codes.Type_All || f.Type == nType).Sum(f => f.Size);
	}

	public static int Problem_Optimize(CProblem* p)
	{
		return Call(delegate { SolverModel m = Model(p); lock (m.Lock) m.Optimize(); });
	}

	public static int Problem_OptimizeStatus(CProblem* p, out string strText)
	{
		strText = Model(p).OptimizeStatusText;
		return Model(p).OptimizeStatus;
	}

	public static int Problem_Simulate(CProblem* p)
	{
		return Call(delegate { SolverModel m = Model(p); lock (m.Lock) m.Simulate(); });
	}

	public static int Problem_SimulateStatus(CProblem* p, out string strText)
	{
		strText = Model(p).SimulateStatusText;
		return Model(p).SimulateStatus;
	}

	public static int Problem_NumTrials(CProblem* p) { return Model(p).TrialsRun; }

	public static CInputDataCollection* Problem_InputData(CProblem* p)
	{
		return Handles.New<CInputDataCollection>(Handles.Get<ModelBox>(p));
	}

	public static CParameterCollection* Problem_Params(CProblem* p)
	{
		return Handles.New<CParameterCollection>(Handles.Get<ModelBox>(p));
	}

	// ------------------------------------------------------------------ variables and functions

	static List<ModelItem> Items(CProblem* p, bool bFunction)
	{
		return bFunction ? Model(p).Functions : Model(p).Variables;
	}

	public static int Problem_ItemCount(CProblem* p, bool bFunction) { return Items(p, bFunction).Count; }

	public static int Problem_ItemFind(CProblem* p, bool bFunction, string strName)
	{
		return Items(p, bFunction).FindIndex(i => string.Equals(i.Name, strName, StringComparison.OrdinalIgnoreCase));
	}

	public static string Problem_ItemName(CProblem* p, bool bFunction, int nItem) { return Items(p, bFunction)[nItem].Name; }

	public static int Problem_ItemType(CProblem* p, bool bFunction, int nItem) { return Items(p, bFunction)[nItem].Type; }

	public static int Problem_ItemSize(CProblem* p, bool bFunction, int nItem) { return Items(p, bFunction)[nItem].Size; }

	/// <summary>nProp: 0 final value, 1 lower bound, 2 upper bound, 3 mean, 4 standard deviation, 5 minimum, 6 maximum.</summary>
	public static int Problem_ItemValue(CProblem* p, bool bFunction, int nItem, int nProp, int nElem, out double f)
	{
		double fValue = double.NaN;
		int nErr = Call(delegate
		{
			ModelItem item = Items(p, bFunction)[nItem];
			double[] a = Values(Model(p), item, nProp);
			if (nElem < 0 || nElem >= item.Size)
				throw new EngineException(43, "Index " + nElem + " is outside " + item.Name + ", which has " + item.Size + " cells.");
			fValue = a[nElem];
		});
		f = fValue;
		return nErr;
	}

	static double[] Values(SolverModel mdl, ModelItem item, int nProp)
	{
		double[] a;
		switch (nProp)
		{
			case 0: a = item.Final; break;
			case 1: a = item.Lower ?? Bound(mdl, item.LowerSpec, item.Size, double.NegativeInfinity); break;
			case 2: a = item.Upper ?? Bound(mdl, item.UpperSpec, item.Size, double.PositiveInfinity); break;
			case 3: a = item.Mean; break;
			case 4: a = item.StdDev; break;
			case 5: a = item.Min; break;
			case 6: a = item.Max; break;
			default: throw new EngineException(44, "No such property.");
		}
		if (a == null)
			throw new EngineException(21, "There are no results for " + item.Name + " yet: " + (nProp >= 3 ? "simulate" : "solve") + " first.");
		return a;
	}

	static double[] Bound(SolverModel mdl, JToken spec, int nSize, double fNone)
	{
		lock (mdl.Lock)
		{
			mdl.BeginPass(null);
			return mdl.Bound(spec, nSize, fNone);
		}
	}

	/// <summary>Sets one cell of a bound (nProp 1 or 2); the bound then holds numbers only.</summary>
	public static int Problem_ItemSetValue(CProblem* p, bool bFunction, int nItem, int nProp, int nElem, double f)
	{
		return Call(delegate
		{
			ModelItem item = Items(p, bFunction)[nItem];
			if (nProp != 1 && nProp != 2)
				throw new EngineException(46, "Only bounds can be set.");
			double[] a = (double[])Values(Model(p), item, nProp).Clone();
			if (nElem < 0 || nElem >= item.Size)
				throw new EngineException(43, "Index " + nElem + " is outside " + item.Name + ".");
			a[nElem] = f;
			JArray spec = new JArray(a.Select(x => double.IsInfinity(x) ? null : new JValue(x)));
			if (nProp == 1) { item.LowerSpec = spec; item.Lower = a; }
			else { item.UpperSpec = spec; item.Upper = a; }
		});
	}

	public static int Problem_ItemPercentiles(CProblem* p, bool bFunction, int nItem, out double[,] a)
	{
		ModelItem item = Items(p, bFunction)[nItem];
		a = item.Percentiles;
		return Call(delegate
		{
			if (item.Percentiles == null)
				throw new EngineException(21, "There are no percentiles for " + item.Name + ": simulate first.");
		});
	}

	/// <summary>The trials of the last simulation, one array per cell (the managed API gives only their statistics; the
	/// model service's result of a simulation carries them).</summary>
	public static int Problem_ItemTrials(CProblem* p, bool bFunction, int nItem, out double[][] a)
	{
		ModelItem item = Items(p, bFunction)[nItem];
		a = item.Trials;
		return Call(delegate
		{
			if (item.Trials == null)
				throw new EngineException(21, "There are no trials for " + item.Name + ": simulate first.");
		});
	}

	// ------------------------------------------------------------------ inputs

	public static int InputDataCollection_Count(CInputDataCollection* p) { return Model(p).Data.Count; }

	public static CInputData* InputDataCollection_Item(CInputDataCollection* p, int nItem)
	{
		return Handles.New<CInputData>(new InputRef { Box = Handles.Get<ModelBox>(p), Name = Model(p).Data[nItem].Name });
	}

	public static int InputDataCollection_Find(CInputDataCollection* p, string strName)
	{
		return Model(p).Data.FindIndex(d => string.Equals(d.Name, strName, StringComparison.OrdinalIgnoreCase));
	}

	public static void InputDataCollection_Delete(CInputDataCollection* p) { Handles.Free(p); }

	public static string InputData_Name(CInputData* p) { return Handles.Get<InputRef>(p).Name; }

	public static int InputData_Rows(CInputData* p) { return Handles.Get<InputRef>(p).Item.Rows; }

	public static int InputData_Columns(CInputData* p) { return Handles.Get<InputRef>(p).Item.Cols; }

	public static int InputData_GetValue(CInputData* p, int nRow, int nCol, out object value)
	{
		object v = null;
		int nErr = Call(delegate
		{
			DataItem d = Handles.Get<InputRef>(p).Item;
			v = d.Cells[CellIndex(d, nRow, nCol)];
		});
		value = v;
		return nErr;
	}

	/// <summary>Text that reads as a number is kept as that number, as a spreadsheet cell does.</summary>
	public static int InputData_SetValue(CInputData* p, int nRow, int nCol, object value)
	{
		return Call(delegate
		{
			DataItem d = Handles.Get<InputRef>(p).Item;
			int i = CellIndex(d, nRow, nCol);
			double f;
			if (value is double || value is int || value is float || value is decimal || value is long)
				d.Cells[i] = Convert.ToDouble(value, CultureInfo.InvariantCulture);
			else if (double.TryParse(Convert.ToString(value, CultureInfo.CurrentCulture), NumberStyles.Float, CultureInfo.CurrentCulture, out f))
				d.Cells[i] = f;
			else
				d.Cells[i] = Convert.ToString(value, CultureInfo.CurrentCulture) ?? "";
		});
	}

	static int CellIndex(DataItem d, int nRow, int nCol)
	{
		if (nRow < 0 || nRow >= d.Rows || nCol < 0 || nCol >= d.Cols)
			throw new EngineException(43, "Cell (" + nRow + ", " + nCol + ") is outside " + d.Name + ", which is " + d.Rows + " x " + d.Cols + ".");
		return nRow * d.Cols + nCol;
	}

	public static void InputData_Delete(CInputData* p) { Handles.Free(p); }

	// ------------------------------------------------------------------ parameters

	static readonly string[] s_paramNames = { "OptModel", "SimModel", "FileFormat", "NumTrials" };

	public static int ParameterCollection_Count(CParameterCollection* p) { return s_paramNames.Length; }

	public static CParameter* ParameterCollection_Item(CParameterCollection* p, int nItem)
	{
		return Handles.New<CParameter>(new ParamSlot { Box = Handles.Get<ModelBox>(p), Name = s_paramNames[nItem] });
	}

	public static int ParameterCollection_Find(CParameterCollection* p, string strName)
	{
		return Array.FindIndex(s_paramNames, s => string.Equals(s, strName, StringComparison.OrdinalIgnoreCase));
	}

	public static void ParameterCollection_Delete(CParameterCollection* p) { Handles.Free(p); }

	/// <summary>Which parameter the pointer refers to, as a number: equal numbers, same parameter.</summary>
	public static int ParameterPtr_Get(CParameter* p)
	{
		if (p == null)
			return 0;
		ParamSlot slot = Handles.Get<ParamSlot>(p);
		lock (slot.Box.ParamIds)
		{
			int nId;
			if (!slot.Box.ParamIds.TryGetValue(slot.Name, out nId))
				slot.Box.ParamIds[slot.Name] = nId = Interlocked.Increment(ref s_nParamIds);
			return nId;
		}
	}
	static int s_nParamIds;

	public static void ParameterPtr_Assign(CParameter* pTo, CParameter* pFrom)
	{
		ParamSlot to = Handles.Get<ParamSlot>(pTo), from = Handles.Get<ParamSlot>(pFrom);
		to.Box = from.Box;
		to.Name = from.Name;
	}

	public static string Parameter_Name(CParameter* p) { return Handles.Get<ParamSlot>(p).Name; }

	public static int Parameter_Value(CParameter* p, out object value)
	{
		ParamSlot slot = Handles.Get<ParamSlot>(p);
		object v = null;
		int nErr = Call(delegate
		{
			if (!slot.Box.Model.Params.TryGetValue(slot.Name, out v))
				throw new EngineException(25, "No model is loaded, so there is no " + slot.Name + ".");
		});
		value = v;
		return nErr;
	}

	public static void Parameter_Delete(CParameter* p) { Handles.Free(p); }

	// ------------------------------------------------------------------ other collections

	/// <summary>
	/// Cases, decision tables, custom data, stochastic info packets and DAG input parameters: the
	/// RASON reader here fills none of them, so their collections are plain lists.
	/// </summary>
	public static int Collection_Count(void* p) { return Handles.Get<List<object>>(p).Count; }

	public static void* Collection_Item(void* p, int nItem) { return Handles.New<IDataFrame>(Handles.Get<List<object>>(p)[nItem]); }

	public static void Object_Delete(void* p) { Handles.Free(p); }

	// ------------------------------------------------------------------ calculator

	public static CJSONCalculator* JSONCalculator_New()
	{
		return Handles.New<CJSONCalculator>(new ModelBox { Model = new SolverModel(Codes.Solver_Simulate) });
	}

	public static void JSONCalculator_Delete(CJSONCalculator* p) { Handles.Free(p); }

	public static int JSONCalculator_Open(CJSONCalculator* p, string strFile, string strLoadParams, int nFormat)
	{
		return Problem_Load((CProblem*)p, strFile, nFormat, strLoadParams);
	}

	public static int JSONCalculator_Save(CJSONCalculator* p, string strFile, int nFormat)
	{
		return Problem_Save((CProblem*)p, strFile, nFormat);
	}

	public static string JSONCalculator_GetName(CJSONCalculator* p) { return Model(p).Name; }

	public static void JSONCalculator_SetName(CJSONCalculator* p, string strName) { Model(p).Name = strName ?? ""; }

	public static CInputDataCollection* JSONCalculator_InputData(CJSONCalculator* p)
	{
		return Handles.New<CInputDataCollection>(Handles.Get<ModelBox>(p));
	}

	public static int JSONCalculator_Param(CJSONCalculator* p, string strName, out object value)
	{
		SolverModel mdl = Model(p);
		object v = null;
		int nErr = Call(delegate
		{
			if (!mdl.Params.TryGetValue(strName, out v))
				throw new EngineException(25, "The model has no parameter " + strName + ".");
		});
		value = v;
		return nErr;
	}

	public static int JSONCalculator_Calculate(CJSONCalculator* p)
	{
		return Call(delegate
		{
			SolverModel m = Model(p);
			if (m.Formulas.Count == 0 && m.Functions.Count == 0)
				throw new EngineException(9, "No calculation model is open.");
			lock (m.Lock) m.Calculate();
		});
	}

	public static int JSONCalculator_Status(CJSONCalculator* p, out string strText)
	{
		strText = Model(p).CalcStatusText;
		return Model(p).CalcStatus;
	}

	public static int JSONCalculator_SaveResults(CJSONCalculator* p, string strFile)
	{
		return Call(delegate { Model(p).SaveResults(strFile); });
	}

	// ------------------------------------------------------------------ data frames

	public static CExcelDataFrame* ExcelDataFrame_New(CInputData* p)
	{
		InputRef r = Handles.Get<InputRef>(p);
		return Handles.New<CExcelDataFrame>(new InputRef { Box = r.Box, Name = r.Name });
	}

	public static int DataFrame_Rows(IDataFrame* p) { return InputData_Rows((CInputData*)p); }

	public static int DataFrame_Cols(IDataFrame* p) { return InputData_Columns((CInputData*)p); }

	public static int DataFrame_GetValue(IDataFrame* p, int nRow, int nCol, out object value)
	{
		return InputData_GetValue((CInputData*)p, nRow, nCol, out value);
	}

	public static int DataFrame_SetValue(IDataFrame* p, int nRow, int nCol, object value)
	{
		return InputData_SetValue((CInputData*)p, nRow, nCol, value);
	}

	public static void DataFrame_Delete(IDataFrame* p) { Handles.Free(p); }

	// ------------------------------------------------------------------ environment

	/// <summary>Opens the engine environment for a session id, which must be a GUID.</summary>
	public static int Environment_Open(string strSession)
	{
		return Call(delegate
		{
			Guid g;
			if (!Guid.TryParse(strSession, out g))
				throw new EngineException(44, "\"" + strSession + "\" is not a session id.");
			s_strSession = strSession;
		});
	}

	public static bool Environment_GetRSPMode() { return s_bRSPMode; }

	public static void Environment_SetRSPMode(bool bOn) { s_bRSPMode = bOn; }
}
