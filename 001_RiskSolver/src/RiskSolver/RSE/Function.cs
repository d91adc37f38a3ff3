/*
 * Wraps one engine function, an objective or constraint, so callers can read and set its name,
 * type, size, bounds, solution values, duals, slack and simulation results, and call its engine
 * methods. Scalar properties go to the engine on every access. Array-like results are wrapped in
 * buffer or matrix objects that are created on first access and then kept in private fields.
 * Percentiles is the exception: its matrix is kept but re-attached to a freshly fetched value on
 * every read. The three-argument GetSensitivity and GetCondMean invoke the COM method through
 * reflection so that by-reference output arguments can be read back. Dispose releases the cached
 * wrappers before calling the base Dispose.
 */
using System;
using System.Drawing;

namespace RiskSolver.RSE
{
    internal class Function : RSEObject
    {
        #region Members
        private Problem _Problem;                   // container for this function
        private DoubleBufferRO _Value;              // value of this function
        private DoubleMatrix _Percentiles;          // simulation results, if any
        /// <summary>
        /// Unlike the other caches, this field is internal, so other classes in the assembly can
        /// read or replace the cached matrix directly; Dispose still releases whatever it holds at
        /// that time.
        /// </summary>
        internal DoubleMatrix _AllTrials;           // trials, if any
        private VariantBuffer _LowerBound;          // lower bound, if any
        private VariantBuffer _UpperBound;          // upper bound, if any
        private DoubleBufferRO _InitialValue;       // initial value
        private DoubleBufferRO _FinalValue;         // final value
        private DoubleBufferRO _DualValue;          // dual (shadow price) value
        private DoubleBufferRO _DualLower;          // dual lower range
        private DoubleBufferRO _DualUpper;          // dual upper range
        private DoubleBufferRO _Slack;              // slack
        private DoubleBufferRO _Binding;            // binding indicator (<,>,#,=)
        private Statistics      _Statistics;        // statistics, if any
        #endregion

