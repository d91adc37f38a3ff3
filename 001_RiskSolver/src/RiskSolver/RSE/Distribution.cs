/*
 * Wraps one engine probability distribution. It can be set up by type and parameters, fitted to
 * sample data, queried for moments, density and quantiles, and used to produce further fitted
 * distributions. Most members forward directly to the engine object. The exceptions are the
 * Params, ControlParams and Sample buffers, each kept in a field and replaced on every read, and
 * ComputeBounds, which returns values by reference through InvokeMember. Fit statistics such as
 * FitStatistic and FitSuccess are plain property reads, so they show whatever state the engine
 * holds at the time of the read.
 */
using System;
using System.Reflection;

namespace RiskSolver.RSE
{
    /// <summary>
    /// Summary description for Distribution.
    /// </summary>
    internal class Distribution : RSEObject
    {
        /// <summary>
        /// Each buffer field holds the wrapper handed out by the last read of its property, so that
        /// wrapper can be released on the next read or in Dispose.
        /// </summary>
        private DoubleBuffer _Params;
        private DoubleBuffer _ControlParams;
        private DoubleBuffer _Sample;

        /// <summary>
        /// The parameterless form gets a new engine object from Global.ResourceLocator, while the
        /// other constructor wraps an existing one.
        /// </summary>
        internal Distribution() : base(Global.ResourceLocator.CreateDistributionObject()) { }
        internal Distribution(object comClass) : base(comClass) { }
        internal void Init(string str)
        {
            Procedure("Init", str);
        }
        /// <summary>
        /// Builds a new Problem wrapper on every read. This object neither keeps nor disposes it.
        /// </summary>
        internal Problem Problem { get { return new Problem(GetProperty("Problem")); } }
        internal Distribution_Type DistType
        {
            get { return (Distribution_Type)GetProperty("DistType"); }
            set { SetProperty("DistType", (int)value); }
        }
        internal string Name { get { return (string)GetProperty("Name"); } }
        internal int NumParams
        {
            get { return (int)GetProperty("NumParams"); }
            set { SetProperty("NumParams", value); }
        }
        internal int NumControlParams { get { return (int)GetProperty("NumControlParams"); } }
        /// <summary>
        /// Each read disposes the wrapper from the previous read before creating a new one, so a
        /// DoubleBuffer obtained earlier must not be used after the property is read again. For
        /// example, holding p = d.Params and then reading d.Params again leaves p disposed.
        /// </summary>
        internal DoubleBuffer Params
        {
            get
            {
                if (_Params != null) _Params.Dispose();
                _Params = new DoubleBuffer(GetProperty("Params"));
                return (_Params);
            }
        }
        /// <summary>
        /// Follows the same dispose-and-replace rule as Params.
        /// </summary>
        internal DoubleBuffer ControlParams
        {
            get
            {
                if (_ControlParams != null) _ControlParams.Dispose();
                _ControlParams = new DoubleBuffer(GetProperty("ControlParams"));
                return (_ControlParams);
            }
        }
        internal double Mean { get { return (double)GetProperty("Mean"); } }
        internal double Variance { get { return (double)GetProperty("Variance"); } }
        internal double Skewness { get { return (double)GetProperty("Skewness"); } }
        internal double Kurtosis { get { return (double)GetProperty("Kurtosis"); } }
        internal double Mode { get { return (double)GetProperty("Mode"); } }
        internal double Median { get { return (double)GetProperty("Median"); } }
        internal int Size
        {
            get { return (int)GetProperty("Size"); }
            set { SetProperty("Size", value); }
        }
        /// <summary>
        /// Follows the same dispose-and-replace rule as Params: reading Sample again disposes the
        /// buffer returned by the previous read.
        /// </summary>
        internal DoubleBuffer Sample
        {
            get
            {
                if (_Sample != null) _Sample.Dispose();
                _Sample = new DoubleBuffer(GetProperty("Sample"));
                return (_Sample);
            }
        }
        internal double IndepTest { get { return (double)GetProperty("IndepTest"); } }
        internal double FitStatistic { get { return (double)GetProperty("FitStatistic"); } }
        internal double FitTest { get { return (double)GetProperty("FitTest"); } }
        internal double FitLimit { get { return (double)GetProperty("FitLimit"); } }
        internal double SigLevel { get { return (double)GetProperty("SigLevel"); } }
        internal bool FitSuccess { get { return (bool)GetProperty("FitSuccess"); } }

