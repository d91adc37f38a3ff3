/*
 * Wraps the engine's COM model objects in .NET classes that cache child wrappers in dictionaries
 * keyed by index, name or a packed integer. The first lookup creates a wrapper, and each later
 * lookup fetches the COM object again and attaches it to that same wrapper. Model is the root and
 * lazily builds one collection per area, most of them over its own COM object. Setters write to
 * the engine first and only then replace and dispose the cached wrapper. Dispose methods release
 * every cached wrapper.
 */
using System;
using System.Collections.Generic;

namespace RiskSolver.RSE
{
    // Collections of Objects

    internal class VarDistributionCollection : RSEObject
    {
        /// <summary>
        /// Cached wrappers by distribution index. An entry is replaced only by the setter and is
        /// released only by the setter or by Dispose.
        /// </summary>
        Dictionary<int, Distribution> _Distributions = new Dictionary<int, Distribution>();
        internal VarDistributionCollection(Object comClass) : base(comClass) { }
        /// <summary>
        /// Two reads of the same index return the identical Distribution instance. Each read still
        /// makes a new "VarDistribution" call, and a caller holding the reference sees it
        /// re-attached by every later read of that index.
        /// </summary>
        internal Distribution this[int Index]
        {
            get
            {
                Distribution d;

                if (_Distributions.ContainsKey(Index))
                {
                    d = _Distributions[Index];
                    // Attaching to the existing wrapper, instead of constructing a new one, keeps
                    // references handed out earlier bound to the latest fetched object.
                    d.Attach(GetProperty("VarDistribution", Index));
                }
                else d = _Distributions[Index] = new Distribution(GetProperty("VarDistribution", Index));

                return d;
            }
            set
            {
                // The engine is written before the cache is touched, so if this call throws the
                // cache is left as it was. A null value throws NullReferenceException here, at
                // value.ComClass, before anything changes.
                SetProperty("VarDistribution", Index, value.ComClass);
                // The wrapper previously cached for this index is disposed. Any reference a caller
                // still holds to it must not be used afterwards.
                if (_Distributions.ContainsKey(Index) && !ReferenceEquals(_Distributions[Index], value)) _Distributions[Index].Dispose();
                _Distributions[Index] = value;
            }
        }
        /// <summary>
        /// Empties the cache after disposing each wrapper, so a later read of any index builds a
        /// fresh Distribution.
        /// </summary>
        public override void Dispose()
        {
            foreach (Distribution d in _Distributions.Values)
                d.Dispose();
            _Distributions.Clear();
        }

    }

    /// <summary>
    /// Read-only counterpart of the variable distribution collection, fetching through
    /// "FcnDistribution". With no setter, its cached wrappers are released only by Dispose.
    /// </summary>
    internal class FcnDistributionCollection : RSEObject
    {
        Dictionary<int, Distribution> _Distributions = new Dictionary<int, Distribution>();
        internal FcnDistributionCollection(Object comClass) : base(comClass) { }
        internal Distribution this[int Index]
        {
            get
            {
                Distribution d;

                // The first read of an index constructs and stores the wrapper; later reads
                // re-attach it.
                if (_Distributions.ContainsKey(Index))
                {
                    d = _Distributions[Index];
                    d.Attach(GetProperty("FcnDistribution", Index));
                }
                else d = _Distributions[Index] = new Distribution(GetProperty("FcnDistribution", Index));

                return d;
            }
        }
        public override void Dispose()
        {
            foreach (Distribution d in _Distributions.Values)
                d.Dispose();
            _Distributions.Clear();
        }
    }



    /// <summary>
    /// Looks up variables by name through "NameVariable" and caches one wrapper per name.
    /// </summary>
    internal class NameVariableCollection : RSEObject
    {
        /// <summary>
        /// Keys use the default ordinal, case-sensitive string comparer, so names differing only in
        /// case get separate wrappers.
        /// </summary>
        Dictionary<string, Variable> _Variables = new Dictionary<string, Variable>();
        internal NameVariableCollection(Object comClass) : base(comClass) { }
        internal Variable this[string Index]
        {
            get
            {
                Variable v;

                // A null name throws ArgumentNullException at this check, before the engine is
                // asked.
                if (_Variables.ContainsKey(Index))
                {
                    v = _Variables[Index];
                    v.Attach(GetProperty("NameVariable", Index));
                }
                else v = _Variables[Index] = new Variable(GetProperty("NameVariable", Index));

                return v;
            }
        }
        public override void Dispose()
        {
            foreach (Variable v in _Variables.Values)
                v.Dispose();
            _Variables.Clear();
        }

    }

