/*
 * Defines what a fitting window needs from the code that opened it: a window handle, callbacks for
 * a chosen distribution or result table, and defaults for cell, chart and number format.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace RiskSolver.Fitting
{
    /// <summary>
    /// Inheriting IWin32Window means every consumer also supplies a Handle.
    /// </summary>
    internal interface IFitConsumer : IWin32Window
    {
        void OnFitSetDist(RiskSolver.RSE.Distribution d);

        void OnFitClosed();

        bool SupportsMultipleDistributions { get; }

        /// <summary>
        /// Takes the whole result table at once and reports a bool outcome.
        /// </summary>
        bool OnFitSetDistTable(List<FitResultRow> rows);

        string CellAddress { get; }

        bool IsInput { get; }

        RiskSolver.Globals.ChartType DefChartType { get; }

        Color DefChartColor { get; }

        string NumFormat { get; }
    }
}
