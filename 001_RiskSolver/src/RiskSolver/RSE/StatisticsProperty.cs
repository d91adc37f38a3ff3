/*
 * Describes one kind of statistic: its type, names, description, and the bounds and names of its
 * parameters and control parameters, all read from a wrapped COM object. The object is either
 * created fresh through Global.ResourceLocator and set up by Init or StatType, or wraps an
 * existing object. The Problem and buffer properties are cached, re-attached on each later read
 * and released in Dispose.
 */
using System;

namespace RiskSolver.RSE
{
    internal class StatisticsProperty : RSEObject
    {
        internal StatisticsProperty()
            : base(Global.ResourceLocator.CreateStatisticsPropertyObject())
        {
        }
        internal StatisticsProperty(Object comClass)
            : base(comClass)
        {
        }

        /// <summary>
        /// Init sends the enum as its int value, the same conversion the StatType setter uses.
        /// </summary>
        internal void Init(Statistics_Type Val)
        {
            Procedure("Init", (int)Val);
        }

        Problem _Problem;
        /// <summary>
        /// Problem uses the same caching as the buffers: one wrapper is created on the first read,
        /// re-attached on each later read, and disposed by this object's Dispose.
        /// </summary>
        internal Problem Problem { get { if (_Problem == null) _Problem = new Problem(GetProperty("Problem")); else _Problem.Attach(GetProperty("Problem")); return _Problem; } }
        internal Statistics_Type StatType { get { return (Statistics_Type)GetProperty("StatType"); } set { SetProperty("StatType", (int)value); } }
        internal string StatName { get { return (string)GetProperty("StatName"); } }
        internal string FcnName { get { return (string)GetProperty("FcnName"); } }
        internal string StatDesc { get { return (string)GetProperty("StatDesc"); } }
        internal Int32 NumParams { get { return (Int32)GetProperty("NumParams"); } }
        DoubleBufferRO _ParamLower;
        internal DoubleBufferRO ParamLower { get { if (_ParamLower == null) _ParamLower = new DoubleBufferRO(GetProperty("ParamLower")); else _ParamLower.Attach(GetProperty("ParamLower")); return _ParamLower; } }
        DoubleBufferRO _ParamUpper;
        internal DoubleBufferRO ParamUpper { get { if (_ParamUpper == null) _ParamUpper = new DoubleBufferRO(GetProperty("ParamUpper")); else _ParamUpper.Attach(GetProperty("ParamUpper")); return _ParamUpper; } }
        StringBufferRO _ParamNames;
        internal StringBufferRO ParamNames { get { if (_ParamNames == null) _ParamNames = new StringBufferRO(GetProperty("ParamNames")); else _ParamNames.Attach(GetProperty("ParamNames")); return _ParamNames; } }
        internal Int32 NumControlParams { get { return (Int32)GetProperty("NumControlParams"); } }
        StringBufferRO _ControlParamNames;
        internal StringBufferRO ControlParamNames { get { if (_ControlParamNames == null) _ControlParamNames = new StringBufferRO(GetProperty("ControlParamNames")); else _ControlParamNames.Attach(GetProperty("ControlParamNames")); return _ControlParamNames; } }

        /// <summary>
        /// Releases the cached Problem and buffers and clears their fields before base.Dispose;
        /// fields that were never read stay null and are skipped.
        /// </summary>
        public override void Dispose()
        {
            if (_Problem != null) _Problem.Dispose(); _Problem = null;
            if (_ParamLower != null) _ParamLower.Dispose(); _ParamLower = null;
            if (_ParamUpper != null) _ParamUpper.Dispose(); _ParamUpper = null;
            if (_ParamNames != null) _ParamNames.Dispose(); _ParamNames = null;
            if (_ControlParamNames != null) _ControlParamNames.Dispose(); _ControlParamNames = null;
            base.Dispose();
        }
    }
}