    /// <summary>
    /// Name-keyed function lookup through "NameFunction", with the same create-then-re-attach rule
    /// as the variable lookup by name.
    /// </summary>
    internal class NameFunctionCollection : RSEObject
    {
        Dictionary<string, Function> _Functions = new Dictionary<string, Function>();
        internal NameFunctionCollection(Object comClass) : base(comClass) { }
        internal Function this[string Index]
        {
            get
            {
                Function f;

                if (_Functions.ContainsKey(Index))
                {
                    f = _Functions[Index];
                    f.Attach(GetProperty("NameFunction", Index));
                }
                else f = _Functions[Index] = new Function(GetProperty("NameFunction", Index));

                return f;
            }
        }

        public override void Dispose()
        {
            foreach (Function f in _Functions.Values)
                f.Dispose();
            _Functions.Clear();
        }
    }

    /// <summary>
    /// Position-keyed variable lookup through "IndexVariable". The index is passed to the engine
    /// unchecked, so its valid range is whatever the engine accepts.
    /// </summary>
    internal class IndexVariableCollection : RSEObject
    {
        Dictionary<int, Variable> _Variables = new Dictionary<int, Variable>();
        internal IndexVariableCollection(Object comClass) : base(comClass) { }
        internal Variable this[int Index]
        {
            get
            {
                Variable v;

                if (_Variables.ContainsKey(Index))
                {
                    v = _Variables[Index];
                    v.Attach(GetProperty("IndexVariable", Index));
                }
                else v = _Variables[Index] = new Variable(GetProperty("IndexVariable", Index));

                return v;
            }
        }

        public override void Dispose()
        {
            foreach (Variable v in _Variables.Values)
                v.Dispose();
            _Variables.Clear();
        }
    }

    /// <summary>
    /// Position-keyed function lookup through "IndexFunction", cached per index.
    /// </summary>
    internal class IndexFunctionCollection : RSEObject
    {
        Dictionary<int, Function> _Functions = new Dictionary<int, Function>();

        internal IndexFunctionCollection(Object comClass) : base(comClass) { }
        internal Function this[int Index]
        {
            get
            {
                Function f;

                if (_Functions.ContainsKey(Index))
                {
                    f = _Functions[Index];
                    f.Attach(GetProperty("IndexFunction", Index));
                }
                else f = _Functions[Index] = new Function(GetProperty("IndexFunction", Index));

                return f;
            }
        }

        public override void Dispose()
        {
            // Any exception from a wrapper's Dispose is swallowed. When that happens, the
            // remaining wrappers are not disposed and the dictionary is not cleared.
            try
            {
                foreach (Function f in _Functions.Values)
                    f.Dispose();
                _Functions.Clear();
            }
            catch 
            {
                
            }
        }

    }

    /// <summary>
    /// Error matrices for all gradients, with one cached DoubleMatrix per pair of function type and
    /// variable type.
    /// </summary>
    internal class AllGradErrorCollection : RSEObject
    {
        Dictionary<int, DoubleMatrix> _Matrices = new Dictionary<int, DoubleMatrix>();
        internal AllGradErrorCollection(Object comClass) : base(comClass)
        {
        }
        private static int GetKey(Function_Type FcnType, Variable_Type VarType)
        {
            // Packs both enum values into one int, with the function type shifted above bit 8 and
            // the variable type in the low 8 bits. For example, casts of 2 and 1 give 2 << 8 | 1 =
            // 513. Keys stay distinct only while the variable type's value fits in 0 to 255.
            return (((int)FcnType) << 8) | (int)VarType;
        }
        private DoubleMatrix GetMatrix(Function_Type FcnType, Variable_Type VarType)
        {
            int key = GetKey(FcnType, VarType);
            DoubleMatrix m;
            if (_Matrices.ContainsKey(key))
            {
                m = _Matrices[key];
                // The engine receives both enum values as plain ints; the packed key is used only
                // for the local cache.
                m.Attach(GetProperty("AllGradError", (int)FcnType, (int)VarType));
            }
            else
            {
                m = _Matrices[key] = new DoubleMatrix(GetProperty("AllGradError", (int)FcnType, (int)VarType));
            }
            return m;
        }

        /// <summary>
        /// The single-argument form asks for Variable_Type.All. It shares its cache entry with the
        /// two-argument form called with that value.
        /// </summary>
        internal DoubleMatrix this[Function_Type FcnType]
        {
            get
            {
                return GetMatrix(FcnType, Variable_Type.All);
            }
        }
        internal DoubleMatrix this[Function_Type FcnType, Variable_Type VarType]
        {
            get
            {
                return GetMatrix(FcnType, VarType);
            }
        }

        public override void Dispose()
        {
            foreach (DoubleMatrix m in _Matrices.Values)
            {
                m.Dispose();
            }
            _Matrices.Clear();
        }
    }
    /// <summary>
    /// Gradient value matrices, cached like the error matrices but also writable.
    /// </summary>
    internal class AllGradValueCollection : RSEObject
    {

