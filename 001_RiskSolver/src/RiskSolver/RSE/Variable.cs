/*
 * Wraps one model variable, giving its name, type, size and position, its bounds and integer and
 * cone settings, solver results such as final and dual values, and simulation results such as
 * trials, percentiles and statistics. Each buffer, matrix or Statistics property is wrapped on its
 * first read and cached. Unlike Problem, these are never fetched again, so later reads return the
 * wrapper built from the first fetch. Percentiles and AllTrials can also be replaced, and the
 * Variable then owns the passed matrix. Dispose releases every cached wrapper, including the
 * Statistics object and its buffers.
 */
using System;

namespace RiskSolver.RSE
{
    internal class Variable : RSEObject
    {
        internal Variable(Object comClass)
            : base(comClass)
        {
        }

        Problem _Problem;
        internal Problem Problem { get { if (_Problem == null) _Problem = new Problem(GetProperty("Problem")); else _Problem.Attach(GetProperty("Problem")); ; return _Problem; } }
        internal string Name { get { return (string)GetProperty("Name"); } set { SetProperty("Name", value); } }
        /// <summary>
        /// The getter unboxes to Int32 before converting to the enum, and the setter sends the int
        /// value, so the property travels as a plain integer in both directions.
        /// </summary>
        internal Variable_Type VariableType { get { return (Variable_Type)(Int32)GetProperty("VariableType"); } set { SetProperty("VariableType", (int)value); } }
        internal Int32 Size { get { return (Int32)GetProperty("Size"); } set { SetProperty("Size", value); } }

        // note: we cannot set the index 
        internal Int32 Index { get { return (Int32)GetProperty("Index"); } }
        internal Int32 Position { get { return (Int32)GetProperty("Position"); } }

        DoubleBufferRO _Value;
        /// <summary>
        /// Value, like every buffer below it, is created once and has no Attach call, so it stays
        /// bound to the object returned by the first read.
        /// </summary>
        internal DoubleBufferRO Value { get { if (_Value == null) _Value = new DoubleBufferRO(GetProperty("Value")); return _Value; } }
        DoubleMatrix _Percentiles;
        /// <summary>
        /// The setter disposes the cached matrix, sends the new matrix's ComClass and then caches
        /// the passed wrapper, so this Variable disposes it later; disposing it elsewhere as well
        /// would dispose it twice. A null value throws NullReferenceException at value.ComClass
        /// after the old matrix has already been disposed and cleared.
        /// </summary>
        internal DoubleMatrix Percentiles { get { if (_Percentiles == null) _Percentiles = new DoubleMatrix(GetProperty("Percentiles")); return _Percentiles; } set { if (_Percentiles != null && !ReferenceEquals(_Percentiles, value))_Percentiles.Dispose(); _Percentiles = null; SetProperty("Percentiles", value.ComClass); _Percentiles = value; } }
        /// <summary>
        /// _AllTrials is internal rather than private, so other code in the assembly can reach the
        /// cached matrix without going through the getter.
        /// </summary>
        internal DoubleMatrix _AllTrials;
        internal DoubleMatrix AllTrials { get { if (_AllTrials == null) _AllTrials = new DoubleMatrix(GetProperty("AllTrials")); return _AllTrials; } set { if (_AllTrials != null && !ReferenceEquals(_AllTrials, value)) _AllTrials.Dispose(); _AllTrials = null; SetProperty("AllTrials", value.ComClass); _AllTrials = value; } }
        VariantBuffer _LowerBound;
        internal VariantBuffer LowerBound { get { if (_LowerBound == null) _LowerBound = new VariantBuffer(GetProperty("LowerBound")); return _LowerBound; } }
        VariantBuffer _UpperBound;
        internal VariantBuffer UpperBound { get { if (_UpperBound == null) _UpperBound = new VariantBuffer(GetProperty("UpperBound")); return _UpperBound; } }
        IntegerTypeBuffer _IntegerType;
        internal IntegerTypeBuffer IntegerType { get { if (_IntegerType == null) _IntegerType = new IntegerTypeBuffer(GetProperty("IntegerType")); return _IntegerType; } }
        IntegerBuffer _GroupIndex;
        internal IntegerBuffer GroupIndex { get { if (_GroupIndex == null) _GroupIndex = new IntegerBuffer(GetProperty("GroupIndex")); return _GroupIndex; } }
        ConeTypeBuffer _ConeType;
        internal ConeTypeBuffer ConeType { get { if (_ConeType == null) _ConeType = new ConeTypeBuffer(GetProperty("ConeType")); return _ConeType; } }
        IntegerBuffer _ConeIndex;
        internal IntegerBuffer ConeIndex { get { if (_ConeIndex == null) _ConeIndex = new IntegerBuffer(GetProperty("ConeIndex")); return _ConeIndex; } }
        DoubleBufferRO _InitialValue;
        internal DoubleBufferRO InitialValue { get { if (_InitialValue == null) _InitialValue = new DoubleBufferRO(GetProperty("InitialValue")); return _InitialValue; } }
        DoubleBufferRO _FinalValue;
        internal DoubleBufferRO FinalValue { get { if (_FinalValue == null) _FinalValue = new DoubleBufferRO(GetProperty("FinalValue")); return _FinalValue; } }
        DoubleBufferRO _DualValue;
        internal DoubleBufferRO DualValue { get { if (_DualValue == null) _DualValue = new DoubleBufferRO(GetProperty("DualValue")); return _DualValue; } }
        DoubleBufferRO _DualLower;
        internal DoubleBufferRO DualLower { get { if (_DualLower == null) _DualLower = new DoubleBufferRO(GetProperty("DualLower")); return _DualLower; } }
        DoubleBufferRO _DualUpper;
        internal DoubleBufferRO DualUpper { get { if (_DualUpper == null) _DualUpper = new DoubleBufferRO(GetProperty("DualUpper")); return _DualUpper; } }
        Statistics _Statistics;
        /// <summary>
        /// The cached Statistics is disposed in this Variable's Dispose, which in turn releases
        /// every buffer that Statistics cached.
        /// </summary>
        internal Statistics Statistics { get { if (_Statistics == null) _Statistics = new Statistics(GetProperty("Statistics")); return _Statistics; } }