        #region Constructor / Destructor
        internal Function(object comClass)
            : base(comClass)
        {
        }
        #endregion // Constructor / Destructor
        #region Properties
        internal Problem Problem
        {
            // The Problem wrapper is fetched once and cached, and Dispose disposes it with the
            // other wrappers, so its lifetime is tied to this Function.
            get
            {
                if (_Problem == null)
                {
                    _Problem = new Problem(GetProperty("Problem"));
                }
                return _Problem;
            }
        }
        internal string Name
        {
            get
            {
                return (string)GetProperty("Name");
            }

            set
            {
                SetProperty("Name", value);
            }
        }
        internal DoubleBufferRO Value
        {
            // Created on the first read and reused afterwards; later reads return the same wrapper
            // and do not fetch the property again.
            get
            {
                if (_Value == null)
                {
                    _Value = new DoubleBufferRO(GetProperty("Value"));
                }
                return _Value;
            }
        }
        internal Function_Type FunctionType
        {
            // The type crosses as an int in both directions; if the engine returns any other boxed
            // type, the unbox throws InvalidCastException.
            get
            {
                return (Function_Type)(int)GetProperty("FunctionType");
            }

            set
            {
                SetProperty("FunctionType", (int)value);
            }
        }
        internal int Size
        {
            get
            {
                return (int)GetProperty("Size");
            }

            set
            {
                SetProperty("Size", value);
            }
        }
        internal int Index
        {
            // FunctionCollection's name lookup stores the fetched wrapper at list slot Index, so
            // there this value serves as a zero-based position in the collection.
            get
            {
                return (int)GetProperty("Index");
            }
        }
        internal int Position
        {
            get
            {
                return (int)GetProperty("Position");
            }
        }
        internal DoubleMatrix Percentiles
        {
            // The wrapper is kept, but each read re-attaches it to a newly fetched Percentiles
            // value, so a caller holding it sees the value as of its latest read.
            get
            {
                if (_Percentiles == null)
                {
                    _Percentiles = new DoubleMatrix(GetProperty("Percentiles"));
                }
                else
                {
                    _Percentiles.Attach(GetProperty("Percentiles"));
                }
                return _Percentiles;
            }
        }
        // note: This is a huge two-dimensional array, so it should not be touched.  An individual
        //       trial value can be obtained directly from the function object as C(trial,index+1).
        internal DoubleMatrix AllTrials
        {
            // Unlike Percentiles, this matrix is fetched once and never re-attached while it is
            // cached.
            get
            {
                if (_AllTrials == null)
                {
                    _AllTrials = new DoubleMatrix(GetProperty("AllTrials"));
                }
                return _AllTrials;
            }
        }
        internal VariantBuffer LowerBound
        {
            // Created once on first read; UpperBound and the initial, final, dual, range, slack
            // and binding buffers below follow the same create-once pattern.
            get
            {
                if (_LowerBound == null)
                {
                    _LowerBound = new VariantBuffer(GetProperty("LowerBound"));
                }
                return _LowerBound;
            }
        }
        internal VariantBuffer UpperBound
        {
            get
            {
                if (_UpperBound == null)
                {
                    _UpperBound = new VariantBuffer(GetProperty("UpperBound"));
                }
                return _UpperBound;
            }
        }
        internal DoubleBufferRO InitialValue
        {
            get
            {
                if (_InitialValue == null)
                {
                    _InitialValue = new DoubleBufferRO(GetProperty("InitialValue"));
                }
                return _InitialValue;
            }
        }
        internal DoubleBufferRO FinalValue
        {
            get
            {
                if (_FinalValue == null)
                {
                    _FinalValue = new DoubleBufferRO(GetProperty("FinalValue"));
                }
                return _FinalValue;
            }
        }
        internal DoubleBufferRO DualValue
        {
            get
            {
                if (_DualValue == null)
                    _DualValue = new DoubleBufferRO(GetProperty("DualValue"));
                return _DualValue;
            }
        }
        internal DoubleBufferRO DualLower
        {
            get
            {
                if (_DualLower == null)
                    _DualLower = new DoubleBufferRO(GetProperty("DualLower"));
                return _DualLower;
            }
        }
        internal DoubleBufferRO DualUpper
        {
            get
            {
                if (_DualUpper == null)
                    _DualUpper = new DoubleBufferRO(GetProperty("DualUpper"));
                return _DualUpper;
            }
        }
        internal DoubleBufferRO Slack
        {
            get
            {
                if (_Slack == null)
                    _Slack = new DoubleBufferRO(GetProperty("Slack"));
                return _Slack;
            }
        }
        internal DoubleBufferRO Binding
        {
            get
            {
                if (_Binding == null)
                    _Binding = new DoubleBufferRO(GetProperty("Binding"));
                return _Binding;
            }
        }
        internal Statistics Statistics
        {
            get
            {
                if (_Statistics == null)
                {
                    _Statistics = new Statistics(GetProperty("Statistics"));
                }
                return _Statistics;
            }
        }
        internal bool IsVarBound
        {
            get
            {
                return (bool)GetProperty("IsVarBound");
            }
        }
        #endregion // Properties
        #region Functions
        internal void MakeCurrent()
        {
            Procedure("MakeCurrent");
        }

        internal object GetCorrelation(int FcnIndex)
        {
            return Function("GetCorrelation", FcnIndex);
        }

        internal DoubleMatrix GetFrequency(Frequency_Type FrequencyType, object BinBoundary)
        {
            // The frequency type crosses as an int and BinBoundary is passed through as given; the
            // result is wrapped in a new, uncached DoubleMatrix that the caller holds and must
            // dispose.
            return new DoubleMatrix(Function("GetFrequency", (int)FrequencyType, BinBoundary));
        }

        internal void NonNegative()
        {
            Procedure("NonNegative");
        }

        internal void Relation(object relation, object rhs)
        {
            Procedure("Relation", relation, rhs);
        }

        internal void Init(object Range)
        {
            Procedure("Init", Range);
        }

        internal DoubleMatrix GetSensitivity(Sens_Type SenType)
        {
            // Each call returns a new, uncached matrix; the overload below also passes a variable
            // count.
            return new DoubleMatrix(Function("GetSensitivity", (int)SenType));
        }