        Dictionary<int, DoubleMatrix> _Matrices = new Dictionary<int, DoubleMatrix>();

        internal AllGradValueCollection(Object comClass) : base(comClass)
        {
        }

        private static int GetKey(Function_Type FcnType, Variable_Type VarType)
        {
            return (((int)FcnType) << 8) | (int)VarType;
        }
        private DoubleMatrix GetMatrix(Function_Type FcnType, Variable_Type VarType)
        {
            int key = GetKey(FcnType, VarType);
            DoubleMatrix m;
            if (_Matrices.ContainsKey(key))
            {
                m = _Matrices[key];
                m.Attach(GetProperty("AllGradValue", (int)FcnType, (int)VarType));
            }
            else
            {
                m = _Matrices[key] = new DoubleMatrix(GetProperty("AllGradValue", (int)FcnType, (int)VarType));
            }
            return m;
        }

        /// <summary>
        /// Replaces the matrix for one type pair, both in the engine and in the cache.
        /// </summary>
        private void SetMatrix(Function_Type FcnType, Variable_Type VarType, DoubleMatrix d)
        {
            int key = GetKey(FcnType, VarType);

            DoubleMatrix oldM = null;
            if (_Matrices.ContainsKey(key)) oldM = _Matrices[key];

            // The engine is written before the cache changes, so a throwing SetProperty leaves the
            // old wrapper cached and undisposed. A null d throws here before anything changes.
            SetProperty("AllGradValue", (int)FcnType, (int)VarType, d.ComClass);

            _Matrices[key] = d;

            // The old wrapper is disposed last, after the engine and the cache both refer to the
            // new matrix. Callers still holding the old one must drop it.
            if (oldM != null) oldM.Dispose();
        }

        /// <summary>
        /// Getting or setting with only a function type uses Variable_Type.All, which addresses the
        /// same entry as the two-argument indexer with that value.
        /// </summary>
        internal DoubleMatrix this[Function_Type FcnType]
        {
            get
            {
                return GetMatrix(FcnType, Variable_Type.All);
            }
            set
            {
                SetMatrix(FcnType, Variable_Type.All, value);
            }
        }
        internal DoubleMatrix this[Function_Type FcnType, Variable_Type VarType]
        {
            get
            {
                return GetMatrix(FcnType, VarType);
            }
            set
            {
                SetMatrix(FcnType, VarType, value);
            }
        }

        public override void Dispose()
        {
            foreach (DoubleMatrix m in _Matrices.Values)
            {
                m.Dispose();
            }
            _Matrices.Clear();
        }
    }

    /// <summary>
    /// Hessian value matrices per function type, function index and variable type. They are cached
    /// and writable like the gradient values.
    /// </summary>
    internal class FcnHessValueCollection : RSEObject
    {
        /// <summary>
        /// The key is a ulong because it packs three values, including a full 32-bit index.
        /// </summary>
        Dictionary<ulong, DoubleMatrix> _Matrices = new Dictionary<ulong, DoubleMatrix>();

        internal FcnHessValueCollection(Object comClass) : base(comClass)
        {
        }
        private static ulong GetKey(Function_Type FcnType, int nIndex, Variable_Type VarType)
        {
            // The index fills the upper 32 bits, the function type bits 8 to 31 and the variable
            // type the low 8 bits. Casting the index through uint first keeps a negative index
            // from sign-extending across the whole key. Example: function type 1, index 3 and
            // variable type 2 give 3 << 32 | 1 << 8 | 2 = 12884902146.
            return (((ulong)(uint)nIndex) << 32) | (((ulong)(uint)(int)FcnType) << 8) | (uint)VarType;
        }
        private DoubleMatrix GetMatrix(Function_Type FcnType, int nIndex, Variable_Type VarType)
        {
            ulong key = GetKey(FcnType, nIndex, VarType);
            DoubleMatrix m;
            if (_Matrices.ContainsKey(key))
            {
                m = _Matrices[key];
                // The engine gets function type, index and variable type as separate ints; the
                // ulong key stays local.
                m.Attach(GetProperty("FcnHessValue", (int)FcnType, nIndex, (int)VarType));
            }
            else
            {
                m = _Matrices[key] = new DoubleMatrix(GetProperty("FcnHessValue", (int)FcnType, nIndex, (int)VarType));
            }
            return m;
        }

        private void SetMatrix(Function_Type FcnType, int nIndex, Variable_Type VarType, DoubleMatrix d)
        {
            ulong key = GetKey(FcnType, nIndex, VarType);

            DoubleMatrix oldM = null;
            if (_Matrices.ContainsKey(key)) oldM = _Matrices[key];

            // As with gradient values, the engine is written first and the old wrapper is disposed
            // last. A failed write therefore leaves the cache as it was.
            SetProperty("FcnHessValue", (int)FcnType, nIndex, (int)VarType, d.ComClass);

            _Matrices[key] = d;

            if (oldM != null) oldM.Dispose();
        }

