/*
 * Wraps one engine parameter object and reads or writes its attributes by name through the
 * inherited GetProperty, SetProperty, Procedure and Function calls. Sub-objects such as the value
 * buffer, the bounds, the return value and the all-values matrix are wrapped on first access and
 * cached in fields, so later reads return the same wrapper without asking the engine again. The
 * owning Problem is the exception: it is fetched again on every read and handed to the cached
 * wrapper through Attach. Dispose releases every cached wrapper before the base object.
 */
namespace RiskSolver.RSE
{
    internal class Parameter : RSEObject
    {
        /// <summary>
        /// Lazily filled caches; each stays null until its property is first read, and Dispose
        /// releases whichever are set.
        /// </summary>
        private Problem _Problem;
        private DoubleBufferRO _Value;
        private DoubleMatrix _AllValues;
        private VariantBuffer _LowerBound;
        private VariantBuffer _UpperBound;
        private VariantBuffer _ReturnValue;

        /// <summary>
        /// Wraps a COM parameter object that the engine already holds, for example one returned by
        /// a collection's Item.
        /// </summary>
        internal Parameter(object comClass) : base(comClass)
        {
        }

        /// <summary>
        /// Asks the resource locator for a new engine parameter object and wraps it.
        /// </summary>
        internal Parameter() : this(Global.ResourceLocator.CreateParameterObject())
        {
        }

        internal Problem Problem
        {
            get
            {
                // The first read creates the wrapper; every later read fetches the engine's
                // Problem again and passes it to the existing wrapper through Attach instead of
                // creating a new one.
                if (_Problem == null)
                {
                    _Problem = new Problem(GetProperty("Problem"));
                }
                else
                {
                    _Problem.Attach(GetProperty("Problem"));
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
                SetProperty("Name", (object)value);
            }
        }

        internal Parameter_Type ParameterType
        {
            get
            {
                // The engine value is read as an int and converted to Parameter_Type; the setter
                // sends the underlying int back.
                return (Parameter_Type)((int)GetProperty("ParameterType"));
            }
            set
            {
                SetProperty("ParameterType", (int)value);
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
                SetProperty("Size", (object)value);
            }
        }

        internal int Index
        {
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

        internal DoubleBufferRO Value
        {
            get
            {
                // Fetched once; after that the engine's Value property is not read again through
                // this getter.
                if (_Value == null)
                {
                    _Value = new DoubleBufferRO(GetProperty("Value"));
                }
                return _Value;
            }
        }

        internal DoubleMatrix AllValues
        {
            get
            {
                if (_AllValues == null)
                {
                    _AllValues = new DoubleMatrix(GetProperty("AllValues"));
                }
                return _AllValues;
            }
            set
            {
                // The old matrix, unless it is the one being assigned, is disposed and the field is
                // cleared before the engine call, so if SetProperty throws the field is null rather
                // than pointing at a disposed wrapper.
                if (_AllValues != null && !ReferenceEquals(_AllValues, value)) _AllValues.Dispose();
                _AllValues = null;
                SetProperty("AllValues", value.ComClass);
                // From here the caller's matrix is owned by this parameter and is disposed in
                // Dispose.
                _AllValues = value;
            }
        }

        internal VariantBuffer LowerBound
        {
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

        internal VariantBuffer ReturnValue
        {
            get
            {
                if (_ReturnValue == null)
                {
                    _ReturnValue = new VariantBuffer(GetProperty("ReturnValue"));
                }
                return _ReturnValue;
            }
        }

        internal void MakeCurrent()
        {
            this.Procedure("MakeCurrent");
        }

        internal double[] GetCorrelation(int varIndex)
        {
            // The engine result is cast straight to double[]; varIndex is passed unchanged.
            return (double[])this.Function("GetCorrelation", varIndex);
        }

        internal DoubleMatrix GetFrequency(
            Frequency_Type FrequencyType,
            object BinBoundary
        )
        {
            // A new matrix is built on each call and is not cached, so this parameter's Dispose
            // never releases it.
            return new DoubleMatrix(
                this.Function(
                    "GetFrequency",
                    (int)FrequencyType,
                    BinBoundary
                )
            );
        }

        internal void NonNegative()
        {
            this.Procedure("NonNegative");
        }

        internal void Init(object Range)
        {
            this.Procedure("Init", Range);
        }

        internal string Comment { get { return (string)GetProperty("Comment"); } set { SetProperty("Comment", value); } }

        internal object PSICell { get { return (string)GetProperty("PSICell"); } set { SetProperty("PSICell", value); } }

        internal bool Enabled { get { return (bool)GetProperty("Enabled"); } set { SetProperty("Enabled", value); } }

        /// <summary>
        /// Number of increments over its range for a PARAMETER
        /// </summary>
        internal int NumTicks { get { return (int)GetProperty("NumTicks"); } set { SetProperty("NumTicks", value); } }

        internal void Parse()
        {
            this.Procedure("Parse");
        }

        public override void Dispose()
        {
            // Each cached wrapper is disposed and its field set to null, so a second Dispose finds
            // nothing left to release before reaching the base.
            if (_Problem != null) _Problem.Dispose();
            _Problem = null;
            if (_Value != null) _Value.Dispose();
            _Value = null;
            if (_AllValues != null) _AllValues.Dispose();
            _AllValues = null;
            if (_LowerBound != null) _LowerBound.Dispose();
            _LowerBound = null;
            if (_UpperBound != null) _UpperBound.Dispose();
            _UpperBound = null;
            if (_ReturnValue != null) _ReturnValue.Dispose();
            _ReturnValue = null;
            base.Dispose();
        }
    }
}
