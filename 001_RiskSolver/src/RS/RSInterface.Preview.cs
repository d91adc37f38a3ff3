/*
 * Shows a chart preview beside a spreadsheet cell and returns the remote solver server to use.
 * ShowPrevInp and ShowPrevOut throw away any current preview and build a new one for a given
 * address. TimerIdle_Tick runs on each idle tick. It checks the popup settings, the active sheet,
 * focus, pointer position and how long the pointer has stayed on one cell, and only then creates
 * and places a preview. The _frmPreview field holds at most one preview form at a time, while
 * _hoverCell and _hoverSince record which cell the pointer rests on and since when.
 * SolveOnAServerDlg returns a comma-joined server description, taken from the default server when
 * one is valid and otherwise from a dialog.
 */
using System;
using System.Reflection;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Drawing;
using Excel = Microsoft.Office.Interop.Excel;
using System.Resources;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using RiskSolver;
using RiskSolver.SimModel;

namespace RS
{
    public partial class RSInterface
    {
        /// <summary>
        /// Disposes any open preview, then builds an input preview from the cell's current formula
        /// text, which is read through Range.Formula.
        /// </summary>
        internal void ShowPrevInp(string strAddress)
        {
            if (_frmPreview != null)
                _frmPreview.Dispose();
            _frmPreview = null;
            Show_Input_ForRange(strAddress, Global.Application.get_Range(strAddress, Type.Missing).Formula.ToString());
        }

        /// <summary>
        /// A zero or negative nDistIndex takes the same path as the one-argument overload. A
        /// positive value is passed on to preview the distribution at that position within the
        /// cell's formula.
        /// </summary>
        internal void ShowPrevInp(string strAddress, int nDistIndex)
        {
            if (_frmPreview != null)
                _frmPreview.Dispose();
            _frmPreview = null;
            if(nDistIndex<=0)
                Show_Input_ForRange(strAddress, Global.Application.get_Range(strAddress, Type.Missing).Formula.ToString());
            else
                Show_Input_ForRangeDistPos(strAddress, Global.Application.get_Range(strAddress, Type.Missing).Formula.ToString(),nDistIndex);
        }

        /// <summary>
        /// Disposes any open preview, then builds an output preview for the address; no formula is
        /// read here.
        /// </summary>
        internal void ShowPrevOut(string strAddress)
        {
            if (_frmPreview != null)
                _frmPreview.Dispose();
            _frmPreview = null;
            Show_Output_ForRange(strAddress);
        }

        public void CloseAllForms(bool bSave)
        {
            Global.CloseAll(bSave);
        }