        /// <summary>
        /// The two-argument form is shorthand for Variable_Type.All and shares that cache entry.
        /// </summary>
        internal DoubleMatrix this[Function_Type FcnType, int Index]
        {
            get
            {
                return GetMatrix(FcnType, Index, Variable_Type.All);
            }
            set
            {
                SetMatrix(FcnType, Index, Variable_Type.All, value);
            }
        }
        internal DoubleMatrix this[Function_Type FcnType, int Index, Variable_Type VarType]
        {
            get
            {
                return GetMatrix(FcnType, Index, VarType);
            }
            set
            {
                SetMatrix(FcnType, Index, VarType, value);
            }
        }

        public override void Dispose()
        {
            foreach (DoubleMatrix m in _Matrices.Values)
            {
                m.Dispose();
            }
            _Matrices.Clear();
        }
    }

    // MAPI
    internal class IMapiSend : RSEObject
    {
        /// <summary>
        /// Gets its COM object from Global.ResourceLocator instead of wrapping one passed in, so
        /// every new instance asks the locator for a fresh send object.
        /// </summary>
        internal IMapiSend() : base(Global.ResourceLocator.CreateIMapiSendObject()) { }
        /// <summary>
        /// Each message property reads or writes the engine value directly; nothing is cached on
        /// the .NET side.
        /// </summary>
        internal string Subject
        {
            get { return (string)GetProperty("Subject"); }
            set { SetProperty("Subject", value); }
        }
        internal string Text
        {
            get { return (string)GetProperty("Text"); }
            set { SetProperty("Text", value); }
        }
        internal string To
        {
            get { return (string)GetProperty("To"); }
            set { SetProperty("To", value); }
        }
        internal string CC
        {
            get { return (string)GetProperty("CC"); }
            set { SetProperty("CC", value); }
        }
        /// <summary>
        /// Sends with whatever Subject, Text, To and CC were last set on this object.
        /// </summary>
        internal void Send()
        {
            Procedure("Send");
        }
    }

    /// <summary>
    /// Root of the wrapper tree. Each child is created on first access and kept until Dispose.
    /// </summary>
    internal class Model : RSEObject
    {
        /// <summary>
        /// A null field means the child has not been requested yet, and Dispose sets each one back
        /// to null.
        /// </summary>
        Problem _Problem;
        ModelNumVariables _NumVariables;
        ModelNumFunctions _NumFunctions;
        ModelNumAllGrad _NumAllGrad;
        ModelNumFcnHess _NumFcnHess;
        AllLinearCollection _AllLinear;
        AllGradDependCollection _AllGradDepend;
        FcnQuadraticCollection _FcnQuadratic;
        FcnHessDependCollection _FcnHessDepend;
        VarDistributionCollection _VarDistribution;
        FcnDistributionCollection _FcnDistribution;
        DoubleMatrix _DistCorrelations;
        NameVariableCollection _NameVariable;
        NameFunctionCollection _NameFunction;
        IndexVariableCollection _IndexVariable;
        IndexFunctionCollection _IndexFunction;
        AllGradErrorCollection _AllGradError;
        AllGradValueCollection _AllGradValue;
        FcnHessValueCollection _FcnHessValue;
        ModelParamCollection _Params;


        /// <summary>
        /// The constructor only stores the COM object; no child wrapper is built until its property
        /// is read.
        /// </summary>
        internal Model(Object comClass) : base(comClass) { }
        internal Problem Problem
        {
            get
            {
                // Problem wraps a separate COM object that is fetched only on first access. Later
                // reads return the same wrapper without asking the engine again.
                if (_Problem == null) _Problem = new Problem(GetProperty("Problem"));

                return _Problem;
            }
        }
        internal ModelNumVariables NumVariables
        {
            get
            {
                // The count, dependency, distribution and lookup collections all receive the
                // model's own COM object, so their property calls go to the same engine object as
                // Model's.
                if (_NumVariables == null) _NumVariables = new ModelNumVariables(_comClass);

                return _NumVariables;
            }
        }
        internal ModelNumFunctions NumFunctions
        {
            get
            {
                if (_NumFunctions == null) _NumFunctions = new ModelNumFunctions(_comClass);
                return _NumFunctions;
            }
        }
        internal ModelNumAllGrad NumAllGrad
        {
            get
            {
                if (_NumAllGrad == null) _NumAllGrad = new ModelNumAllGrad(_comClass);
                return _NumAllGrad;
            }
        }

