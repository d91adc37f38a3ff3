/*
 * Configures and runs a parameter sweep over a worksheet model through the engine object, then
 * exposes the results. The settings properties (Model, Parameters, ResultCells, the axes and the
 * evaluator) are sent straight to the engine on each set. Optimize and DoReport run engine
 * procedures, and the result properties keep nothing on this side between reads. Only Values keeps
 * a wrapper across reads, and Dispose releases that wrapper before the base object.
 */
using Microsoft.Office.Interop.Excel;

namespace RiskSolver.RSE
{
    internal class OptPlot : RSEObject
    {
        private DoubleMatrix _Values;

        internal OptPlot(object comClass) : base(comClass) { }
        /// <summary>
        /// The parameterless form gets a new engine object from Global.ResourceLocator, while the
        /// other constructor wraps an engine object that already exists.
        /// </summary>
        internal OptPlot() : base(Global.ResourceLocator.CreateOptPlotObject()) { }

        internal Worksheet Model {
            get { return (Worksheet)GetProperty("Model"); }
            set { SetProperty("Model", value); }
        }
        internal string[] ResultCells {
            get { return (string[])GetProperty("ResultCells"); }
            set { SetProperty("ResultCells", value); }
        }
        internal string[] Parameters {
            get { return (string[])GetProperty("Parameters"); }
            set { SetProperty("Parameters", value); }
        }
        internal bool VaryIndependent {
            get { return (bool)GetProperty("VaryIndependent"); }
            set { SetProperty("VaryIndependent", value); }
        }
        internal bool ParamSensitivity
        {
            get { return (bool)GetProperty("ParamSensitivity"); }
            set { SetProperty("ParamSensitivity", value); }
        }
        internal int MajorAxis {
            get { return (int)GetProperty("MajorAxis"); }
            set { SetProperty("MajorAxis", value); }
        }
        internal int MinorAxis {
            get { return (int)GetProperty("MinorAxis"); }
            set { SetProperty("MinorAxis", value); }
        }
        /// <summary>
        /// The evaluator is handed to the engine as is. The getter casts the engine's value back to
        /// IOptEvaluator, so the object returned must implement that interface.
        /// </summary>
        internal IOptEvaluator OptEvaluator {
            get { return (IOptEvaluator)GetProperty("OptEvaluator"); }
            set { SetProperty("OptEvaluator", value); }
        }
        internal int OptValue { get { return (int)GetProperty("OptValue"); } }
        internal bool Stopped { get { return (bool)GetProperty("Stopped"); } }

        internal void Optimize()
        {
            Procedure("Optimize");
        }
        internal void DoReport()
        {
            Procedure("DoReport");
        }

        /// <summary>
        /// One DoubleMatrix is created on the first read and re-attached to the engine's current
        /// Values on later reads. A reference taken earlier is therefore pointed at the newest data
        /// rather than left on the old data.
        /// </summary>
        internal DoubleMatrix Values { 
            get
            {
                if (_Values == null)
                {
                    _Values = new DoubleMatrix(GetProperty("Values"));
                }
                else
                {
                    _Values.Attach(GetProperty("Values"));
                }
                return (_Values); 
            }
        }
        internal int NumOpts { get { return (int)GetProperty("NumOpts"); } }
        /// <summary>
        /// Minimum, Maximum, Mean, StdDev, Variance and Results keep no copy here; each read asks
        /// the engine again.
        /// </summary>
        internal double[] Minimum { get { return (double[])GetProperty("Minimum"); } }
        internal double[] Maximum { get { return (double[])GetProperty("Maximum"); } }
        internal double[] Mean { get { return (double[])GetProperty("Mean"); } }
        internal double[] StdDev { get { return (double[])GetProperty("StdDev"); } }
        internal double[] Variance { get { return (double[])GetProperty("Variance"); } }
        internal int[] Results { get { return (int[])GetProperty("Results"); } }
        /// <summary>
        /// Releases the cached Values wrapper first, then the wrapped engine object.
        /// </summary>
        public override void Dispose()
        {
            if (_Values != null) _Values.Dispose();
            base.Dispose();
        }
    }
}