        /// <summary>
        /// When bEnabled is false, any visible preview is hidden and all forms are closed without
        /// saving. An exception while restoring screen updating also hides the preview and ends the
        /// tick.
        /// </summary>
        public void TimerIdle_Tick(bool bEnabled)
        {
            try
            {
                Global.RestoreScreenUpdating();
                if (bEnabled == false)
                {
                    if (_frmPreview != null && _frmPreview.Visible == true)
                        _frmPreview.Visible = false;
                    Global.CloseAll(false);
                    return;
                }
            }catch
            {
                if (_frmPreview != null && _frmPreview.Visible == true)
                    _frmPreview.Visible = false;
                return;
            }
            try
            {
                bool bInputPreview = false;
                // The "CPop" setting is read once for inputs (true) and once for outputs (false),
                // and each params object is disposed by its using block. If the value is not a
                // bool, the cast throws and the outer catch hides the preview.
                using(var prms = new ModelChartParams(Global.Application.ActiveWorkbook, true))
                    bInputPreview = (bool)prms.GetParam("CPop");
                bool bOutputPreview = false;
                using (var prms = new ModelChartParams(Global.Application.ActiveWorkbook, false))
                    bOutputPreview = (bool)prms.GetParam("CPop");

                // A visible preview whose kind has just had its popup turned off is hidden before
                // anything else is checked.
                if (_frmPreview != null && _frmPreview.Visible == true)
                {
                    if (bInputPreview==false && _frmPreview.IsInput == true)
                    {
                        _frmPreview.Visible = false;
                        return;
                    }
                    if (bOutputPreview == false && _frmPreview.IsOutput == true)
                    {
                        _frmPreview.Visible = false;
                        return;
                    }
                }
                if (bInputPreview == false && bOutputPreview == false)
                {
                    return;
                }

                // The sheet type is read late-bound because ActiveSheet may not be a worksheet.
                // Any failure leaves bWorksheetSelected false, and the next block then hides the
                // preview.
                bool bWorksheetSelected = false;
                try
                {
                    object obj = Global.Application.ActiveSheet;
                    if (obj != null)
                    {
                        Excel.XlSheetType si = (Excel.XlSheetType)obj.GetType().InvokeMember("Type",
                        BindingFlags.GetProperty, null, obj, null);
                        bWorksheetSelected = si == Excel.XlSheetType.xlWorksheet;
                        if (Marshal.IsComObject(obj)) Marshal.ReleaseComObject(obj);
                    }
                }
                catch { ;}
                try
                {
                    // If the selection is not a Range, the cast throws and the catch hides the
                    // preview, so a non-range selection never gets a preview.
                    Excel.Range prange = null;
                    Excel.Comment pcomment = null;
                    if (bWorksheetSelected == true)
                        prange = (Excel.Range)Global.Application.Selection;
                    if (prange == null)
                    {
                        if (_frmPreview != null && _frmPreview.Visible == true)
                            _frmPreview.Visible = false;
                        return;
                    }
                    pcomment = prange.Comment;
                    bool hasComment = pcomment != null ? pcomment.Visible : false;
                    if (pcomment != null)
                        if (Marshal.IsComObject(pcomment)) Marshal.ReleaseComObject(pcomment);
                    if (prange != null)
                        if (Marshal.IsComObject(prange)) Marshal.ReleaseComObject(prange);
                }
                catch
                {
                    if (_frmPreview != null && _frmPreview.Visible == true)
                        _frmPreview.Visible = false;
                    return;
                }

                // The preview is hidden when neither Excel nor the preview form has focus, but
                // this check only applies while a worksheet is active.
                bool bPreviewHasFocus = (_frmPreview != null && _frmPreview.Visible == true &&
                    Form.ActiveForm == _frmPreview);
                if (((Global.ExcelWindow)Global.ExcelMainWindow).HasExcelFocus == false && bPreviewHasFocus == false &&
                    bWorksheetSelected == true)
                {
                    if (_frmPreview != null && _frmPreview.Visible == true)
                        _frmPreview.Visible = false;
                    return;
                }

                Point mousePoint = Control.MousePosition;
                if (_curMousePoint != mousePoint)
                    _curMousePoint = mousePoint;

                // While the pointer is inside the visible preview, the preview stays as it is so
                // the user can work with it.
                if (_frmPreview != null && _frmPreview.Visible == true)
                {
                    Rectangle rect = _frmPreview.Bounds;
                    if (rect.Contains(mousePoint))
                        return;
                }

                int nRow = 0, nCol = 0;
                Global.RiskUtils.MousePointToRowCol(Global.Application, mousePoint.X, mousePoint.Y, out nRow, out nCol);
                // A negative row or column means the pointer is not over a cell. Clearing
                // _hoverCell restarts the hover timer the next time the pointer lands on a cell.
                if (nRow < 0 || nCol < 0)
                {
                    if (_frmPreview != null && _frmPreview.Visible == true)
                        _frmPreview.Visible = false;
                    _hoverCell = null;
                    return;
                }
                Excel.Worksheet psheet = (Excel.Worksheet)Global.Application.ActiveSheet;
                Excel.Range prange2 = (Excel.Range)psheet.Cells[nRow, nCol];
                // An existing preview, shown or hidden, ends the tick. For the same cell it is
                // kept, and hidden if the cell has become empty. For a different cell it is
                // disposed, so a new preview can only appear on a later tick.
                if (_frmPreview != null)
                {
                    if (_frmPreview.IsTheSame(prange2) == true)
                    {
                        if (prange2.Formula.ToString() == "")
                            _frmPreview.Visible = false;
                        if (Marshal.IsComObject(prange2)) Marshal.ReleaseComObject(prange2);
                        return;
                    }
                    _frmPreview.Visible = false;
                    _frmPreview.Dispose();
                    _frmPreview = null;
                    if (Marshal.IsComObject(prange2)) Marshal.ReleaseComObject(prange2);
                    return;
                }

                // The key joins workbook, sheet, row and column, for example "Book1|Sheet1|3|2".
                // If reading a name throws, the key stays null.
                string hoverKey = null;
                try
                {
                    hoverKey = Global.Application.ActiveWorkbook.Name + "|" + psheet.Name + "|"
                               + nRow.ToString() + "|" + nCol.ToString();
                }
                catch { }

                // The hover clock restarts only when the pointer moves to a different cell key.
                if (hoverKey != _hoverCell)
                {
                    _hoverCell = hoverKey;
                    _hoverSince = DateTime.UtcNow;
                }

                // The pointer must stay on one cell for 2750 ms. For example, a tick 1000 ms after
                // arriving returns early, while a tick at 3000 ms goes on.
                const double kHoverMs = 2750.0;

                TimeSpan hoverTime = DateTime.UtcNow - _hoverSince;
                if (hoverTime.TotalMilliseconds < kHoverMs)
                {
                    if (Marshal.IsComObject(prange2)) Marshal.ReleaseComObject(prange2);
                    return;
                }

                string strFormula = prange2.Formula.ToString();
                // Empty cells, and formulas containing "psicertified" in any letter case, get no
                // preview.
                if (strFormula == "" || strFormula.ToLower().IndexOf("psicertified") >= 0)
                {
                    if (Marshal.IsComObject(prange2)) Marshal.ReleaseComObject(prange2);
                    return;
                }
                if (_frmPreview != null)
                    _frmPreview.Dispose();
                _frmPreview = new frmSimModelPreview(true);
                // The input preview is tried first. The output preview is tried only if input
                // popups are off or the cell is not accepted as an input. If neither accepts the
                // cell, the new form stays in _frmPreview without being shown.
                if (bInputPreview == false || _frmPreview.SetInputFormula(prange2) == false)
                {
                    if (bOutputPreview == false || _frmPreview.SetOutputFormula(prange2) == false)
                    {
                        if (_frmPreview.Visible)
                            _frmPreview.Visible = false;
                        if (Marshal.IsComObject(prange2)) Marshal.ReleaseComObject(prange2);
                        return;
                    }
                }

                // Despite their names, nLeft holds a row and nTop a column. They are moved to the
                // bottom row and rightmost column of the merge area, so a merged block B2:D4 gives
                // row 4, column 4, and the preview anchors to the block's far corner.
                int nLeft = nRow, nTop = nCol;
                try
                {
                    Excel.Range prange11 = (Excel.Range)psheet.Cells[nRow, nCol];
                    Excel.Range prange12 = prange11.MergeArea;
                    if (prange12 != null)
                    {
                        Excel.Range prows = prange12.Rows;
                        Excel.Range prange3 = prange12.Cells[prows.Count, 1];
                        Excel.Range pcols = prange12.Columns;
                        Excel.Range prange4 = prange12.Cells[1, pcols.Count];
                        nLeft = prange3.Row;
                        nTop = prange4.Column;
                        if (Marshal.IsComObject(prows)) Marshal.ReleaseComObject(prows);
                        if (Marshal.IsComObject(prange3)) Marshal.ReleaseComObject(prange3);
                        if (Marshal.IsComObject(pcols)) Marshal.ReleaseComObject(pcols);
                        if (Marshal.IsComObject(prange4)) Marshal.ReleaseComObject(prange4);
                    }
                    if (Marshal.IsComObject(prange11)) Marshal.ReleaseComObject(prange11);
                    if (Marshal.IsComObject(prange12)) Marshal.ReleaseComObject(prange12);
                }
                catch { }

                // The anchor cell is turned into a screen rectangle; the 10s are only starting
                // values for the out parameters.
                int nPtLeft = 10, nPtTop = 10, nPtWidth = 10, nPtHeight = 10;
                Global.RiskUtils.RowColToMousePoint(Global.Application, nLeft, nTop,
                    out nPtLeft, out nPtTop, out nPtWidth, out nPtHeight);

                Excel.Range pcellrange = psheet.Cells;
                Excel.Range pcell = pcellrange.Cells[nRow, nCol];
                Excel.Comment ppcomment = pcell.Comment;
                // With no comment text, the preview's top-left sits at the cell's right edge and
                // top. With a comment, the preview goes below the cell and its right edge lines up
                // with the cell's right edge. For example, cell left 100, width 60, top 200,
                // height 20 and form width 300 gives (160,200) without a comment and (-140,220)
                // with one.
                if (ppcomment == null || ppcomment.Text(Type.Missing, Type.Missing, Type.Missing) == null)
                    _frmPreview.Location = new Point(nPtLeft + nPtWidth, nPtTop);
                else
                    _frmPreview.Location = new Point(nPtLeft + nPtWidth - _frmPreview.Width, nPtTop + nPtHeight);
                if (ppcomment !=null)
                    if (Marshal.IsComObject(ppcomment)) Marshal.ReleaseComObject(ppcomment);
                if (Marshal.IsComObject(pcell)) Marshal.ReleaseComObject(pcell);
                if (Marshal.IsComObject(pcellrange)) Marshal.ReleaseComObject(pcellrange);
                if (Marshal.IsComObject(psheet)) Marshal.ReleaseComObject(psheet);

                // After the preview is shown, focus goes back to Excel so the keyboard keeps
                // working on the sheet.
                _frmPreview.BringToFront();
                _frmPreview.Visible = true;
                Global.FocusExcel();
            }
            catch
            {
                // Any failure during the tick is swallowed after trying to hide the preview, so
                // the timer keeps running.
                try
                {
                    if (_frmPreview != null && _frmPreview.Visible == true)
                        _frmPreview.Visible = false;
                }catch { }
            }
        }