        internal ModelNumFcnHess NumFcnHess
        {
            get
            {
                if (_NumFcnHess == null) _NumFcnHess = new ModelNumFcnHess(_comClass);
                return _NumFcnHess;
            }
        }
        /// <summary>
        /// Not cached: each read asks the engine and unboxes the result as int, which throws
        /// InvalidCastException for a boxed value of any other type.
        /// </summary>
        internal int NumCorrelations
        {
            get { return (int)GetProperty("NumCorrelations"); }
        }
        internal AllLinearCollection AllLinear
        {
            get
            {
                if (_AllLinear == null) _AllLinear = new AllLinearCollection(_comClass);

                return _AllLinear;
            }
        }
        internal AllGradDependCollection AllGradDepend
        {
            get
            {
                if (_AllGradDepend == null) _AllGradDepend = new AllGradDependCollection(_comClass);

                return _AllGradDepend;
            }
        }
        internal FcnQuadraticCollection FcnQuadratic
        {
            get
            {
                if (_FcnQuadratic == null) _FcnQuadratic = new FcnQuadraticCollection(_comClass);

                return _FcnQuadratic;
            }
        }
        internal FcnHessDependCollection FcnHessDepend
        {
            get
            {
                if (_FcnHessDepend == null) _FcnHessDepend = new FcnHessDependCollection(_comClass);

                return _FcnHessDepend;
            }
        }
        internal VarDistributionCollection VarDistribution
        {
            get
            {
                if (_VarDistribution == null) _VarDistribution = new VarDistributionCollection(_comClass);
                return _VarDistribution;
            }
        }

        internal FcnDistributionCollection FcnDistribution
        {
            get
            {
                if (_FcnDistribution == null) _FcnDistribution = new FcnDistributionCollection(_comClass);
                return _FcnDistribution;
            }
        }
        /// <summary>
        /// Private, so only this class reads or replaces the correlation matrix. Unlike Problem,
        /// every get fetches "DistCorrelations" again and re-attaches the one wrapper.
        /// </summary>
        DoubleMatrix DistCorrelations
        {
            get
            {
                if (_DistCorrelations != null)
                    _DistCorrelations.Attach(GetProperty("DistCorrelations"));
                else
                    _DistCorrelations = new DoubleMatrix(GetProperty("DistCorrelations"));
                return _DistCorrelations;

            }
            // The old wrapper is disposed and the field nulled before the engine is written. If
            // SetProperty throws, the field stays null and the next get builds a new wrapper from
            // the engine.
            set
            {
                if (_DistCorrelations != null && !ReferenceEquals(_DistCorrelations, value)) _DistCorrelations.Dispose();
                _DistCorrelations = null;
                SetProperty("DistCorrelations", value.ComClass);
                _DistCorrelations = value;
            }
        }
        internal NameVariableCollection NameVariable
        {
            get
            {
                if (_NameVariable == null) _NameVariable = new NameVariableCollection(_comClass);

                return _NameVariable;
            }
        }
        internal NameFunctionCollection NameFunction
        {
            get
            {
                if (_NameFunction == null) _NameFunction = new NameFunctionCollection(_comClass);

                return _NameFunction;
            }
        }
        internal IndexVariableCollection IndexVariable
        {
            get
            {
                if (_IndexVariable == null) _IndexVariable = new IndexVariableCollection(_comClass);

                return _IndexVariable;
            }
        }
        internal IndexFunctionCollection IndexFunction
        {
            get
            {
                if (_IndexFunction == null) _IndexFunction = new IndexFunctionCollection(_comClass);

                return _IndexFunction;
            }
        }
        internal AllGradErrorCollection AllGradError
        {
            get
            {
                if (_AllGradError == null) _AllGradError = new AllGradErrorCollection(_comClass);
                return _AllGradError;
            }
        }
        internal AllGradValueCollection AllGradValue
        {
            get
            {
                if (_AllGradValue == null) _AllGradValue = new AllGradValueCollection(_comClass);
                return _AllGradValue;
            }
        }
        internal FcnHessValueCollection FcnHessValue
        {
            get
            {
                if (_FcnHessValue == null) _FcnHessValue = new FcnHessValueCollection(_comClass);

                return _FcnHessValue;
            }
        }
        /// <summary>
        /// Both name helpers forward index and elements to an engine function of the same name and
        /// cast the result to string.
        /// </summary>
        internal string VarIndexName(int index, int elements) { return (string)Function("VarIndexName", index, elements); }
        internal string FcnIndexName(int index, int elements) { return (string)Function("FcnIndexName", index, elements); }
        void DependTest(Variable_Type VarType, int NumTests)
        {
            Procedure("DependTest", (int)VarType, NumTests);
        }
        void DependTest(Variable_Type VarType, int NumTests, object TestVals)
        {
            Procedure("DependTest", (int)VarType, TestVals);
        }
        void DependCheck(bool Transformed)
        {
            Procedure("DependCheck", Transformed);
        }
        void DependCheck(bool Transformed, Check_Type CheckFor)
        {
            Procedure("DependCheck", Transformed, (int)CheckFor);
        }
        /// <summary>
        /// Params wraps a separate COM object fetched once from "Params", in the same way as
        /// Problem.
        /// </summary>
        internal ModelParamCollection Params
        {
            get
            {
                if (_Params == null) _Params = new ModelParamCollection(GetProperty("Params"));
                return _Params;
            }
        }
        internal bool IsCertified
        {
            get
            {
                return (bool)GetProperty("IsCertified");
            }
        }
        internal bool IsCoherent
        {
            get
            {
                return (bool)GetProperty("IsCoherent");
            }
        }
        internal void Report(String ReportName)
        {
            Procedure("Report", ReportName);
        }
        internal void ParamReset()
        {
            Procedure("ParamReset");
        }
        /// <summary>
        /// Disposes each child that was created and nulls its field, so a later property read would
        /// build a new child. The base class then finishes with the model's own COM object.
        /// </summary>
        public override void Dispose()
        {
            // Each line holds two statements: the null check guards only the Dispose call, and the
            // assignment to null always runs.
            if (_Problem != null) _Problem.Dispose(); _Problem = null;
            if (_NumVariables != null) _NumVariables.Dispose(); _NumVariables = null;
            if (_NumFunctions != null) _NumFunctions.Dispose(); _NumFunctions = null;
            if (_NumAllGrad != null) _NumAllGrad.Dispose(); _NumAllGrad = null;
            if (_NumFcnHess != null) _NumFcnHess.Dispose(); _NumFcnHess = null;
            if (_AllLinear != null) _AllLinear.Dispose(); _AllLinear = null;
            if (_AllGradDepend != null) _AllGradDepend.Dispose(); _AllGradDepend = null;
            if (_FcnQuadratic != null) _FcnQuadratic.Dispose(); _FcnQuadratic = null;
            if (_FcnHessDepend != null) _FcnHessDepend.Dispose(); _FcnHessDepend = null;
            if (_VarDistribution != null) _VarDistribution.Dispose(); _VarDistribution = null;
            if (_FcnDistribution != null) _FcnDistribution.Dispose(); _FcnDistribution = null;
            if (_DistCorrelations != null) _DistCorrelations.Dispose(); _DistCorrelations = null;
            if (_NameVariable != null) _NameVariable.Dispose(); _NameVariable = null;
            if (_NameFunction != null) _NameFunction.Dispose(); _NameFunction = null;
            if (_IndexVariable != null) _IndexVariable.Dispose(); _IndexVariable = null;
            if (_IndexFunction != null) _IndexFunction.Dispose(); _IndexFunction = null;
            if (_AllGradError != null) _AllGradError.Dispose(); _AllGradError = null;
            if (_AllGradValue != null) _AllGradValue.Dispose(); _AllGradValue = null;
            if (_FcnHessValue != null) _FcnHessValue.Dispose(); _FcnHessValue = null;
            if (_Params != null) _Params.Dispose(); _Params = null;
            base.Dispose();

        }
    }