        internal void MakeCurrent()
        {
            Procedure("MakeCurrent");
        }

        internal double[] GetCorrelation(Int32 varIndex)
        {
            return (double[])Function("GetCorrelation", varIndex);
        }

        /// <summary>
        /// Each call wraps the result in a new DoubleMatrix that is not cached here; this Variable
        /// never disposes it, so that is left to the caller.
        /// </summary>
        internal DoubleMatrix GetFrequency(Frequency_Type FrequencyType, object BinBoundary)
        {
            return new DoubleMatrix(Function("GetFrequency", (Int32)FrequencyType, BinBoundary));
        }

        internal void NonNegative()
        {
            Procedure("NonNegative");
        }

        internal void Init(object Range)
        {
            Procedure("Init", Range);
        }

        internal string Comment
        {
            get { return (string)GetProperty("Comment"); }
            set
            {
                SetProperty("Comment", value);
            }
        }

        internal object/*range*/ PSICell { get { return (string)GetProperty("PSICell"); } set { SetProperty("PSICell", value); } }
        internal bool Enabled { get { return (bool)GetProperty("Enabled"); } set { SetProperty("Enabled", value); } }

        /// <summary>
        /// Releases every cached wrapper and clears its field before base.Dispose; matrices passed
        /// to the Percentiles or AllTrials setters are released here too.
        /// </summary>
        public override void Dispose()
        {
            if (_Problem != null) _Problem.Dispose(); _Problem = null;
            if (_Value != null) _Value.Dispose(); _Value = null;
            if (_Percentiles != null) _Percentiles.Dispose(); _Percentiles = null;
            if (_AllTrials != null) _AllTrials.Dispose(); _AllTrials = null;
            if (_LowerBound != null) _LowerBound.Dispose(); _LowerBound = null;
            if (_UpperBound != null) _UpperBound.Dispose(); _UpperBound = null;
            if (_IntegerType != null) _IntegerType.Dispose(); _IntegerType = null;
            if (_GroupIndex != null) _GroupIndex.Dispose(); _GroupIndex = null;
            if (_ConeType != null) _ConeType.Dispose(); _ConeType = null;
            if (_ConeIndex != null) _ConeIndex.Dispose(); _ConeIndex = null;
            if (_InitialValue != null) _InitialValue.Dispose(); _InitialValue = null;
            if (_FinalValue != null) _FinalValue.Dispose(); _FinalValue = null;
            if (_DualValue != null) _DualValue.Dispose(); _DualValue = null;
            if (_DualLower != null) _DualLower.Dispose(); _DualLower = null;
            if (_DualUpper != null) _DualUpper.Dispose(); _DualUpper = null;
            if (_Statistics != null) _Statistics.Dispose(); _Statistics = null;
            base.Dispose();
        }
    }
}
