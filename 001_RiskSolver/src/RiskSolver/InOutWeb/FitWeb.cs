/*
 * Runs desktop distribution fitting for one cell picked in the web UI and keeps the result in
 * static fields for the page to collect. Start reads the JSON request and builds a WebFitConsumer
 * for the cell. When fitting an output, it also gathers that output's finite trials. It then shows
 * the options dialog and runs the fit. The fitting code reports back through the consumer: an
 * input fit is stored as a formula, an output fit as a FitJson array, each keyed by cell address.
 * TakeInputFit and TakeOutputFits later hand a result over once, and OnFitClosed reopens the page.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using MIfo = Microsoft.Office.Interop;
using Newtonsoft.Json.Linq;
using RiskSolver.Fitting;
using RiskSolver.Globals;
using RiskSolver.RSE;

namespace RiskSolver.InOutWeb
{
	/// <summary>
	/// Runs the desktop distribution fitting for a cell chosen in the web UI, through an
	/// IFitConsumer whose callbacks keep the result for the web UI to take.
	/// </summary>
	internal static class FitWeb
	{
		// Fitted input formula, waiting to be taken by the input page of the same cell.
		private static string _strInputCell;
		/// <summary>
		/// Only one pending input fit is kept; a later fit of any cell overwrites it before it is
		/// taken.
		/// </summary>
		private static string _strInputFit;

		// Fitted output distributions, waiting to be taken by the output page of the same cell.
		private static string _strOutputCell;
		private static Newtonsoft.Json.Linq.JArray _arrOutputFits;

	    /// <summary>
	    /// Always returns an empty string; results reach the page only through the Take methods.
	    /// Every path that ends the attempt calls OnFitClosed, and the consumer's guard makes a
	    /// second call harmless.
	    /// </summary>
	    public static string Start(string strJson)
        {
            WebFitConsumer fitConsumer = null;

            try
            {
                JObject args = JObject.Parse(strJson);
                // Missing keys read as null and fall back to the defaults, so absent flags mean an
                // input fit without the discrete restriction.
                bool bOutput = (bool?)args["output"] ?? false;      // fit an OUTPUT cell
                bool bDiscrete = (bool?)args["discrete"] ?? false;  // restrict to discrete when true

                // Only the top-left cell of the given range is fitted, and its external address
                // becomes the key for the stored result.
                MIfo.Excel.Range cell = (MIfo.Excel.Range)Global.Application.Range[(string)args["cell"] ?? ""].Cells[1, 1];
                string cellAddress = cell.Address[true, true, MIfo.Excel.XlReferenceStyle.xlA1, true];
                // NumberFormat is used only when it is a string; anything else becomes an empty
                // format. A missing sdkIndex becomes 0 and a missing formula an empty string.
                fitConsumer = new WebFitConsumer(
                    cellAddress,
                    bOutput,
                    (string)args["formula"] ?? "",
                    (int?)args["sdkIndex"] ?? 0,
                    cell.NumberFormat as string ?? "");

                // An output needs its own (already-run) trials; check before fitting.
                double[] arrTrials = null;
                if (bOutput)
                {
                    // A missing sim yields -1, which keeps the model's current simulation.
                    arrTrials = OutputTrials(cell, cellAddress, (int?)args["sim"] ?? -1);
                    // Two finite trials are the minimum. With fewer, the user is told and the page
                    // reopens without the dialog being shown.
                    if (arrTrials.Length < 2)
                    {
                        Global.ShowError("This output does not have enough trials to fit.\n\n" +
                            "Run the simulation first, with at least 2 trials.", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        fitConsumer.OnFitClosed();
                        return "";
                    }
                }

                var dlg = new Fitting.frmFitOptions(fitConsumer, bDiscrete);
                if (bOutput)
                    dlg._bShowFitOptsButton = false;

                Global.ResourceLocator.ShowFitDialog(bOutput, bDiscrete);

                // Options dialog first; a cancel ends here.
                if (!Global.ThisAddin.SetFitOptions(dlg))
                {
                    dlg.Dispose();
                    fitConsumer.OnFitClosed();
                    return "";
                }

                if (bOutput)
                    dlg.FitOutput(cellAddress, arrTrials);

                dlg.DoTheFit();
                // Report closure only if the fit results page is not showing.
                if (!FitResultsWeb.Showing)
                    fitConsumer.OnFitClosed();
            }
            catch (Exception exc)
            {
                Global.ShowError(exc);
                // The consumer is still null if parsing failed, and then no page is reopened.
                if (fitConsumer != null)
                    fitConsumer.OnFitClosed();
            }
            return "";
        }

        // The selected output's finite trials, in trial order.
        // nSim >= 0 selects that simulation first.
        private static double[] OutputTrials(MIfo.Excel.Range r, string strExt, int nSim)
        {
            var values = new List<double>();
            using (RiskSolver.RSE.Problem p = new RiskSolver.RSE.Problem())
            {
                p.RSInit((MIfo.Excel.Workbook)r.Worksheet.Parent);
                // The current simulation is saved and then restored in the finally block, so
                // reading another simulation leaves the model as it was. Switching and restoring
                // happen only when there is more than one simulation; nSim 2 of 3 reads simulation
                // 2, then goes back.
                int nSimSaved = p.Solver.SimulationIndex;
                try
                {
                    if (nSim >= 0 && p.Solver.NumSimulations > 1)
                        p.Solver.SimulationIndex = nSim;
                    // The function is looked up by external address. An unknown address or empty
                    // trials give an empty array, which Start rejects.
                    RiskSolver.RSE.Function f = p.Model.NameFunction[strExt];
                    if (f != null && !f.AllTrials.IsEmpty)
                        foreach (var d in f.AllTrials.InternalValues)
                            if (!double.IsNaN(d) && !double.IsInfinity(d))
                                values.Add(d);
                }
                finally
                {
                    if (p.Solver.NumSimulations > 1)
                        p.Solver.SimulationIndex = nSimSaved;
                }
            }
            return values.ToArray();
        }

        /// <summary>
        /// Hands the pending input formula only to a request for the same cell, compared ordinally
        /// and ignoring case. A mismatch returns null and leaves the slot intact. A match clears
        /// the slot, so a second call returns null.
        /// </summary>
        public static string TakeInputFit(string strExt)
        {
            if (_strInputCell == null || string.Compare(_strInputCell, strExt, StringComparison.OrdinalIgnoreCase) != 0)
                return null;
            string strFit = _strInputFit;
            _strInputFit = null;
            _strInputCell = null;
            return strFit;
        }

        /// <summary>
        /// The same one-shot handover for the output fits; the array is empty if every row failed
        /// to convert.
        /// </summary>
        public static Newtonsoft.Json.Linq.JArray TakeOutputFits(string strExt)
        {
            if (_strOutputCell == null || string.Compare(_strOutputCell, strExt, StringComparison.OrdinalIgnoreCase) != 0)
                return null;

            Newtonsoft.Json.Linq.JArray arr = _arrOutputFits;
            _strOutputCell = null;
            _arrOutputFits = null;
            return arr;
        }

        // JSON cannot carry NaN or infinity.
        private static Newtonsoft.Json.Linq.JToken Num(double d)
        {
            // Substituting 0 keeps the pdf and cdf arrays the same length as the x array.
            return double.IsNaN(d) || double.IsInfinity(d) ? (Newtonsoft.Json.Linq.JToken)0 : d;
        }

        // A web fit consumer: keeps the fit result for the web UI and reopens the web page on exit.
        internal sealed class WebFitConsumer : IFitConsumer, IWin32Window
        {
            /// <summary>
            /// Fixed at construction from the request. _bOutput decides which result callback
            /// stores anything and which page OnFitClosed reopens.
            /// </summary>
            private readonly string _strCell;
            private readonly string _strFormula;
            private readonly string _strNumFormat;
            private readonly bool _bOutput;
            private readonly int _nSdkIndex;
            private bool _bClosed;

            public WebFitConsumer(string strCell, bool bOutput, string strFormula, int nSdkIndex, string strNumFormat)
            {
                _strCell = strCell;
                _bOutput = bOutput;
                _strFormula = strFormula;
                _nSdkIndex = nSdkIndex;
                _strNumFormat = strNumFormat;
            }

            /// <summary>
            /// Input result: the fitted distribution's formula text, stored with this consumer's
            /// cell.
            /// </summary>
            public void OnFitSetDist(Distribution d) { _strInputCell = _strCell; _strInputFit = Global.GetFormula(d); }

            public bool OnFitSetDistTable(List<FitResultRow> rows)
            {
                // Returns false, storing nothing, for input consumers and for a null list.
                if (!_bOutput || rows == null)
                    return false;

                var arr = new Newtonsoft.Json.Linq.JArray();
                foreach (FitResultRow row in rows)
                {
                    // A row whose conversion throws, such as one failing FitJson's range check, is
                    // skipped, so the array can hold fewer entries than there are rows.
                    try
                    {
                        if (row.Distribution != null)
                            arr.Add(FitWeb.FitJson(row.Distribution));
                    }
                    catch { }
                }

                _strOutputCell = _strCell;
                _arrOutputFits = arr;
                return true;
            }

            public void OnFitClosed()
            {
                if (_bClosed)
                    return;
                _bClosed = true;

                // A Windows Forms timer runs the reopening on a later pass of this thread's
                // message loop, after the current fit call has returned. Stopping and disposing
                // the timer first makes the tick run once.
                var timer = new System.Windows.Forms.Timer();
                timer.Interval = 50;
                timer.Tick += (sender, e) =>
                {
                    timer.Stop();
                    timer.Dispose();
                    try
                    {
                        if (_bOutput)
                            Global.ResourceLocator.ShowOutputPage(_strCell);
                        else
                            Global.ResourceLocator.ShowInputPage(_strCell, _strFormula, _nSdkIndex);
                    }
                    catch (Exception exc) { Global.ShowError(exc); }
                };
                timer.Start();
            }

            public bool SupportsMultipleDistributions { get { return _bOutput; } }
            public string CellAddress { get { return _strCell; } }
            public bool IsInput { get { return !_bOutput; } }
            public RiskSolver.Globals.ChartType DefChartType { get { return ChartType.Area; } }
            public Color DefChartColor { get { return _bOutput ? ChartProps.Constants.Output.FIT_DIST_COLOR : ChartProps.Constants.Input.CONT_COLOR; } }
            public string NumFormat { get { return _strNumFormat; } }
            public IntPtr Handle { get { return IntPtr.Zero; } }
        }

        /// <summary>
        /// Builds chart data for one distribution: x values under cdfi, with pdf and cdf arrays of
        /// the same length and order. dataLo and dataHi default to NaN, which makes the dataHi &gt;
        /// dataLo test false and skips the data-range grid.
        /// </summary>
        internal static Newtonsoft.Json.Linq.JObject FitJson(RiskSolver.RSE.Distribution d,
            double dataLo = double.NaN, double dataHi = double.NaN)
        {
            bool bContinuous;
            // The property object serves only to learn whether the distribution type is
            // continuous, and is disposed right after.
            using (var dp = new RiskSolver.RSE.DistributionProperty())
            {
                dp.DistType = d.DistType;
                bContinuous = dp.Continuous;
            }
            var xs = new Newtonsoft.Json.Linq.JArray();
            var pdf = new Newtonsoft.Json.Linq.JArray();
            var cdf = new Newtonsoft.Json.Linq.JArray();

            // Plot range: the 0.05%..99.95% quantiles; discrete distributions plot each
            // integer in it, up to 2000 points.
            double minX = d.CDFInv(0.0005);
            double maxX = d.CDFInv(0.9995);
            // A NaN, infinite or reversed quantile range throws; OnFitSetDistTable catches this
            // per row.
            if (double.IsNaN(minX) || double.IsNaN(maxX) || double.IsInfinity(minX) ||
                double.IsInfinity(maxX) || maxX < minX)
            {
                throw new System.InvalidOperationException("The fitted distribution has no range.");
            }

            // The first control parameter is read as the shift; a non-finite value counts as 0.
            double dShift = d.ControlParams[0];
            if (double.IsNaN(dShift) || double.IsInfinity(dShift))
                dShift = 0;

            if (bContinuous)
            {
                // Continuous: a quantile grid plus a data-range grid, merged and sorted.
                var points = new SortedSet<double>();
                // 101 evenly spaced points from minX to maxX; for example, minX 0 and maxX 10 give
                // 0, 0.1, ..., 10.
                for (int i = 0; i <= 100; i++)
                    points.Add(minX + (maxX - minX) * i / 100);
                // With data 2..4 and shift 1, the second grid runs 1, 1.02, ..., 3. The SortedSet
                // drops duplicates and keeps x ascending.
                if (dataHi > dataLo)
                    for (int i = 0; i <= 100; i++)
                        points.Add(dataLo - dShift + (dataHi - dataLo) * i / 100);

                foreach (double dX in points)
                {
                    xs.Add(dX);
                    pdf.Add(Num(d.PDF(dX)));
                    cdf.Add(Num(d.CDF(dX)));
                }
            }
            else
            {
                // Integers from the ceiling of minX up to maxX, at most 2000 of them; for example,
                // 2.3..7.9 gives 3, 4, 5, 6, 7.
                for (double dX = System.Math.Ceiling(minX); dX <= maxX && xs.Count < 2000; dX++)
                {
                    xs.Add(dX);
                    pdf.Add(Num(d.PDF(dX)));
                    cdf.Add(Num(d.CDF(dX)));
                }
            }

            return new Newtonsoft.Json.Linq.JObject
            {
                ["name"] = d.Name,
                ["formula"] = Global.GetFormula(d),
                ["continuous"] = bContinuous,
                ["shift"] = dShift,
                ["cdfi"] = xs,
                ["pdf"] = pdf,
                ["cdf"] = cdf,
            };
        }
	}
}