    /// <summary>
    /// Thin wrapper over one engine parameter, of which only Value can be written.
    /// </summary>
    internal class ModelParam : RSEObject
    {
        internal ModelParam(Object comClass) : base(comClass) { }
        internal double Value
        {
            // The engine value is unboxed as double, so a boxed value of any other type throws
            // InvalidCastException.
            get { return (double)GetProperty("Value"); }
            set { SetProperty("Value", value); }
        }
        internal String Name
        {
            get { return (String)GetProperty("Name"); }
        }
        internal double Default
        {
            get { return (double)GetProperty("Default"); }
        }
        internal double MaxValue
        {
            get { return (double)GetProperty("MaxValue"); }
        }
        internal double MinValue
        {
            get { return (double)GetProperty("MinValue"); }
        }
    }
    /// <summary>
    /// Caches parameter wrappers by name, whether they were looked up by name or by another kind of
    /// index.
    /// </summary>
    internal class ModelParamCollection : RSEObject
    {
        Dictionary<string, ModelParam> _Params = new Dictionary<string, ModelParam>();
        internal ModelParamCollection(Object comClass) : base(comClass) { }
        internal int Count
        {
            get
            {
                // Count is read from the engine on every access and does not depend on how many
                // wrappers are cached.
                return (int)GetProperty("Count");
            }
        }
        internal ModelParam this[object Index]
        {
            get
            {
                // A string index is cached by name. The first lookup fetches "Item", and later
                // lookups return the same wrapper without asking the engine again.
                if (Index is string)
                {
                    if (!_Params.ContainsKey((string)Index))
                        _Params[(string)Index] = new ModelParam(GetProperty("Item", Index));
                    return _Params[(string)Index];
                }
                else
                {
                    // Any other index, such as a position or null, always fetches a fresh wrapper
                    // and then reads its Name to find the cache slot.
                    ModelParam v = new ModelParam(GetProperty("Item", Index));
                    string s = v.Name;
                    // An earlier wrapper with the same name is disposed and replaced. For example,
                    // reading "x" by name and then reading the position that holds "x" leaves the
                    // first reference disposed.
                    if (_Params.ContainsKey(s)) _Params[s].Dispose();
                    _Params[s] = v;
                    return v;
                }
            }
        }
        /// <summary>
        /// Disposes every cached parameter before the base class handles the collection's own COM
        /// object.
        /// </summary>
        public override void Dispose()
        {
            foreach (ModelParam v in _Params.Values)
                v.Dispose();
            _Params.Clear();
            base.Dispose();
        }

    }

