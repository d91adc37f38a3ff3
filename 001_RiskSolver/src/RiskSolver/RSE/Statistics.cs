/*
 * Exposes the statistics of one simulation result through a wrapped COM object. Counts are read
 * directly through GetProperty. Each summary statistic is handed out as a DoubleBufferRO that this
 * object creates once and keeps. Parameterised measures such as semivariance, value at risk and
 * confidence intervals go through Function and come back as double arrays. The cached buffers are
 * state shared between repeated reads, and Dispose releases them before the base object.
 */
using System;

namespace RiskSolver.RSE
{
    internal class Statistics : RSEObject
    {
        internal Statistics(Object comClass)
            : base(comClass)
        {
        }

        /// <summary>
        /// Both counts are unboxed with an Int32 cast, so the property must come back as a boxed
        /// Int32; a boxed value of any other numeric type throws InvalidCastException instead of
        /// converting.
        /// </summary>
        internal Int32 NumValues { get { return (Int32)GetProperty("NumValues"); } }
        internal Int32 NumErrors { get { return (Int32)GetProperty("NumErrors"); } }

        /// <summary>
        /// Every cached buffer follows one pattern. The first read wraps the fetched property in a
        /// new DoubleBufferRO, and each later read fetches the property again and calls Attach on
        /// that same wrapper. Callers always get the same instance, and a reference kept from an
        /// earlier read is re-attached whenever the property is read again.
        /// </summary>
        DoubleBufferRO _Minimum;
        internal DoubleBufferRO Minimum { get { if (_Minimum == null) _Minimum = new DoubleBufferRO(GetProperty("Minimum")); else _Minimum.Attach(GetProperty("Minimum")); return _Minimum; } }
        DoubleBufferRO _Maximum;
        internal DoubleBufferRO Maximum { get { if (_Maximum == null) _Maximum = new DoubleBufferRO(GetProperty("Maximum")); else _Maximum.Attach(GetProperty("Maximum")); return _Maximum; } }
        DoubleBufferRO _Mean;
        internal DoubleBufferRO Mean { get { if (_Mean == null) _Mean = new DoubleBufferRO(GetProperty("Mean")); else _Mean.Attach(GetProperty("Mean")); return _Mean; } }
        DoubleBufferRO _StdDev;
        internal DoubleBufferRO StdDev { get { if (_StdDev == null) _StdDev = new DoubleBufferRO(GetProperty("StdDev")); else _StdDev.Attach(GetProperty("StdDev")); return _StdDev; } }
        DoubleBufferRO _Variance;
        internal DoubleBufferRO Variance { get { if (_Variance == null) _Variance = new DoubleBufferRO(GetProperty("Variance")); else _Variance.Attach(GetProperty("Variance")); return _Variance; } }
        DoubleBufferRO _Skewness;
        internal DoubleBufferRO Skewness { get { if (_Skewness == null) _Skewness = new DoubleBufferRO(GetProperty("Skewness")); else _Skewness.Attach(GetProperty("Skewness")); return _Skewness; } }
        DoubleBufferRO _Kurtosis;
        internal DoubleBufferRO Kurtosis { get { if (_Kurtosis == null) _Kurtosis = new DoubleBufferRO(GetProperty("Kurtosis")); else _Kurtosis.Attach(GetProperty("Kurtosis")); return _Kurtosis; } }
        DoubleBufferRO _Mode;
        internal DoubleBufferRO Mode { get { if (_Mode == null) _Mode = new DoubleBufferRO(GetProperty("Mode")); else _Mode.Attach(GetProperty("Mode")); return _Mode; } }
        DoubleBufferRO _MeanAbsDev;
        internal DoubleBufferRO MeanAbsDev { get { if (_MeanAbsDev == null) _MeanAbsDev = new DoubleBufferRO(GetProperty("MeanAbsDev")); else _MeanAbsDev.Attach(GetProperty("MeanAbsDev")); return _MeanAbsDev; } }
        DoubleBufferRO _CoeffVar;
        internal DoubleBufferRO CoeffVar { get { if (_CoeffVar == null) _CoeffVar = new DoubleBufferRO(GetProperty("CoeffVar")); else _CoeffVar.Attach(GetProperty("CoeffVar")); return _CoeffVar; } }
        DoubleBufferRO _StdErr;
        internal DoubleBufferRO StdErr { get { if (_StdErr == null) _StdErr = new DoubleBufferRO(GetProperty("StdErr")); else _StdErr.Attach(GetProperty("StdErr")); return _StdErr; } }
        DoubleBufferRO _ExpLoss;
        internal DoubleBufferRO ExpLoss { get { if (_ExpLoss == null) _ExpLoss = new DoubleBufferRO(GetProperty("ExpLoss")); else _ExpLoss.Attach(GetProperty("ExpLoss")); return _ExpLoss; } }
        DoubleBufferRO _ExpLossRatio;
        internal DoubleBufferRO ExpLossRatio { get { if (_ExpLossRatio == null) _ExpLossRatio = new DoubleBufferRO(GetProperty("ExpLossRatio")); else _ExpLossRatio.Attach(GetProperty("ExpLossRatio")); return _ExpLossRatio; } }
        DoubleBufferRO _ExpGain;
        internal DoubleBufferRO ExpGain { get { if (_ExpGain == null) _ExpGain = new DoubleBufferRO(GetProperty("ExpGain")); else _ExpGain.Attach(GetProperty("ExpGain")); return _ExpGain; } }
        DoubleBufferRO _ExpGainRatio;
        internal DoubleBufferRO ExpGainRatio { get { if (_ExpGainRatio == null) _ExpGainRatio = new DoubleBufferRO(GetProperty("ExpGainRatio")); else _ExpGainRatio.Attach(GetProperty("ExpGainRatio")); return _ExpGainRatio; } }
        DoubleBufferRO _ExpValMargin;
        internal DoubleBufferRO ExpValMargin { get { if (_ExpValMargin == null) _ExpValMargin = new DoubleBufferRO(GetProperty("ExpValMargin")); else _ExpValMargin.Attach(GetProperty("ExpValMargin")); return _ExpValMargin; } }