        /// <summary>
        /// PDF, CDF and CDFInv evaluate the engine's current distribution at a single point. CDFInv
        /// takes a probability F rather than a value.
        /// </summary>
        internal double PDF(double X) { return (double)Function("PDF", X); }
        internal double CDF(double X) { return (double)Function("CDF", X); }
        internal double CDFInv(double F) { return (double)Function("CDFInv", F); }
        [Obfuscation(Exclude = true)]
        internal void InitSample(object SampleOrSize, bool SampleTest)
        {
            // Type.Missing fills the engine call's second argument so that the optional COM
            // parameter in that position takes its default, and SampleTest goes in third.
            Procedure("InitSample", SampleOrSize, Type.Missing, SampleTest);
        }
        [Obfuscation(Exclude = true)]
        internal void InitSample(object SampleOrSize, object Occur, bool SampleTest)
        {
            Procedure("InitSample", SampleOrSize, SampleTest, Occur);
        }
        [Obfuscation(Exclude = true)]
        internal void Fit(DistFit_Type Type, double SigLevel)
        {
            Procedure("Fit", Type, SigLevel);
        }
        /// <summary>
        /// Adds Shift as a third argument to the engine's Fit call. The two-argument overload omits
        /// it.
        /// </summary>
        [Obfuscation(Exclude = true)]
        internal void Fit(DistFit_Type Type, double SigLevel, bool Shift)
        {
            Procedure("Fit", Type, SigLevel, Shift);
        }
        [Obfuscation(Exclude = true)]
        internal void AutoFit(bool Continuous, double SigLevel)
        {
            Procedure("AutoFit", Continuous, SigLevel);
        }
        [Obfuscation(Exclude = true)]
        internal void AutoFit(bool Continuous, double SigLevel, bool FitAll)
        {
            Procedure("AutoFit", Continuous, SigLevel, FitAll);
        }
        internal double LowerBound { get { return (double)GetProperty("LowerBound"); } }
        internal double UpperBound { get { return (double)GetProperty("UpperBound"); } }
        internal bool ArgsValid { get { return (bool)GetProperty("ArgsValid"); } }
        [Obfuscation(Exclude = true)]
        internal DistributionCollection AutoFitAll(bool bContinuous)
        {
            // The shorter AutoFitAll overloads fill in defaults before the engine call: sorting by
            // DistFit_SortType.AIC, then Shift set to true.
            return (AutoFitAll(bContinuous, DistFit_SortType.AIC));
        }
        [Obfuscation(Exclude = true)]
        internal DistributionCollection AutoFitAll(bool bContinuous, DistFit_SortType nSortType)
        {
            return (AutoFitAll(bContinuous, nSortType, true));
        }
        [Obfuscation(Exclude = true)]
        internal DistributionCollection AutoFitAll(bool bContinuous, DistFit_SortType nSortType, bool bShift)
        {
            // The sort type is sent as an int, and the engine result is wrapped in a new
            // DistributionCollection. This object does not track that collection, so its Dispose
            // does not release it.
            return (new DistributionCollection(Function("AutoFitAll", bContinuous, (int)nSortType, bShift)));
        }
        internal Distribution FitMetalogDist(double[] Y)
        {
            // Each FitMetalogDist call returns a new Distribution around the engine's result. It
            // is not stored in any field here, so this object's Dispose does not release it.
            return new Distribution(Function("FitMetalogDist", Y));
        }
        internal Distribution FitMetalogDist(double[] Y, double[] X)
        {
            return new Distribution(Function("FitMetalogDist", Y, X));
        }
        internal Distribution FitMetalogDist(double[] Y, double[] X, int Rank)
        {
            return new Distribution(Function("FitMetalogDist", Y, X, Rank));
        }
        internal Distribution FitMetalogDist(double[] Y, double[] X, int Rank, double lb)
        {
            return new Distribution(Function("FitMetalogDist", Y, X, Rank, lb));
        }
        internal Distribution FitMetalogDist(double[] Y, double[] X, int Rank, double lb, double ub)
        {
            return new Distribution(Function("FitMetalogDist", Y, X, Rank, lb, ub));
        }
        internal DistributionCollection FitMetalogDistAll(double[] Sample)
        {
            // The overloads chain down to the nine-argument form, adding defaults in turn: Probs
            // null, Rank 3, both bounds NaN, Continuous true, sort type DistFit_SortType.CS, Shift
            // true and IndepTest true. The default sort here is CS, while AutoFitAll defaults to
            // AIC.
            return FitMetalogDistAll(Sample, null);
        }
        internal DistributionCollection FitMetalogDistAll(double[] Sample, double[] Probs)
        {
            return FitMetalogDistAll(Sample, Probs, 3);
        }
        internal DistributionCollection FitMetalogDistAll(double[] Sample, double[] Probs, int Rank)
        {
            return FitMetalogDistAll(Sample, Probs, Rank, double.NaN, double.NaN);
        }
        internal DistributionCollection FitMetalogDistAll(double[] Sample, double[] Probs, int Rank, double lb, double ub)
        {
            return FitMetalogDistAll(Sample, Probs, Rank, lb, ub, true); ;
        }
        internal DistributionCollection FitMetalogDistAll(double[] Sample, double[] Probs, int Rank, double lb, double ub, bool Continuous)
        {
            return FitMetalogDistAll(Sample, Probs, Rank, lb, ub, Continuous, DistFit_SortType.CS);
        }
        internal DistributionCollection FitMetalogDistAll(double[] Sample, double[] Probs, int Rank, double lb, double ub, bool Continuous, DistFit_SortType SortType)
        {
            return FitMetalogDistAll(Sample, Probs, Rank, lb, ub, Continuous, SortType, true);
        }
        internal DistributionCollection FitMetalogDistAll(double[] Sample, double[] Probs, int Rank, double lb, double ub, bool Continuous, DistFit_SortType SortType, bool Shift)
        {
            return FitMetalogDistAll(Sample, Probs, Rank, lb, ub, Continuous, SortType, Shift, true);
        }
        internal DistributionCollection FitMetalogDistAll(double[] Sample, double[] Probs, int Rank, double lb, double ub, bool Continuous, DistFit_SortType SortType, bool Shift, bool IndepTest)
        {
            // SortType is the only argument converted, to int; the arrays and NaN bounds are
            // passed as they are.
            return new DistributionCollection(Function("FitMetalogDistAll", Sample, Probs, Rank, lb, ub, Continuous, (int)SortType, Shift, IndepTest));
        }
        internal void TranslateAlts(string[] Args, double[] Vals)
        {
            Procedure("TranslateAlts", Args, Vals);
        }
        /// <summary>
        /// Uses the same by-reference pattern as the copula fits: indexes 3 and 4 of oa are
        /// flagged, and the results are read back from the array because boxing copied the initial
        /// zeros. The engine's return value is discarded.
        /// </summary>
        internal void ComputeBounds(DistBound_Type Type, double Lower, double Upper, out double CalcLower, out double CalcUpper)
        {
            CalcLower = CalcUpper = 0;
            // Type is sent as an int, ahead of the two input bounds and the two placeholders.
            object[] oa = new object[] { (int)Type, Lower, Upper, CalcLower, CalcUpper };
            ParameterModifier pm = new ParameterModifier(oa.Length);
            pm[3] = pm[4] = true;
            _comClass.GetType().InvokeMember("ComputeBounds",
                BindingFlags.InvokeMethod, null, _comClass, oa, new ParameterModifier[] { pm }, null, null);
            CalcLower = (double)oa[3];
            CalcUpper = (double)oa[4];
        }
        /// <summary>
        /// Each buffer field is set to null after disposal, so a second Dispose call skips them and
        /// only the base dispose runs again.
        /// </summary>
        public override void Dispose()
        {
            if (_Params != null) _Params.Dispose();
            _Params = null;
            if (_ControlParams != null) _ControlParams.Dispose();
            _ControlParams = null;
            if (_Sample != null) _Sample.Dispose();
            _Sample = null;
            base.Dispose();
        }
    }
}