    // Monitor Values
    internal class MonitorValues : RSEObject
    {
        /// <summary>
        /// Each buffer wrapper below is created on its first read and re-attached to a newly
        /// fetched COM object on every later read.
        /// </summary>
        DoubleBufferRO _Value;    // Property
        MonitorValuesCollection _Children;    // property
        DoubleBufferRO _Min;  // Property
        DoubleBufferRO _Max;  // Property
        DoubleBufferRO _Mean; // Property
        DoubleBufferRO _StDev;    // Property
        DoubleBufferRO _Variance; // Property

        internal MonitorValues(Object comClass) : base(comClass) { }
        internal string Range
        {
            get { return (string)GetProperty("Range"); }
        }
        /// <summary>
        /// The engine value is unboxed as int and then converted to Observed_Value. An int outside
        /// the enum's named values still converts without error.
        /// </summary>
        internal Observed_Value MonitorType
        {
            get { return (Observed_Value)(int)GetProperty("MonitorType"); }
        }
        internal int OptIndex
        {
            get { return (int)GetProperty("OptIndex"); }
            set { SetProperty("OptIndex", value); }
        }
        internal int Status
        {
            get { return (int)GetProperty("Status"); }
        }
        /// <summary>
        /// Every read asks the engine for "Value" again, so two reads may attach different data to
        /// the same DoubleBufferRO instance.
        /// </summary>
        internal DoubleBufferRO Values
        {
            get
            {
                if (_Value == null) _Value = new DoubleBufferRO(GetProperty("Value"));
                else _Value.Attach(GetProperty("Value"));

                return _Value;
            }
        }
        internal int Size
        {
            get { return (int)GetProperty("Size"); }
        }
        internal bool HasChildren
        {
            get { return (bool)GetProperty("HasChildren"); }
        }
        internal int NumOpt
        {
            get { return (int)GetProperty("NumOpt"); }
        }
        /// <summary>
        /// Children follows the same rule: one collection wrapper, re-attached on each read.
        /// </summary>
        internal MonitorValuesCollection Children
        {
            get
            {
                if (_Children == null) _Children = new MonitorValuesCollection(GetProperty("Children"));
                else _Children.Attach(GetProperty("Children"));
                return _Children;
            }
        }
        internal DoubleBufferRO Min
        {
            get
            {
                if (_Min == null) _Min = new DoubleBufferRO(GetProperty("Min"));
                else _Min.Attach(GetProperty("Min"));
                return _Min;
            }
        }
        internal DoubleBufferRO Max
        {
            get
            {
                if (_Max == null) _Max = new DoubleBufferRO(GetProperty("Max"));
                else _Max.Attach(GetProperty("Max"));
                return _Max;
            }
        }
        internal DoubleBufferRO Mean
        {
            get
            {
                if (_Mean == null) _Mean = new DoubleBufferRO(GetProperty("Mean"));
                else _Mean.Attach(GetProperty("Mean"));
                return _Mean;
            }
        }
        internal DoubleBufferRO StDev
        {
            get
            {
                if (_StDev == null) _StDev = new DoubleBufferRO(GetProperty("StDev"));
                else _StDev.Attach(GetProperty("StDev"));
                return _StDev;
            }
        }
        internal DoubleBufferRO Variance
        {
            get
            {
                if (_Variance == null) _Variance = new DoubleBufferRO(GetProperty("Variance"));
                else _Variance.Attach(GetProperty("Variance"));
                return _Variance;
            }
        }
        /// <summary>
        /// Releases the buffers and the child collection before the base class handles this
        /// object's own COM object.
        /// </summary>
        public override void Dispose()
        {
            if (_Value != null) _Value.Dispose(); _Value = null;
            if (_Children != null) _Children.Dispose(); _Children = null;
            if (_Min != null) _Min.Dispose(); _Min = null;
            if (_Max != null) _Max.Dispose(); _Max = null;
            if (_Mean != null) _Mean.Dispose(); _Mean = null;
            if (_StDev != null) _StDev.Dispose(); _StDev = null;
            if (_Variance != null) _Variance.Dispose(); _Variance = null;
            base.Dispose();
        }
    }
    /// <summary>
    /// Collection of monitored values that can either create its own engine object or wrap an
    /// existing one.
    /// </summary>
    internal class MonitorValuesCollection : RSEObject
    {
        /// <summary>
        /// The parameterless form gets a new engine object from Global.ResourceLocator. The other
        /// form wraps one already obtained, such as the Children of a MonitorValues.
        /// </summary>
        internal MonitorValuesCollection() : base(Global.ResourceLocator.CreateMonitorValuesCollectionObject()) { }
        internal MonitorValuesCollection(Object comClass) : base(comClass) { }