        /// <summary>
        /// The three overloads of SemiVariance, and likewise of SemiDeviation, differ only in how
        /// many arguments reach Function: none, Power alone, or Power then Target. Omitted
        /// arguments are left out of the call rather than filled in here.
        /// </summary>
        internal double[] SemiVariance()
        {
            return (double[])Function("SemiVariance");
        }

        internal double[] SemiVariance(Int32 Power)
        {
            return (double[])Function("SemiVariance", Power);
        }

        internal double[] SemiVariance(Int32 Power, double Target)
        {
            return (double[])Function("SemiVariance", Power, Target);
        }

        internal double[] SemiDeviation()
        {
            return (double[])Function("SemiDeviation");
        }

        internal double[] SemiDeviation(Int32 Power)
        {
            return (double[])Function("SemiDeviation", Power);
        }

        internal double[] SemiDeviation(Int32 Power, double Target)
        {
            return (double[])Function("SemiDeviation", Power, Target);
        }

        /// <summary>
        /// The result of Function is cast to double[], so a reply of any other type throws
        /// InvalidCastException; these arrays are not cached on this object and Dispose does not
        /// touch them.
        /// </summary>
        internal double[] ValueAtRisk(double Percentile)
        {
            return (double[])Function("ValueAtRisk", Percentile);
        }

        internal double[] CondValueAtRisk(double Percentile)
        {
            return (double[])Function("CondValueAtRisk", Percentile);
        }

        internal double[] MeanCI(double Confidence)
        {
            return (double[])Function("MeanCI", Confidence);
        }

        internal double[] StdDevCI(double Confidence)
        {
            return (double[])Function("StdDevCI", Confidence);
        }

        /// <summary>
        /// Unlike the other functions, CITrials forwards two values, Confidence followed by
        /// Tolerance, in that order.
        /// </summary>
        internal double[] CITrials(double Confidence, double Tolerance)
        {
            return (double[])Function("CITrials", Confidence, Tolerance);
        }

        internal double[] Target(double TargetValue)
        {
            return (double[])Function("Target", TargetValue);
        }

        internal double[] Percentile(double PercentileValue)
        {
            return (double[])Function("Percentile", PercentileValue);
        }

        /// <summary>
        /// Median is declared apart from the other cached buffers but uses the same
        /// create-then-Attach pattern and is released in Dispose like them; any new cached buffer
        /// needs a matching line there.
        /// </summary>
        DoubleBufferRO _Median;
        internal DoubleBufferRO Median { get { if (_Median == null) _Median = new DoubleBufferRO(GetProperty("Median")); else _Median.Attach(GetProperty("Median")); return _Median; } }

        /// <summary>
        /// Disposes each buffer that was ever created and resets its field, then calls
        /// base.Dispose, so the buffers are released before the base object's own cleanup.
        /// </summary>
        public override void Dispose()
        {
            // The null assignment sits outside the if, so each field is cleared whether or not a
            // buffer existed; a second Dispose call finds only nulls and disposes no buffer twice.
            if (_Minimum != null) _Minimum.Dispose(); _Minimum = null;
            if (_Maximum != null) _Maximum.Dispose(); _Maximum = null;
            if (_Mean != null) _Mean.Dispose(); _Mean = null;
            if (_StdDev != null) _StdDev.Dispose(); _StdDev = null;
            if (_Variance != null) _Variance.Dispose(); _Variance = null;
            if (_Skewness != null) _Skewness.Dispose(); _Skewness = null;
            if (_Kurtosis != null) _Kurtosis.Dispose(); _Kurtosis = null;
            if (_Mode != null) _Mode.Dispose(); _Mode = null;
            if (_MeanAbsDev != null) _MeanAbsDev.Dispose(); _MeanAbsDev = null;
            if (_CoeffVar != null) _CoeffVar.Dispose(); _CoeffVar = null;
            if (_StdErr != null) _StdErr.Dispose(); _StdErr = null;
            if (_ExpLoss != null) _ExpLoss.Dispose(); _ExpLoss = null;
            if (_ExpLossRatio != null) _ExpLossRatio.Dispose(); _ExpLossRatio = null;
            if (_ExpGain != null) _ExpGain.Dispose(); _ExpGain = null;
            if (_ExpGainRatio != null) _ExpGainRatio.Dispose(); _ExpGainRatio = null;
            if (_ExpValMargin != null) _ExpValMargin.Dispose(); _ExpValMargin = null;
            if (_Median != null) _Median.Dispose(); _Median = null;
            base.Dispose();
        }
    }
}
