/*
 * Wraps the engine's COM objects so the rest of the program can use typed C# members instead of
 * late-bound calls. RSEObject holds one COM reference and turns every property read, property
 * write or method call into a by-name Type.InvokeMember call on it. The derived wrappers map their
 * typed members onto those names, and they convert enums to int on the way in and cast results on
 * the way out. Some wrappers cache child wrappers: SimPlot.Values, Solver.OptIIS and
 * Solver.FunctionCurrent keep one instance and pass it each freshly read COM value.
 * SolverCollection keeps the latest Solver for each engine index. Dispose releases the COM
 * references, children first, then the object itself.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;
using System.Drawing.Drawing2D;
using System.Resources;
using RiskSolver.Globals;
namespace RiskSolver.RSE
{
	/// <summary>
	/// Base wrapper that owns one COM reference in _comClass. Every helper below dispatches through
	/// it, so once the reference is detached or disposed, any further member access throws
	/// NullReferenceException from _comClass.GetType().
	/// </summary>
	internal class RSEObject : System.IDisposable
	{
		// Data members

		protected object _comClass;

		// Construction methods

		internal RSEObject(object comClass)
		{
			// The constructor does not check comClass, so a null reference only fails later, on
			// the first property or method call.
			_comClass = comClass;
		}

		// Methods

		internal void Attach(object comClass)
		{
			// Just in case...
			this.Dispose();
			// Do the deed
			_comClass = comClass;
		}

		/// <summary>
		/// Hands ownership of the COM reference to the caller and clears the field. Dispose will
		/// then no longer release it, so the caller becomes responsible for releasing it.
		/// </summary>
		internal object Detach()
		{
			object comClass = _comClass;
			_comClass = null;
			return comClass;
		}

		// Properties

		internal object ComClass
		{
			get { return _comClass; }
		}

		/// <summary>
		/// On a COM object, GetType() gives the runtime COM wrapper type, so InvokeMember resolves
		/// strName by name at call time through the object's dispatch interface. A misspelled name
		/// or a wrong argument count is only detected when the call runs, and it surfaces as an
		/// exception from InvokeMember.
		/// </summary>
		protected object GetProperty(string strName)
		{
			return _comClass.GetType().InvokeMember(strName, System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { });
		}

		/// <summary>
		/// Extra arguments are passed as indexed-property arguments. For example, the wrappers'
		/// indexers call GetProperty("Item", index).
		/// </summary>
		protected object GetProperty(string strName, object param1)
		{
			return _comClass.GetType().InvokeMember(strName, System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { param1 });
		}

		protected object GetProperty(string strName, object param1, object param2)
		{
			return _comClass.GetType().InvokeMember(strName, System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { param1, param2 });
		}

		protected object GetProperty(string strName, object param1, object param2, object param3)
		{
			return _comClass.GetType().InvokeMember(strName, System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { param1, param2, param3 });
		}

		protected object GetProperty(string strName, object param1, object param2, object param3, object param4)
		{
			return _comClass.GetType().InvokeMember(strName, System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { param1, param2, param3, param4 });
		}

		protected object GetProperty(string strName, object param1, object param2, object param3, object param4, object param5)
		{
			return _comClass.GetType().InvokeMember(strName, System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { param1, param2, param3, param4, param5 });
		}

		/// <summary>
		/// For a property put, InvokeMember expects the new value as the last element of the
		/// argument array. This overload sends just { value }.
		/// </summary>
		protected void SetProperty(string strName, object value)
		{
			_comClass.GetType().InvokeMember(strName, System.Reflection.BindingFlags.SetProperty, null, _comClass, new object[] { value });
		}

		/// <summary>
		/// Index arguments come first and the value goes last, so SetProperty("X", i, v) sends { i,
		/// v }.
		/// </summary>
		protected void SetProperty(string strName, object param1, object value)
		{
			_comClass.GetType().InvokeMember(strName, System.Reflection.BindingFlags.SetProperty, null, _comClass, new object[] { param1, value });
		}

		protected void SetProperty(string strName, object param1, object param2, object value)
		{
			_comClass.GetType().InvokeMember(strName, System.Reflection.BindingFlags.SetProperty, null, _comClass, new object[] { param1, param2, value });
		}

		protected void SetProperty(string strName, object param1, object param2, object param3, object value)
		{
			_comClass.GetType().InvokeMember(strName, System.Reflection.BindingFlags.SetProperty, null, _comClass, new object[] { param1, param2, param3, value });
		}

		protected void SetProperty(string strName, object param1, object param2, object param3, object param4, object value)
		{
			_comClass.GetType().InvokeMember(strName, System.Reflection.BindingFlags.SetProperty, null, _comClass, new object[] { param1, param2, param3, param4, value });
		}

		protected void SetProperty(string strName, object param1, object param2, object param3, object param4, object param5, object value)
		{
			_comClass.GetType().InvokeMember(strName, System.Reflection.BindingFlags.SetProperty, null, _comClass, new object[] { param1, param2, param3, param4, param5, value });
		}

		/// <summary>
		/// Calls a method by name and discards any return value. The overloads differ only in how
		/// many arguments they pack into the array, in the order given.
		/// </summary>
		protected void Procedure(string strName)
		{
			_comClass.GetType().InvokeMember(strName, System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { });
		}

		protected void Procedure(string strName, object p1)
		{
			_comClass.GetType().InvokeMember(strName, System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { p1 });
		}

		protected void Procedure(string strName, object p1, object p2)
		{
			_comClass.GetType().InvokeMember(strName, System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { p1, p2 });
		}

		protected void Procedure(string strName, object p1, object p2, object p3)
		{
			_comClass.GetType().InvokeMember(strName, System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { p1, p2, p3 });
		}

		protected void Procedure(string strName, object p1, object p2, object p3, object p4)
		{
			_comClass.GetType().InvokeMember(strName, System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { p1, p2, p3, p4 });
		}

		protected void Procedure(string strName, object p1, object p2, object p3, object p4, object p5)
		{
			_comClass.GetType().InvokeMember(strName, System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { p1, p2, p3, p4, p5 });
		}

		protected void Procedure(string strName, object p1, object p2, object p3, object p4, object p5, object p6)
		{
			_comClass.GetType().InvokeMember(strName, System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { p1, p2, p3, p4, p5, p6 });
		}

		protected void Procedure(string strName, object p1, object p2, object p3, object p4, object p5, object p6, object p7)
		{
			_comClass.GetType().InvokeMember(strName, System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { p1, p2, p3, p4, p5, p6, p7 });
		}

		protected void Procedure(string strName, object p1, object p2, object p3, object p4, object p5, object p6, object p7, object p8)
		{
			_comClass.GetType().InvokeMember(strName, System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { p1, p2, p3, p4, p5, p6, p7, p8 });
		}

		protected void Procedure(string strName, object p1, object p2, object p3, object p4, object p5, object p6, object p7, object p8, object p9)
		{
			_comClass.GetType().InvokeMember(strName, System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { p1, p2, p3, p4, p5, p6, p7, p8, p9 });
		}

		protected void Procedure(string strName, object p1, object p2, object p3, object p4, object p5, object p6, object p7, object p8, object p9, object p10)
		{
			_comClass.GetType().InvokeMember(strName, System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { p1, p2, p3, p4, p5, p6, p7, p8, p9, p10 });
		}

		/// <summary>
		/// Twelve-argument form, used by SimPlot.SetArguments. Its arguments keep their positional
		/// order.
		/// </summary>
		protected void Procedure(string strName, object p1, object p2, object p3, object p4, object p5, object p6, object p7, object p8, object p9, object p10, object p11, object p12)
		{
			_comClass.GetType().InvokeMember(strName, System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { p1, p2, p3, p4, p5, p6, p7, p8, p9, p10, p11, p12 });
		}

		/// <summary>
		/// Same dispatch as Procedure, but it returns the raw result as object. Callers cast it, so
		/// the engine must return exactly the expected runtime type or the cast throws.
		/// </summary>
		protected object Function(string strName)
		{
			return _comClass.GetType().InvokeMember(strName, System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { });
		}

		protected object Function(string strName, object p1)
		{
			return _comClass.GetType().InvokeMember(strName, System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { p1 });
		}

		protected object Function(string strName, object p1, object p2)
		{
			return _comClass.GetType().InvokeMember(strName, System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { p1, p2 });
		}

		protected object Function(string strName, object p1, object p2, object p3)
		{
			return _comClass.GetType().InvokeMember(strName, System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { p1, p2, p3 });
		}

		protected object Function(string strName, object p1, object p2, object p3, object p4)
		{
			return _comClass.GetType().InvokeMember(strName, System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { p1, p2, p3, p4 });
		}

		protected object Function(string strName, object p1, object p2, object p3, object p4, object p5)
		{
			return _comClass.GetType().InvokeMember(strName, System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { p1, p2, p3, p4, p5 });
		}

		protected object Function(string strName, object p1, object p2, object p3, object p4, object p5, object p6)
		{
			return _comClass.GetType().InvokeMember(strName, System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { p1, p2, p3, p4, p5, p6 });
		}

		protected object Function(string strName, object p1, object p2, object p3, object p4, object p5, object p6, object p7)
		{
			return _comClass.GetType().InvokeMember(strName, System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { p1, p2, p3, p4, p5, p6, p7 });
		}

		protected object Function(string strName, object p1, object p2, object p3, object p4, object p5, object p6, object p7, object p8)
		{
			return _comClass.GetType().InvokeMember(strName, System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { p1, p2, p3, p4, p5, p6, p7, p8 });
		}

		protected object Function(string strName, object p1, object p2, object p3, object p4, object p5, object p6, object p7, object p8, object p9)
		{
			return _comClass.GetType().InvokeMember(strName, System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { p1, p2, p3, p4, p5, p6, p7, p8, p9 });
		}

		protected object Function(string strName, object p1, object p2, object p3, object p4, object p5, object p6, object p7, object p8, object p9, object p10)
		{
			return _comClass.GetType().InvokeMember(strName, System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { p1, p2, p3, p4, p5, p6, p7, p8, p9, p10 });
		}

		/// <summary>
		/// Releases the runtime callable wrapper once and then nulls the field, so calling Dispose
		/// again does nothing. It is virtual so that subclasses can release their cached child
		/// wrappers before this runs.
		/// </summary>
		public virtual void Dispose()
		{
			if (_comClass != null)
				if (System.Runtime.InteropServices.Marshal.IsComObject(_comClass)) System.Runtime.InteropServices.Marshal.ReleaseComObject(_comClass);
			_comClass = null;

		}
	}

	// RSE Object Wrappers

	internal class ScanParams : RSEObject
	{
		// Construction method

		internal ScanParams()
			: base(Global.ResourceLocator.CreateScanParamsObject())
		{
		}

		/// <summary>
		/// Wraps a COM object created elsewhere. The parameterless constructor creates a new one
		/// through Global.ResourceLocator instead.
		/// </summary>
		internal ScanParams(object comClass)
			: base(comClass)
		{
		}

		// Properties

		internal object Range
		{
			// Range is passed through untyped in both directions; whatever object is set is sent
			// as is.
			get { return GetProperty("Range"); }
			set { SetProperty("Range", value); }
		}
		internal string[] OptParams
		{
			// The cast needs the engine to return an actual string[]. Any other array type throws
			// InvalidCastException.
			get { return (string[])GetProperty("OptParams"); }
		}
		internal string[] SimParams
		{
			get { return (string[])GetProperty("SimParams"); }
		}
		internal string[] SenParams
		{
			get { return (string[])GetProperty("SenParams"); }
		}
		internal string[] CalcParams
		{
			get { return (string[])GetProperty("CalcParams"); }
		}
		internal void PerformSensitivity(ParamKind nParKind)
		{
			// The enum is converted to int before boxing, so the late-bound call receives a plain
			// integer rather than the managed enum type.
			Procedure("PerformSensitivity", (object)(int)nParKind);
		}
		internal string[] Addresses
		{
			get { return (string[])GetProperty("Addresses"); }
		}
		internal double Mean
		{
			// Unboxing with (Double) succeeds only if the engine returns a boxed double. A boxed
			// float or int would throw.
			get { return (Double)GetProperty("Mean"); }
		}
		internal double[] LB
		{
			get { return (double[])GetProperty("LB"); }
		}
		internal double[] UB
		{
			get { return (double[])GetProperty("UB"); }
		}
		internal double[] ParamLB
		{
			get { return (double[])GetProperty("ParamLB"); }
		}
		internal double[] ParamUB
		{
			get { return (double[])GetProperty("ParamUB"); }
		}
		/// <summary>
		/// Takes no arguments. Any input it works from must already be set on the same COM object,
		/// for example through Range.
		/// </summary>
		internal void Scan()
		{
			Procedure("Scan");
		}
		internal void IdentParams()
		{
			Procedure("IdentParams");
		}
		internal Int32 MaxNumParams
		{
			get { return (Int32)GetProperty("MaxNumParams"); }
			// The int value is boxed implicitly when passed as object.
			set { SetProperty("MaxNumParams", value); }
		}
		internal double Percent
		{
			get { return (double)GetProperty("Percent"); }
			set { SetProperty("Percent", (object)value); }
		}
		internal bool[] ParamDefined
		{
			get { return (bool[])GetProperty("ParamDefined"); }
		}
		/// <summary>
		/// The Filter* functions all take the same int-converted filter and return arrays cast
		/// straight to their element types.
		/// </summary>
		internal string[] FilterAddresses(FilterParam Filter)
		{
			return (string[])Function("FilterAddresses", (object)(int)Filter);
		}
		internal double[] FilterParamLB(FilterParam Filter)
		{
			return (double[])Function("FilterParamLB", (object)(int)Filter);
		}
		internal double[] FilterParamUB(FilterParam Filter)
		{
			return (double[])Function("FilterParamUB", (object)(int)Filter);
		}
		internal bool[] FilterParamDefined(FilterParam Filter)
		{
			return (bool[])Function("FilterParamDefined", (object)(int)Filter);
		}
		internal double[] FilterLB(FilterParam Filter)
		{
			return (double[])Function("FilterLB", (object)(int)Filter);
		}
		internal double[] FilterUB(FilterParam Filter)
		{
			return (double[])Function("FilterUB", (object)(int)Filter);
		}
		/// <summary>
		/// Arguments are boxed and sent in the fixed order index, define flag, minimum, maximum.
		/// </summary>
		internal void SetDefinedParam(int nIndex, bool bDefine, double fMin, double fMax)
		{
			Procedure("SetDefinedParam", (object)nIndex, (object)bDefine, (object)fMin, (object)fMax);
		}
		internal void ClearDefinedParams()
		{
			Procedure("ClearDefinedParams");
		}
		internal void SaveChanges()
		{
			Procedure("SaveChanges");
		}
		internal bool IsDirty
		{
			// Unboxed to bool, so the engine must return a boolean, not an integer flag.
			get { return (bool)GetProperty("IsDirty"); }
		}
	}
	/// <summary>
	/// Wrapper around a finder object. Its results are read back through Count and the Item
	/// indexer.
	/// </summary>
	internal class ParamsFinder : RSEObject
	{
		internal ParamsFinder(object comClass)
			: base(comClass)
		{
		}
		internal ParamsFinder()
			: base(Global.ResourceLocator.CreateParamsFinderObject())
		{
		}
		internal object Workbook
		{
			// Declared as object, but the getter casts to string, so reading back throws unless
			// the stored value is a string. The setter forwards any object.
			get { return (string)GetProperty("Workbook"); }
			set { SetProperty("Workbook", value); }
		}
		internal Param_Find_Type ParamType
		{
			// Casting to int first is required, because a boxed int can only be unboxed to int
			// before it is converted to the enum.
			get { return (Param_Find_Type)(int)GetProperty("ParamType"); }
			set { SetProperty("ParamType", (object)(int)value); }
		}
		/// <summary>
		/// Takes no arguments; Workbook and ParamType set earlier on the same COM object are the
		/// only inputs passed through this wrapper.
		/// </summary>
		internal void DoFind()
		{
			Procedure("DoFind");
		}
		internal int Count
		{
			get { return (int)GetProperty("Count"); }
		}
		internal string this[int Index]
		{
			// Reads the indexed "Item" property with the boxed index. Valid index values are
			// defined by the engine, not checked here.
			get { return (string)GetProperty("Item", (object)Index); }
		}
		/// <summary>
		/// Adds nothing to the base release; it only forwards to RSEObject.Dispose.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
		}
	}
	/// <summary>
	/// Wrapper whose configuration is passed only through the setters below, before DoReport is
	/// called.
	/// </summary>
	internal class SensitivityAnalysis : RSEObject
	{
		internal SensitivityAnalysis(object comClass) : base(comClass) { }
		internal SensitivityAnalysis() : base(Global.ResourceLocator.CreateSensitivityAnalysisObject()) { }
		internal SenAnalysis ReportType
		{
			// Read as int, then converted to SenAnalysis; written back as int.
			get { return (SenAnalysis)(int)GetProperty("ReportType"); }
			set { SetProperty("ReportType", (object)(int)value); }
		}
		internal string[] ResultCells
		{
			get { return (string[])GetProperty("ResultCells"); }
			set { SetProperty("ResultCells", (object)value); }
		}
		internal string[] ParamCells
		{
			get { return (string[])GetProperty("ParamCells"); }
			set { SetProperty("ParamCells", (object)value); }
		}
		internal bool VaryIndepend
		{
			get { return (bool)GetProperty("VaryIndepend"); }
			set { SetProperty("VaryIndepend", (object)value); }
		}
		internal Int32 MajorAxis
		{
			get { return (Int32)GetProperty("MajorAxis"); }
			set { SetProperty("MajorAxis", (object)value); }
		}
		internal Int32 MinorAxis
		{
			get { return (Int32)GetProperty("MinorAxis"); }
			set { SetProperty("MinorAxis", (object)value); }
		}
		internal string Name
		{
			get { return (string)GetProperty("Name"); }
			set { SetProperty("Name", (object)value); }
		}
		/// <summary>
		/// Takes no arguments; the report settings reach the engine only through the properties set
		/// on this same COM object.
		/// </summary>
		internal void DoReport() { Procedure("DoReport"); }

	}
	/// <summary>
	/// Read-only finder wrapper. Results come back through Count, Selection and the Item indexer.
	/// </summary>
	internal class SenValuesFinder : RSEObject
	{
		internal SenValuesFinder(object comClass) : base(comClass) { }

		internal SenValuesFinder() : base(Global.ResourceLocator.CreateSenValuesFinderObject()) { }
		internal object Workbook
		{
			// Like ParamsFinder.Workbook, the getter throws unless the stored value is a string.
			get { return (string)GetProperty("Workbook"); }
			set { SetProperty("Workbook", value); }
		}
		internal int Count
		{
			get { return (int)GetProperty("Count"); }
		}
		internal string Selection
		{
			// Returned as a single string, unlike the per-index Item values.
			get { return (string)GetProperty("Selection"); }
		}
		internal string this[int Index]
		{
			get { return (string)GetProperty("Item", (object)Index); }
		}
		public override void Dispose()
		{
			base.Dispose();
		}
	}
	/// <summary>
	/// Simulation plot wrapper. It caches one DoubleMatrix for Values and releases it on Dispose.
	/// </summary>
	internal class SimPlot : RSEObject
	{
		// Data members
		private DoubleMatrix _Values;

		// Construction methods

		internal SimPlot(object comClass) : base(comClass) { }
		/// <summary>
		/// Creates a fresh COM object through Global.ResourceLocator.
		/// </summary>
		internal SimPlot() : base(Global.ResourceLocator.CreateSimPlotObject()) { }

		// Properties

		internal Excel.Workbook Model
		{
			// The interop Workbook is passed to and from the engine as an object and cast to
			// Excel.Workbook on read.
			get { return (Excel.Workbook)GetProperty("Model"); }
			set { SetProperty("Model", (object)value); }
		}
		internal MultiSimChartType Statistic
		{
			// Converted through int, in the same way as the other enum-typed properties.
			get { return (MultiSimChartType)(int)GetProperty("Statistic"); }
			set { SetProperty("Statistic", (object)(int)value); }
		}
		internal string[] ResultCells
		{
			get { return (string[])GetProperty("ResultCells"); }
			set { SetProperty("ResultCells", (object)value); }
		}
		internal string[] Parameters
		{
			get { return (string[])GetProperty("Parameters"); }
			set { SetProperty("Parameters", (object)value); }
		}
		internal bool VaryIndependent
		{
			get { return (bool)GetProperty("VaryIndependent"); }
			set { SetProperty("VaryIndependent", (object)value); }
		}
		internal bool ParamSensitivity
		{
			get { return (bool)GetProperty("ParamSensitivity"); }
			set { SetProperty("ParamSensitivity", (object)value); }
		}
		internal int MajorAxis
		{
			get { return (int)GetProperty("MajorAxis"); }
			set { SetProperty("MajorAxis", (object)value); }
		}
		internal int MinorAxis
		{
			get { return (int)GetProperty("MinorAxis"); }
			set { SetProperty("MinorAxis", (object)value); }
		}
		internal ISimEvaluator SimEvaluator
		{
			// The cast to ISimEvaluator succeeds only if the returned object implements that
			// interface.
			get { return (ISimEvaluator)GetProperty("SimEvaluator"); }
			set { SetProperty("SimEvaluator", (object)value); }
		}
		internal int SimValue
		{
			get { return (int)GetProperty("SimValue"); }
		}
		internal void Simulate() { Procedure("Simulate"); }
		/// <summary>
		/// Sends the twelve statistics settings as one positional call. The order here must match
		/// the engine method exactly, because late binding checks names, not parameter meaning.
		/// </summary>
		internal void SetArguments(double MeanCI, double StdDevCI, double CITrialsConf, double CITrialsTol, int SemiVarPower, double SemiVarTarget, int SemiDevPower, double SemiDevTarget, int VaR, int CVaR, int Trials, double Target)
		{
			Procedure("SetArguments", (object)MeanCI, (object)StdDevCI, (object)CITrialsConf, (object)CITrialsTol, (object)SemiVarPower, (object)SemiVarTarget, (object)SemiDevPower, (object)SemiDevTarget, (object)VaR, (object)CVaR, (object)Trials, (object)Target);
		}
		internal void DoReport(MultiSimChartType type) { Procedure("DoReport", (object)type); }
		/// <summary>
		/// The first read wraps the current "Values" result in a new DoubleMatrix. Later reads
		/// re-query the engine and Attach the new value to that same instance, so any earlier
		/// reference a caller holds now shows the newest values.
		/// </summary>
		internal DoubleMatrix Values
		{
			get
			{
				if (_Values == null)
					_Values = new DoubleMatrix(GetProperty("Values"));
				else
					_Values.Attach(GetProperty("Values"));
				return _Values;
			}
		}
		internal int NumSims
		{
			get { return (int)GetProperty("NumSims"); }
		}
		internal string Error
		{
			get { return (string)GetProperty("Error"); }
		}
		// Methods
		public override void Dispose()
		{
			// The cached matrix is disposed before the base release of the plot object itself.
			if (_Values != null) _Values.Dispose();
			base.Dispose();
		}
	}
	/// <summary>
	/// Solver wrapper that caches its Problem, OptIIS and FunctionCurrent child wrappers.
	/// </summary>
	internal class Solver : RSEObject
	{
		// Data members

		internal Problem _Problem;
		/// <summary>
		/// Created on first access to OptIIS and re-attached on every later access.
		/// </summary>
		private OptIIS _OptIIS;
		/// <summary>
		/// Same caching pattern as _OptIIS, but for the FunctionCurrent property.
		/// </summary>
		private Function _FunctionCurrent;

		// Construction methods

		internal Solver(object comClass) : base(comClass) { }

		// Properties

		internal Problem Problem
		{
			get
			{
				// Problem is created once and never re-attached. It keeps the COM reference it got
				// on first access for as long as this Solver lives.
				if (_Problem == null)
					_Problem = new Problem(GetProperty("Problem"));
				return _Problem;
			}
		}
		internal int Index
		{
			// SolverCollection uses this engine-reported index as its cache key.
			get { return (int)GetProperty("Index"); }
		}
		internal Simulate_Status SimulateStatus
		{
			get { return (Simulate_Status)(int)GetProperty("SimulateStatus"); }
		}
		internal Optimize_Status OptimizeStatus
		{
			get { return (Optimize_Status)(int)GetProperty("OptimizeStatus"); }
		}
		internal OptIIS OptIIS
		{
			get
			{
				// The first read creates the wrapper; later reads fetch OptIIS again and Attach it
				// to the same instance.
				if (_OptIIS == null)
					_OptIIS = new OptIIS(GetProperty("OptIIS"));
				else
					_OptIIS.Attach(GetProperty("OptIIS"));
				return _OptIIS;
			}
		}
		internal int NumSimulations
		{
			get { return (int)GetProperty("NumSimulations"); }
			set { SetProperty("NumSimulations", (object)value); }
		}
		internal int NumOptimizations
		{
			get { return (int)GetProperty("NumOptimizations"); }
			set { SetProperty("NumOptimizations", (object)value); }
		}
		internal int NumTrials
		{
			get { return (int)GetProperty("NumTrials"); }
			set { SetProperty("NumTrials", (object)value); }
		}
		internal int NumSolutions
		{
			get { return (int)GetProperty("NumSolutions"); }
			set { SetProperty("NumSolutions", (object)value); }
		}
		internal int SolutionIndex
		{
			get { return (int)GetProperty("SolutionIndex"); }
			set { SetProperty("SolutionIndex", (object)value); }
		}
		internal int SimulationIndex
		{
			get { return (int)GetProperty("SimulationIndex"); }
			// The engine's index is changed first. Then _AllTrials is nulled on every Uncertain
			// variable and every Uncertain function, so values held for the previous simulation
			// are not reused. Variables and functions of other types keep theirs.
			set
			{
				SetProperty("SimulationIndex", (object)value);
				// Indices run from 0 to Count - 1 and are passed boxed as object to the collection
				// indexers.
				for (int i = 0; i < Problem.Variables.Count; i++)
					if (Problem.Variables[(object)i].VariableType == Variable_Type.Uncertain)
						Problem.Variables[(object)i]._AllTrials = null;
				for (int i = 0; i < Problem.Functions.Count; i++)
					if (Problem.Functions[(object)i].FunctionType == Function_Type.Uncertain)
						Problem.Functions[(object)i]._AllTrials = null;
			}
		}
		internal int OptimizationIndex
		{
			get { return (int)GetProperty("OptimizationIndex"); }
			set { SetProperty("OptimizationIndex", (object)value); }
		}
		internal Solver_Type SolverType
		{
			get { return (Solver_Type)(int)GetProperty("SolverType"); }
			set { SetProperty("SolverType", (object)(int)value); }
		}
		internal int FunctionIndex
		{
			get { return (int)GetProperty("FunctionIndex"); }
		}
		internal Function_Type FunctionType
		{
			get { return (Function_Type)(int)GetProperty("FunctionType"); }
		}
		internal Function FunctionCurrent
		{
			get
			{
				// The same instance is reused and attached to the newly read COM value each time.
				if (_FunctionCurrent == null)
					_FunctionCurrent = new Function(GetProperty("FunctionCurrent"));
				else
					_FunctionCurrent.Attach(GetProperty("FunctionCurrent"));
				return _FunctionCurrent;
			}
		}
		internal void MakeCurrent()
		{
			Procedure("MakeCurrent");
		}
		internal void Load(string FileName)
		{
			Procedure("Load", (object)FileName);
		}
		internal void Save(string FileName)
		{
			Procedure("Save", (object)FileName);
		}
		internal void RestoreVariables()
		{
			Procedure("RestoreVariables");
		}
		internal void Report()
		{
			Procedure("Report");
		}
		internal void Report(string ReportSpecFile)
		{
			Procedure("Report", (object)ReportSpecFile);
		}
		internal void Report(string ReportSpecFile, string ReportName)
		{
			Procedure("Report", (object)ReportSpecFile, (object)ReportName);
		}
		internal void Report(string ReportSpecFile, string ReportName, bool ReportOutline)
		{
			Procedure("Report", (object)ReportSpecFile, (object)ReportName, (object)ReportOutline);
		}
		internal void Simulate()
		{
			// The parameterless form sends type 0 and index -1. The other overloads replace only
			// the argument they receive and keep these values for the rest.
			Procedure("Simulate", (object)0, (object)(int)(-1));
		}
		internal void Simulate(Simulate_Type SimType)
		{
			Procedure("Simulate", (object)(int)SimType, (object)(int)(-1));
		}
		internal void Simulate(int nIndex)
		{
			Procedure("Simulate", (object)0, (object)nIndex);
		}
		internal void Simulate(Simulate_Type SimType, int nIndex)
		{
			Procedure("Simulate", (object)(int)SimType, (object)nIndex);
		}
		internal void Optimize()
		{
			// Follows the same 0 / -1 convention as Simulate.
			Procedure("Optimize", (object)0, (object)(int)(-1));
		}
		internal void Optimize(Solve_Type SolveType)
		{
			Procedure("Optimize", (object)(int)SolveType, (object)(int)(-1));
		}
		internal void Optimize(int nIndex)
		{
			Procedure("Optimize", (object)0, (object)nIndex);
		}
		internal void Optimize(Solve_Type SolveType, int nIndex)
		{
			Procedure("Optimize", (object)(int)SolveType, (object)nIndex);
		}
		internal void IISFind()
		{
			Procedure("IISFind");
		}
		internal int TrialIndex
		{
			get { return (int)GetProperty("TrialIndex"); }
			set { SetProperty("TrialIndex", (object)value); }
		}
		internal void TrialStep(int n)
		{
			Procedure("TrialStep", (object)n);
		}
		internal void TrialStep(int n, int TrialType)
		{
			Procedure("TrialStep", (object)n, (object)TrialType);
		}
		internal Display_Type TrialDisplay
		{
			get { return (Display_Type)GetProperty("TrialDisplay"); }
			set { SetProperty("TrialDisplay", (object)value); }
		}
		// Methods
		public override void Dispose()
		{
			// _Problem is only dereferenced here and not disposed, whereas _OptIIS and
			// _FunctionCurrent are disposed before being cleared.
			_Problem = null;
			if (_OptIIS != null) _OptIIS.Dispose();
			_OptIIS = null;
			if (_FunctionCurrent != null) _FunctionCurrent.Dispose();
			_FunctionCurrent = null;
			base.Dispose();
		}
	}
	/// <summary>
	/// Wraps the solver collection and keeps the latest Solver wrapper handed out for each engine
	/// index, so that Dispose can release them all.
	/// </summary>
	internal class SolverCollection : RSEObject
	{
		// Data members
		private Dictionary<int, Solver> _Solvers = new Dictionary<int, Solver>();

		// Construction methods

		internal SolverCollection(object comClass) : base(comClass) { }

		// Properties

		internal Solver this[object Index]
		{
			// Every read fetches the solver again. Its key is the engine's Index, not the argument.
			// For example, reading this[0] twice re-attaches the cached wrapper to the newly read
			// COM value and returns it, so earlier references to it stay usable.
			get
			{
				Solver item = new Solver(GetProperty("Item", Index));
				int key = item.Index;
				if (_Solvers.ContainsKey(key))
				{
					_Solvers[key].Attach(item.Detach());
					return _Solvers[key];
				}
				_Solvers[key] = item;
				return item;
			}
		}
		internal int Count
		{
			get { return (int)GetProperty("Count"); }
		}
		internal int Add(Solver Val)
		{
			// Passes the underlying COM object, not the wrapper, and returns the engine's result
			// as int.
			return (int)Function("Add", Val.ComClass);
		}
		internal void Insert(int Index, Solver Val)
		{
			Procedure("Insert", (object)Index, Val.ComClass);
		}
		internal void Clear()
		{
			Procedure("Clear");
		}
		internal void Remove(object Index)
		{
			// Only the engine's collection changes. A wrapper cached in _Solvers for that solver
			// stays there until Dispose.
			Procedure("Remove", Index);
		}
		// Methods

		public override void Dispose()
		{
			// Disposes every cached Solver wrapper, empties the cache and then releases the
			// collection's own COM reference.
			foreach (RiskSolver.RSE.Solver solver in _Solvers.Values)
				solver.Dispose();
			_Solvers.Clear();
			base.Dispose();
		}
	}
}