        internal DoubleMatrix GetSensitivity(Sens_Type SenType, int NumVars)
        {
            return new DoubleMatrix(Function("GetSensitivity", (int)SenType, NumVars));
        }
        internal DoubleMatrix GetSensitivity(Sens_Type SenType, int NumVars, out DoubleMatrix Indices)
        {
            // The placeholder's COM object fills the by-reference third argument; after the call,
            // InvokeMember leaves whatever the engine returned for that argument in prms[2].
            DoubleMatrix dm = new DoubleMatrix();   // indices
            Indices = null;
            object[] prms = new object[3] { (int)SenType, NumVars, dm.ComClass };
            // The modifier flags argument 2 as by-reference; with it, InvokeMember on the COM
            // object copies the engine's output for that slot back into the prms array.
            System.Reflection.ParameterModifier pm = new System.Reflection.ParameterModifier(prms.Length);
            pm[2] = true;   // the return values for this function are in the parameters
            object result = _comClass.GetType().InvokeMember("GetSensitivity",
                         System.Reflection.BindingFlags.InvokeMethod, null,
                         _comClass, prms, new System.Reflection.ParameterModifier[1] { pm }, null, null);
            // Indices stays null when the engine leaves the slot empty.
            if (prms[2] != null)
            {
                Indices = new DoubleMatrix(prms[2]);
            }
            // The placeholder is needed only for the call and is disposed once the output slot has
            // been wrapped.
            dm.Dispose();
            // A null return gives null rather than an empty matrix.
            if (result != null)
            {
                return new DoubleMatrix(result);
            }
            return null;
        }
        internal DoubleMatrix GetCondMean(double CI, int NumVars, out DoubleMatrix Indices, out DoubleMatrix leftCoefs)
        {
            DoubleMatrix dm = new DoubleMatrix();   // indices
            DoubleMatrix dm2 = new DoubleMatrix();   // indices
            Indices = null;
            leftCoefs = null;
            object[] prms = new object[4] { CI, NumVars, dm.ComClass, dm2.ComClass };
            System.Reflection.ParameterModifier pm = new System.Reflection.ParameterModifier(prms.Length);
            pm[2] = true;   // the return values for this function are in the parameters
            pm[3] = true;   // the return values for this function are in the parameters
            object result = _comClass.GetType().InvokeMember("GetCondMean",
                         System.Reflection.BindingFlags.InvokeMethod, null,
                         _comClass, prms, new System.Reflection.ParameterModifier[1] { pm }, null, null);
            if (prms[2] != null)
            {
                Indices = new DoubleMatrix(prms[2]);
            }
            if (prms[3] != null)
            {
                leftCoefs = new DoubleMatrix(prms[3]);
            }
            // Both placeholders are released after their slots have been read; a null result again
            // returns null.
            dm.Dispose();
            dm2.Dispose();
            if (result != null)
            {
                return new DoubleMatrix(result);
            }
            return null;
        }
        #endregion // Functions

        #region Properties

        internal string Comment
        {
            get
            {
                return (string)GetProperty("Comment");
            }
            set
            {
                SetProperty("Comment", value);
            }
        }

        internal object PSICell
        {
            get
            {
                return GetProperty("PSICell");
            }
            set
            {
                SetProperty("PSICell", value);
            }
        }

        internal bool Enabled
        {
            get
            {
                return (bool)GetProperty("Enabled");
            }
            set
            {
                SetProperty("Enabled", value);
            }
        }

        internal Chance_Type ChanceType
        {
            // The chance type is exchanged as an int, like FunctionType.
            get
            {
                return (Chance_Type)(int)GetProperty("ChanceType");
            }
            set
            {
                SetProperty("ChanceType", (int)value);
            }
        }

        internal Double Chance
        {
            get
            {
                return (Double)GetProperty("Chance");
            }
            set
            {
                SetProperty("Chance", value);
            }
        }


        #endregion // Properties
        #region Destructor
        public override void Dispose()
        {
            // On each line only the Dispose call is guarded by the if; the assignment to null runs
            // either way, so a later property read creates a fresh wrapper.
            if (_Problem != null) _Problem.Dispose();               _Problem = null;
            if (_Value != null) _Value.Dispose();                   _Value = null;
            if (_Percentiles != null) _Percentiles.Dispose();       _Percentiles = null;
            if (_AllTrials != null) _AllTrials.Dispose();           _AllTrials = null;
            if (_LowerBound != null) _LowerBound.Dispose();         _LowerBound = null;
            if (_UpperBound != null) _UpperBound.Dispose();         _UpperBound = null;
            if (_InitialValue != null) _InitialValue.Dispose();     _InitialValue = null;
            if (_FinalValue != null) _FinalValue.Dispose();         _FinalValue = null;
            if (_DualValue != null) _DualValue.Dispose();           _DualValue = null;
            if (_DualLower != null) _DualLower.Dispose();           _DualLower = null;
            if (_DualUpper != null) _DualUpper.Dispose();           _DualUpper = null;
            if (_Statistics != null) _Statistics.Dispose();         _Statistics = null;
            // The cached wrappers are released before the base Dispose is called.
            base.Dispose();
        }
        #endregion // Destructor
    }
}