        public void UpdateChanges(ulong nHWndSender, string strAddress)
        {
        }

        /// <summary>
        /// Returns "address:port,type,interval,prompt,userid,token", or an empty string. With no
        /// servers it shows a message and returns empty. A Default index within range returns that
        /// server without asking.
        /// </summary>
        public string SolveOnAServerDlg()
        {
            if (Global.ResourceLocator.Servers.Count == 0)
            {
                Global.ShowError("No Solver Server is set up yet.\n\n" +
                    "Add one with the Server Manager on the General tab of the Options dialog, then try again.",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return "";
            }
            if (Global.ResourceLocator.Servers.Default >= 0 &&
                Global.ResourceLocator.Servers.Default < Global.ResourceLocator.Servers.Count)
            {
                return Global.ResourceLocator.Servers[Global.ResourceLocator.Servers.Default].Address + ":" +
                    Global.ResourceLocator.Servers[Global.ResourceLocator.Servers.Default].Port.ToString() + "," +
                    Global.ResourceLocator.Servers[Global.ResourceLocator.Servers.Default].Type.ToString() + "," +
                    Global.ResourceLocator.Servers[Global.ResourceLocator.Servers.Default].PollingInterval.ToString() + "," +
                    Global.ResourceLocator.Servers[Global.ResourceLocator.Servers.Default].PromptUser.ToString() + "," +
                    Global.ResourceLocator.Servers[Global.ResourceLocator.Servers.Default].UserId + "," +
                    Global.ResourceLocator.Servers[Global.ResourceLocator.Servers.Default].Token;
            }
            // Otherwise the user picks a server in a dialog owned by the Excel main window. Any
            // result other than OK returns an empty string.
            using (RiskSolver.SolverServers.FrmSolveOnAServer frm = new RiskSolver.SolverServers.FrmSolveOnAServer())
            {
                frm.ShowDialog(Global.ExcelMainWindow);
                if (frm.DialogResult == DialogResult.OK)
                {
                    string strRetServer = frm.Address;
                    strRetServer += ":" + frm.Port.ToString();
                    strRetServer += "," + frm.Type.ToString() + "," + frm.PollingInterval.ToString() + "," +
                    frm.PromptUser.ToString() + "," + frm.UserId.ToString() + "," +
                    frm.Token.ToString();
                    return strRetServer;
                }
            }
            return "";
        }

        /// <summary>
        /// Opens the server manager modally over the Excel window and disposes it on close; nothing
        /// is returned.
        /// </summary>
        public void SolverServerManager()
        {
            using (RiskSolver.SolverServers.SolverServers frm = new RiskSolver.SolverServers.SolverServers())
            {
                frm.ShowDialog(Global.ExcelMainWindow);
            }
        }
    }
}
