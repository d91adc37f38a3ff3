/*
 * Places fitted distributions into worksheet cells. It writes either a single distribution formula
 * into one chosen cell, or a four-column table of fit results with a bold, shaded header.
 * FitConsumer takes callbacks from the fitting step. OnFitSetDist asks for one cell and writes the
 * formula there. OnFitSetDistTable keeps asking for an area until the selection is big enough and
 * any overwrite is accepted, then passes the sized range to FitTable.Write. Both paths open the
 * RVForm on the written formula cell unless a solver dialog is already open.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using RiskSolver.Globals;
using RiskSolver.RSE;

namespace RiskSolver.Fitting
{
    /// <summary>
    /// One fit result; Formula fills column 1 and DistributionType, FitLimit and FitStatistic fill
    /// columns 2 to 4 in Headers order.
    /// </summary>
    internal sealed class FitResultRow
    {
        public string Formula;
        public string DistributionType;
        public object FitLimit;
        public double FitStatistic;
        public Distribution Distribution;
    }

    internal static class FitTable
    {
        /// <summary>
        /// The order and count of these headers fix the table's column layout and width.
        /// </summary>
        internal static readonly string[] Headers = { "Formula", "Distribution Type", "Fit Limit", "Fit Statistic" };

        /// <summary>
        /// Anchors on the top-left cell of rTopLeft and adds one header row, so 3 data rows give a
        /// 4 x 4 block.
        /// </summary>
        internal static Range Area(Range rTopLeft, int nRows)
        {
            return ((Range)rTopLeft.Cells[1, 1]).Resize[nRows + 1, Headers.Length];
        }

        /// <summary>
        /// Stops at the first cell whose Value2 is non-null; true only when every cell is null.
        /// </summary>
        internal static bool IsEmpty(Range rTarget)
        {
            foreach (Range c in rTarget.Cells)
                if (c.Value2 != null) return false;
            return true;
        }

        // Writes fit results to rTarget. Returns the A1-style address of the
        // Formula cell of row 0 (the top data row) so callers can drive RVForm.
        internal static string Write(Range rTarget, List<FitResultRow> rows)
        {
            rTarget.Worksheet.Activate();

            Range headerRow = (Range)rTarget.Rows[1];
            for (int c = 0; c < Headers.Length; c++)
                ((Range)headerRow.Cells[1, c + 1]).Value2 = Headers[c];
            headerRow.Font.Bold = true;
            headerRow.Interior.Color = ColorTranslator.ToOle(System.Drawing.Color.FromArgb(217, 217, 217));

            string firstAddress = null;

            for (int i = 0; i < rows.Count; i++)
            {
                // Row indices are 1-based from the Range's perspective: row 2
                // is the first data row (row 1 is the header).
                Range rRow = (Range)rTarget.Rows[i + 2];
                Range cFormula = (Range)rRow.Cells[1, 1];
                Global.SetFormula(cFormula, rows[i].Formula);
                ((Range)rRow.Cells[1, 2]).Value2 = rows[i].DistributionType;
                ((Range)rRow.Cells[1, 3]).Value2 = rows[i].FitLimit;
                ((Range)rRow.Cells[1, 4]).Value2 = rows[i].FitStatistic;

                // Stays null when rows is empty; the address is absolute and includes the workbook
                // and sheet so it can be resolved from any active sheet.
                if (i == 0) firstAddress = cFormula.get_Address(true, true, XlReferenceStyle.xlA1, true);
            }

            if (rows.Count > 0)
            {
                // Starts at row 2, column 2, so the header row and the Formula column keep their
                // own formats; with 3 rows this covers B2:D4 relative to the target.
                Range numbers = ((Range)rTarget.Cells[2, 2]).Resize[rows.Count, Headers.Length - 1];
                numbers.NumberFormat = "General";
            }

            rTarget.Font.Italic = false;
            // Thin outer edges and hairline inner lines.
            rTarget.Borders[XlBordersIndex.xlEdgeLeft].Weight = XlBorderWeight.xlThin;
            rTarget.Borders[XlBordersIndex.xlEdgeRight].Weight = XlBorderWeight.xlThin;
            rTarget.Borders[XlBordersIndex.xlEdgeTop].Weight = XlBorderWeight.xlThin;
            rTarget.Borders[XlBordersIndex.xlEdgeBottom].Weight = XlBorderWeight.xlThin;
            rTarget.Borders[XlBordersIndex.xlInsideHorizontal].Weight = XlBorderWeight.xlHairline;
            rTarget.Borders[XlBordersIndex.xlInsideVertical].Weight = XlBorderWeight.xlHairline;
            // Set after the inside borders so the medium line under the header overrides the
            // hairline there.
            headerRow.Borders[XlBordersIndex.xlEdgeBottom].Weight = XlBorderWeight.xlMedium;

            // Runs last so column widths fit the headers and the values just written.
            rTarget.Columns.AutoFit();

            return firstAddress;
        }
    }

    internal class FitConsumer : IFitConsumer, IWin32Window
    {
        /// <summary>
        /// Captured once at construction and reported through CellAddress and NumFormat.
        /// </summary>
        private string _Address;
        private string _NumFormat;

        public FitConsumer()
        {
            _Address = "";
            _NumFormat = "";
            // Uses the first cell of the current selection, which must be a Range.
            _Address = ((Range)((Range)Global.Application.Selection).Cells[1]).get_Address(true, true, XlReferenceStyle.xlA1, true);
            _NumFormat = Global.Application.get_Range(_Address, Type.Missing).NumberFormat.ToString();
        }

        #region IFitConsumer Members
        public void OnFitSetDist(Distribution d)
        {
            string address = Global.SelectRangeInputBox("Please select a cell to place the fitted distribution.");
            // An empty address means the user cancelled, so nothing is written.
            if (address == "") return;
            try
            {
                Range r = Global.Application.get_Range(address, Type.Missing);
                r.Worksheet.Activate();
                r.Select();
                string formula = Global.GetFormula(d);
                Global.SetFormula((Range)r.Cells[1, 1], formula);
                // The formula is passed in two argument positions.
                if (!Global.ResourceLocator.IsInSolverDialog)
                    Global.ShowRVFormRng(((Range)r.Cells[1, 1]).get_Address(true, true, XlReferenceStyle.xlA1, true), formula, false, formula);
            }
            catch (Exception e) { Global.ShowError(e); }
        }

        public void OnFitClosed()
        {
        }

        public bool SupportsMultipleDistributions => true;

        public bool OnFitSetDistTable(List<FitResultRow> rows)
        {
            if (rows == null || rows.Count == 0) return false;
            // For example, 3 results need a 4 x 4 area.
            int n = rows.Count + 1; // +1 for the header.
            string[] headers = { "Formula", "Distribution Type", "Fit Limit", "Fit Statistic" };

            // Loops back to the prompt after a too-small area or a declined overwrite, and leaves
            // only on cancel, success or an exception.
            while (true)
            {
                string address = Global.SelectRangeInputBox(
                    $"Please select an area of at least {n} row(s) x {headers.Length} columns to place the fit results.");
                if (address == "") return false;

                try
                {
                    Range r = Global.Application.get_Range(address, Type.Missing);
                    Range target = ((Range)r.Cells[1, 1]);
                    // A single cell is accepted as the top-left anchor. A larger selection must be
                    // at least n x 4, and only its top-left n x 4 block is written: with 3 rows, a
                    // 5 x 4 selection is accepted and its last row is left untouched.
                    if (r.Cells.Count > 1 && (r.Rows.Count < n || r.Columns.Count < headers.Length))
                    {
                        Global.ShowError($"The selected area is too small.\r\nPlease select an area of at least {n} row(s) x {headers.Length} columns.",
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        continue;
                    }
                    Range dest = target.Resize[n, headers.Length];

                    bool overwrite = true;
                    foreach (Range cell in dest.Cells)
                    {
                        // One non-null cell is enough to require confirmation; answering No
                        // returns to the prompt.
                        if (cell.Value2 != null) { overwrite = false; break; }
                    }
                    if (!overwrite)
                    {
                        if (Global.ShowError("The selected area already contains data.\n\nDo you want to overwrite it?",
                            MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                            continue;
                    }

                    dest.Worksheet.Activate();
                    string topFormulaAddress = FitTable.Write(dest, rows);

                    // topFormulaAddress is non-null here because empty input returned earlier.
                    if (!Global.ResourceLocator.IsInSolverDialog && topFormulaAddress != null)
                        Global.ShowRVFormRng(topFormulaAddress, rows[0].Formula, false, rows[0].Formula);

                    // Leaves the whole written table selected.
                    dest.Select();
                    return true;
                }
                catch (Exception e) { Global.ShowError(e); return false; }
            }
        }

        public string CellAddress => _Address;

        public bool IsInput => true;

        public ChartType DefChartType => ChartType.Area;

        public System.Drawing.Color DefChartColor => ChartProps.Constants.Input.CONT_COLOR;

        public string NumFormat => _NumFormat;

        /// <summary>
        /// Returns a zero handle for IWin32Window.
        /// </summary>
        public IntPtr Handle => IntPtr.Zero;
        #endregion
    }
}
