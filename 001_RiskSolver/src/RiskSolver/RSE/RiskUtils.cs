/*
 * Groups engine utility calls used around simulation results: frequency counts and bin bounds for
 * sample data, ranking, trial filtering, statistics and correlations for a problem, trial-period
 * queries, output and status messages, and conversion between screen points and sheet cells. Most
 * methods forward their arguments to Function and cast the boxed result. The three methods with
 * several outputs call InvokeMember directly, with a ParameterModifier that marks the trailing
 * arguments as by-reference so the COM method writes results back into the argument array.
 */
namespace RiskSolver.RSE
{
    using System.Reflection;
    internal class RiskUtils : RSEObject
    {
        /// <summary>
        /// Creates a new engine utility object through the resource locator.
        /// </summary>
        internal RiskUtils() : base(Global.ResourceLocator.CreateRiskUtilsObject())
        {
        }

        internal RiskUtils(object comClass) : base(comClass)
        {
        }

        internal int[] GetFrequency(
            Frequency_Type FrequencyType,
            double[] Values
        )
        {
            // The overload without a bin bound sends only the type as an int and the values; the
            // result is cast straight to int[].
            return (int[])this.Function(
                "GetFrequency",
                (int)FrequencyType,
                Values
            );
        }

        internal int[] GetFrequency(
            Frequency_Type FrequencyType,
            double[] Values,
            object BinBound
        )
        {
            // BinBound is forwarded untyped as the third argument.
            return (int[])this.Function(
                "GetFrequency",
                (int)FrequencyType,
                Values,
                BinBound
            );
        }

        internal int GetNumBins(
            double[] Input
        )
        {
            return (int)this.Function(
                "GetNumBins",
                Input
            );
        }

        internal double[] GetBinBounds(
            object Input
        )
        {
            return (double[])this.Function(
                "GetBinBounds",
                Input
            );
        }

        internal double[] GetBinBounds(
            object Input,
            object BinBound
        )
        {
            // Like GetFrequency, the one-argument overload leaves the bin bound out entirely
            // rather than passing null.
            return (double[])this.Function(
                "GetBinBounds",
                Input,
                BinBound
            );
        }

        internal int TrialPeriod()
        {
            return (int)this.Function(
                "TrialPeriod"
            );
        }

        internal int TrialPeriod(
            bool Refresh
        )
        {
            // Refresh is passed through unchanged; the parameterless overload sends no argument at
            // all.
            return (int)this.Function(
                "TrialPeriod",
                Refresh
            );
        }

        internal string RSolve32Path { get { return (string)GetProperty("RSolve32Path"); } }

        internal object FindPSIFuncs(
            object Range
        )
        {
            return this.Function(
                "FindPSIFuncs",
                Range
            );
        }

        internal void WriteOutput(string strOutput)
        {
            // Called through Function, but any return value is discarded.
            this.Function("WriteOutput", strOutput);
        }

        internal void WriteStatus(string strOutput)
        {
            this.Function("WriteStatus", strOutput);
        }

        internal void MousePointToRowCol(
            object Application,
            int X,
            int Y,
            out int Row,
            out int Column
        )
        {
            // Defaults that are replaced once the call returns.
            Row = Column = 0;
            // The modifier covers all five arguments; only the last two are marked by-reference,
            // so COM writes Row and Column back into args[3] and args[4].
            ParameterModifier p = new ParameterModifier(5);
            object[] args = new object[] { Application, X, Y, null, null };
            p[3] = true;
            p[4] = true;
            // Invoked on the runtime type of the COM object, so binding happens by name at run
            // time; the method's own return value is ignored.
            this._comClass.GetType().InvokeMember("MousePointToRowCol", BindingFlags.InvokeMethod, null, _comClass, args, new ParameterModifier[] { p }, null, null);
            // The written-back values are unboxed as int, so a result of any other type makes the
            // cast throw InvalidCastException.
            Row = (int)args[3];
            Column = (int)args[4];
        }

        internal void RowColToMousePoint(
            object Application,
            int Row,
            int Col,
            out int X,
            out int Y,
            out int W,
            out int H
        )
        {
            X = Y = W = H = 0;
            // Seven slots: the application, row and column go in, and positions three to six come
            // back as X, Y, W and H.
            ParameterModifier p = new ParameterModifier(7);
            object[] args = new object[] { Application, Row, Col, null, null, null, null };
            p[3] = true;
            p[4] = true;
            p[5] = true;
            p[6] = true;
            this._comClass.GetType().InvokeMember("RowColToMousePoint", BindingFlags.InvokeMethod, null, _comClass, args, new ParameterModifier[] { p }, null, null);
            X = (int)args[3];
            Y = (int)args[4];
            W = (int)args[5];
            H = (int)args[6];
        }

        internal void FindNumBins(
            object Data,
            int nFDiscrete,
            out int Value,
            out bool Discrete
        )
        {
            Value = 0;
            Discrete = false;
            // Data and nFDiscrete are passed by value; slot two returns the bin count and slot
            // three a bool flag, which is unboxed as bool.
            ParameterModifier p = new ParameterModifier(4);
            object[] args = new object[] { Data, nFDiscrete, null, null };
            p[2] = true;
            p[3] = true;
            this._comClass.GetType().InvokeMember("FindNumBins", BindingFlags.InvokeMethod, null, _comClass, args, new ParameterModifier[] { p }, null, null);
            Value = (int)args[2];
            Discrete = (bool)args[3];
        }

        internal int[] Ordinal(
            double[] Data
        )
        {
            return (int[])this.Function(
                "Ordinal",
                Data
            );
        }

        internal double[] FilterTrials(Function function)
        {
            // Only the function's COM object is sent; the result is cast to double[].
            return (double[])this.Function("FilterTrials", function.ComClass);
        }

        internal object[] GetStatistics(Problem problem)
        {
            // Returned as an untyped object array; its layout is set by the engine.
            return (object[])this.Function("GetStatistics", problem.ComClass);
        }

        internal object[] GetCorrelations(Problem problem)
        {
            return (object[])this.Function("GetCorrelations", problem.ComClass);
        }

        /// <summary>
        /// Read from the engine on each access and unboxed as bool.
        /// </summary>
        internal bool AddinInstalled { get { return (bool)GetProperty("AddinInstalled"); } }
    }
}