        /// <summary>
        /// Forwards the worksheet, the observed value kind and the include flag to the engine's
        /// "Init". The one-argument overload passes only the worksheet.
        /// </summary>
        internal void Init(object Worksheet, Observed_Value nValue, bool bAlwaysInclude)
        {
            Procedure("Init", Worksheet, nValue, bAlwaysInclude);
        }
        internal void Init(object Worksheet)
        {
            Procedure("Init", Worksheet);
        }

        internal int Count
        {
            get { return (int)GetProperty("Count"); }
        }
        internal bool UseLastOptimizationValues
        {
            get { return (bool)GetProperty("UseLastOptimizationValues"); }
            set { SetProperty("UseLastOptimizationValues", value); }
        }

        /// <summary>
        /// Every read builds a new MonitorValues around the fetched item. Nothing is cached, so the
        /// caller owns the wrapper and nothing in this class disposes it.
        /// </summary>
        internal MonitorValues this[object Index]
        {
            get
            {
                return new MonitorValues(GetProperty("Item", Index));

            }
        }
    }

    // OptIIS = IISConstraintsBounds

    internal class OptIIS : RSEObject
    {
        IntegerBufferRO _BoundIndex; //	BoundIndex	Single - dimensional array of integers.
        IIS_StatusBufferRO _BoundStatus; //	BoundStatus	Single - dimensional array of integers.
        IntegerBufferRO _ConstraintIndex; //	ConstraintIndex	Single - dimensional array of integers.
        IIS_StatusBufferRO _ConstraintStatus; //	ConstraintStatus	Single - dimensional array of integers.


        /// <summary>
        /// Infeasibility result wrapper. Its counts are read from the engine on each access, and
        /// its four buffers are cached and re-attached.
        /// </summary>
        internal OptIIS(Object comClass) : base(comClass) { }
        internal int NumBounds
        {
            get
            {
                return (int)GetProperty("NumBounds");
            }
        }

        internal int NumConstraints
        {
            get
            {
                return (int)GetProperty("NumConstraints");
            }
        }
        /// <summary>
        /// Each buffer read fetches from the engine again and re-attaches the same wrapper, so a
        /// reference kept from an earlier read is re-attached by the next read.
        /// </summary>
        internal IntegerBufferRO BoundIndex
        {
            get
            {
                if (_BoundIndex == null) _BoundIndex = new IntegerBufferRO(GetProperty("BoundIndex"));
                else _BoundIndex.Attach(GetProperty("BoundIndex"));
                return _BoundIndex;
            }
        }
        internal IIS_StatusBufferRO BoundStatus
        {
            get
            {
                if (_BoundStatus == null) _BoundStatus = new IIS_StatusBufferRO(GetProperty("BoundStatus"));
                else _BoundStatus.Attach(GetProperty("BoundStatus"));
                return _BoundStatus;
            }
        }
        internal IntegerBufferRO ConstraintIndex
        {
            get
            {
                if (_ConstraintIndex == null) _ConstraintIndex = new IntegerBufferRO(GetProperty("ConstraintIndex"));
                else _ConstraintIndex.Attach(GetProperty("ConstraintIndex"));
                return _ConstraintIndex;
            }
        }
        /// <summary>
        /// ConstraintStatus has no access modifier and is therefore private to this class.
        /// </summary>
        IIS_StatusBufferRO ConstraintStatus
        {
            get
            {
                if (_ConstraintStatus == null) _ConstraintStatus = new IIS_StatusBufferRO(GetProperty("ConstraintStatus"));
                else _ConstraintStatus.Attach(GetProperty("ConstraintStatus"));
                return _ConstraintStatus;
            }
        }
        /// <summary>
        /// Disposes whichever buffers were created and resets their fields, then lets the base
        /// class handle this object's own COM object.
        /// </summary>
        public override void Dispose()
        {
            if (_BoundIndex != null) _BoundIndex.Dispose(); _BoundIndex = null;
            if (_BoundStatus != null) _BoundStatus.Dispose(); _BoundStatus = null;
            if (_ConstraintIndex != null) _ConstraintIndex.Dispose(); _ConstraintIndex = null;
            if (_ConstraintStatus != null) _ConstraintStatus.Dispose(); _ConstraintStatus = null;
            base.Dispose();
        }
    }
}
