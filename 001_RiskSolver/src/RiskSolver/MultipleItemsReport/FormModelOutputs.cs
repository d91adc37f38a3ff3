/*
 * Shows every simulation output of one workbook as a grid of small frequency charts, with a
 * statistics pane for the selected cell. Create either reuses the open window for the workbook or
 * builds a new one, and a new one appears only if InitGrid succeeds. InitGrid reads the output
 * addresses, groups them by worksheet, probes one output for results (offering a simulation when
 * there are none), then hands the groups to OutGrid.Init. OutGrid lays out each worksheet as a
 * block: a vertical label column, single output cells packed five per row, and each multi-cell
 * range under its own header row. Each GridCell fetches and caches its chart data on first paint,
 * selection feeds its address to the statistics control, and double-click opens the detailed view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using BrireVel;
using Microsoft.Office.Interop.Excel;
using RiskSolver.RSE;
using System.Drawing.Printing;
using RiskSolver.UI;
using Point = System.Drawing.Point;
using Font = System.Drawing.Font;
using Rectangle = System.Drawing.Rectangle;
using Border = BrireVel.Border;

namespace RiskSolver.MultipleItemsReport
{
    /// <summary>
    /// Form whose left split panel holds the output grid inside a header scroller and whose right
    /// panel holds the statistics control; Find and Create treat it as one window per workbook.
    /// </summary>
    internal class FormModelOutputs : System.Windows.Forms.Form
    {
        /// <summary>
        /// Cumulative Ctrl+wheel zoom relative to the starting font; Form_MouseWheel keeps it at
        /// 1.0 or more.
        /// </summary>
        private double _zoomFactor = 1.0;
        /// <summary>
        /// List that Find searches from the end, so later entries win over earlier ones for the
        /// same workbook name.
        /// </summary>
        private static List<FormModelOutputs> _Dialogs = new List<FormModelOutputs>();
        private OutGrid _Grid;
        private HeaderScroller _header;
        private Workbook _Workbook;

        #region Constructors

        /// <summary>
        /// Builds the grid in code: the grid goes into the header scroller, the scroller fills the
        /// split container's first panel, and the statistics control from InitializeComponent fills
        /// the second. InitializeComponent must run first because splitContainer1 and
        /// ucStatisticsCtrl are created there. The grid has no rows until InitGrid is called.
        /// </summary>
        public FormModelOutputs(Microsoft.Office.Interop.Excel.Workbook wkb)
        {
            InitializeComponent();
            _Workbook = wkb;
            Text = "Outputs for " + wkb.Name;
            _header = new HeaderScroller();
            _Grid = new OutGrid();
            _Grid.BackColor = System.Drawing.Color.White;
            _Grid.CellsContainerCursor = System.Windows.Forms.Cursors.Default;
            _Grid.CellsContainerToolTipText = "";
            _Grid.EnableMultiSelection = true;
            _Grid.GridContextMenu = GridContextMenu.Columns;
            _Grid.Location = new System.Drawing.Point(0, 0);
            _Grid.Name = "_Grid";
            _Grid.PlainRectSelection = false;
            _Grid.SelectionMode = BrireVel.GridSelectionMode.Cell;
            _Grid.Size = new System.Drawing.Size(360, 309);
            _Grid.TabIndex = 0;
            _Grid.ToolTipActive = true;
            // These 150-pixel rows and columns are the space each frequency chart is sized to in
            // GridCell.OnPaintBackground; range header rows are later shrunk to 25.
            _Grid.Rows.DefaultRowHeight = 150;
            _Grid.Columns.DefaultColWidth = 150;

            _header.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            _header.Location = new System.Drawing.Point(8, 40);
            _header.Name = "headerContainer1";
            _header.Size = new System.Drawing.Size(600, 537);
            _header.TabIndex = 1;
            _header.BackColor = Color.White;
            _header.Dock = DockStyle.Fill;
            // The grid is hosted by the header scroller, and only the scroller is placed on the
            // panel.
            _header.AddControl(_Grid, new Point(0, 0));
            splitContainer1.Panel1.Controls.Add(_header);

            // Selection is the only link between the grid and the statistics pane.
            _Grid.CellSelectionChange += _Grid_CellSelectionChange;

            _Grid.AllowDrop = true;

            this.HScroll = false;
            this.VScroll = false;
            // These Props are set once here; ItemAddress and ItemType are filled on each selection
            // change.
            ucStatisticsCtrl.Props.FirstColumnWidth = 150;
            ucStatisticsCtrl.Props.HierBtnVisible = false;
            ucStatisticsCtrl.Props.ABCBtnVisible = false;

            this.MouseWheel += Form_MouseWheel;
        }

        /// <summary>
        /// Ctrl+wheel scales the form font by 10% per notch. Example: from factor 1.0, one notch up
        /// gives 1.1 and a 9pt font becomes 9.9pt; a second notch gives 1.21 and about 10.89pt. The
        /// clamp keeps the factor from going below 1, and the font follows the factor, so it
        /// returns to its starting size.
        /// </summary>
        private void Form_MouseWheel(object sender, MouseEventArgs e)
        {
            // The equality test means Ctrl alone; Ctrl+Shift with the wheel is ignored.
            if (ModifierKeys == Keys.Control)
            {
                float zoomIn = 1.10f;
                float zoomOut = 1 / 1.10f;

                float zoom = (e.Delta > 0) ? zoomIn : zoomOut;
                double oldZoom = _zoomFactor;
                _zoomFactor *= zoom;
                _zoomFactor = Math.Max(1, _zoomFactor);

                if (_zoomFactor != oldZoom)
                {
                    Font = new Font(Font.FontFamily, (float)(Font.Size * _zoomFactor / oldZoom), Font.Style);
                }

            }
        }

        #endregion
        /// <summary>
        /// Pushes the address of the newly selected output cell into the statistics pane and
        /// repaints it. Range headers and worksheet labels are not GridCells, so they clear the
        /// pane with an empty address; blank padding cells are GridCells whose Address is already
        /// empty.
        /// </summary>
        private void _Grid_CellSelectionChange(object sender, BrireVel.CellEventArgs e)
        {
            if (e.Cell is OutGrid.GridCell) //it should not be a range cell
            {
                ucStatisticsCtrl.Props.ItemAddress = ((OutGrid.GridCell)e.Cell).Address;
            }
            else
            {
                ucStatisticsCtrl.Props.ItemAddress = "";
            }
            // The item type is set on every change, so the pane always shows function statistics
            // when Refresh runs.
            ucStatisticsCtrl.Props.ItemType = ItemPropType.FcnStats;
            ucStatisticsCtrl.Props.Refresh();
        }

        /// <summary>
        /// Collects the workbook's outputs and fills the grid; returns false when the output list
        /// is null or the user declines to simulate, and Create then discards the form. Three
        /// parallel lists are built so that index idx means the same worksheet in each: its name,
        /// its output addresses, and each address's cell count. Example: outputs Sheet1!A1,
        /// Sheet2!B1:B3, Sheet1!C5 give worksheets [Sheet1, Sheet2], ranges [[A1, C5], [B1:B3]] and
        /// sizes [[1, 1], [3]].
        /// </summary>
        public bool InitGrid()
        {
            string[] arrOutputs = Global.ResourceLocator.GetAllOutpus(_Workbook.Name);
            if (arrOutputs == null)
                return false;

            List<string> arrWorksheetList = new List<string>();
            List<List<string>> arrWksRanges = new List<List<string>>();
            List<List<int>> arrRangeSizes = new List<List<int>>();
            for (int i = 0; i < arrOutputs.Length; i++)
            {
                // Each address is resolved through the Excel application, so the sheet name and
                // the cell count come from Excel rather than from parsing the string.
                Range rg = (Range)Global.Application.Range[arrOutputs[i]];
                string strWorksheet = rg.Worksheet.Name;
                int nRangeSize = rg.Cells.Count;
                int idx;
                // Worksheets keep first-seen order; a new sheet appends an entry to all three
                // lists together to keep them aligned.
                if ((idx = arrWorksheetList.IndexOf(strWorksheet)) < 0)
                {
                    idx = arrWorksheetList.Count;
                    arrWorksheetList.Add(strWorksheet);
                    arrWksRanges.Add(new List<string>());
                    arrRangeSizes.Add(new List<int>());
                }
                arrWksRanges[idx].Add(arrOutputs[i]);
                arrRangeSizes[idx].Add(nRangeSize);
            }

            // much ado to ensure that at least one output cell has an existing distribution
            int[] arrFirstDist = Global.ResourceLocator.GetFrequencyChartForAnOutput(((Range)Global.Application.Range[arrWksRanges[0][0]]).get_Address(true, true, XlReferenceStyle.xlA1, true),
                -1, RiskSolver.RSE.Frequency_Type.Density, 10, 50);

            // A null chart for the first output of the first worksheet is taken to mean there are
            // no simulation results, and the user is asked whether to simulate now. Only this one
            // output is probed, with a 10 by 50 request, before the grid is built.
            if (arrFirstDist == null)
            {
                if (Global.Box(Global.ExcelMainWindow, Global.AppData.NoSimPerf,
                    Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // The Problem is initialized from this workbook, simulated and disposed by the
                    // using block; the grid is filled only after Simulate returns.
                    using (Problem problem = new RiskSolver.RSE.Problem())
                    {
                        problem.RSInit(_Workbook);
                        problem.Solver.Simulate();
                    }
                }
                else
                    return false;
            }
            // Reached both when results already existed and after a simulation run.
            _Grid.Init(arrWorksheetList, arrWksRanges, arrRangeSizes);
            return true;
        }

        public Workbook Workbook
        {
            get
            {
                return _Workbook;
            }
        }

        /// <summary>
        /// Matches by workbook name rather than by object reference, scanning from the end so the
        /// most recent entry wins if names repeat; returns null when nothing matches.
        /// </summary>
        internal static FormModelOutputs Find(Workbook wkb)
        {
            string WorkbookName = wkb.Name;
            for (int i = _Dialogs.Count - 1; i >= 0; i--)
            {
                if (_Dialogs[i].Workbook.Name == WorkbookName)
                    return _Dialogs[i];
            }
            return null;
        }

        /// <summary>
        /// Entry point for showing the window. An existing window for the workbook is restored from
        /// minimized and brought forward instead of building a second one. A new window is shown,
        /// owned by the Excel main window, only after InitGrid succeeds; otherwise it is closed and
        /// null is returned, so callers must handle null.
        /// </summary>
        internal static FormModelOutputs Create(Workbook wkb)
        {
            FormModelOutputs dlg = Find(wkb);
            if (dlg != null)
            {
                if (dlg.WindowState == FormWindowState.Minimized)
                    dlg.WindowState = FormWindowState.Normal;
                dlg.Activate();
                return dlg;
            }
            dlg = new FormModelOutputs(wkb);
            if (!dlg.InitGrid())
            {
                dlg.Close();
                return null;
            }
            dlg.Show(Global.ExcelMainWindow);
            dlg.Activate();

            return dlg;
        }


        /// <summary>
        /// Disposes the designer-created components, then the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer fields; the constructor uses splitContainer1 and ucStatisticsCtrl after
        /// InitializeComponent creates them.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private Globals.ucStatistics ucStatisticsCtrl;

        /// <summary>
        /// Designer layout: a 1079 by 657 client area filled by a split container with its splitter
        /// at 792 pixels, and the statistics control filling the right panel. The constructor
        /// overwrites the Text set here.
        /// </summary>
        private void InitializeComponent()
        {
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.ucStatisticsCtrl = new RiskSolver.Globals.ucStatistics();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.ucStatisticsCtrl);
            this.splitContainer1.Size = new System.Drawing.Size(1079, 657);
            this.splitContainer1.SplitterDistance = 792;
            this.splitContainer1.TabIndex = 2;
            // 
            // ucStatisticsCtrl
            // 
            this.ucStatisticsCtrl.AutoScroll = true;
            this.ucStatisticsCtrl.BackColor = System.Drawing.Color.Transparent;
            this.ucStatisticsCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ucStatisticsCtrl.Location = new System.Drawing.Point(1, 1);
            this.ucStatisticsCtrl.Name = "ucStatisticsCtrl";
            this.ucStatisticsCtrl.Size = new System.Drawing.Size(278, 348);
            this.ucStatisticsCtrl.TabIndex = 0;
            // 
            // FormModelOutputs
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1079, 657);
            this.Controls.Add(this.splitContainer1);
            this.Name = "FormModelOutputs";
            this.Text = "Form1";
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #region OutGrid
        /// <summary>
        /// Grid with column 0 holding a vertical worksheet label that spans that sheet's rows, plus
        /// _nColumnsCount chart columns. Init pads partial rows with empty GridCells, so filled
        /// rows have a cell in every chart column.
        /// </summary>
        internal class OutGrid : Grid
        {
            #region construction
            /// <summary>
            /// Chart columns per row; the grid has one more column for the worksheet labels.
            /// </summary>
            int _nColumnsCount = 5;
            /// <summary>
            /// These lists are replaced wholesale by Init and stay indexed in parallel by
            /// worksheet.
            /// </summary>
            List<string> _arrWorksheets = new List<string>();
            List<int> _arrWorksheetSpan = new List<int>();
            List<List<string>> _arrWksRanges = new List<List<string>>();
            List<List<int>> _arrRangeSizes = new List<List<int>>();
            public OutGrid()
            {
            }
            #endregion
            #region overrides
            protected override CellAbstract GetCell(int row, int col)
            {
                return base.GetCell(row, col);
            }
            /// <summary>
            /// Shows a hand over any GridCell, including padding cells, and an arrow elsewhere; the
            /// cursor is left alone while the grid reports itself busy.
            /// </summary>
            protected override void OnMouseMove(MouseEventArgs e)
            {
                base.OnMouseMove(e);
                if (!CursorBusy)
                {
                    CellAbstract c = CellAtPoint(e.Location);
                    if (c != null && c is GridCell)
                        Cursor = Cursors.Hand;
                    else Cursor = Cursors.Arrow;
                }
            }

            protected override void OnMouseClick(MouseEventArgs e)
            {
                base.OnMouseClick(e);
            }
            /// <summary>
            /// After the base handling, a double-click on a GridCell opens the detailed output view
            /// for its fully qualified address; padding cells also match and pass an empty address.
            /// </summary>
            protected override void OnMouseDoubleClick(MouseEventArgs e)
            {
                base.OnMouseDoubleClick(e);
                CellAbstract c = CellAtPoint(e.Location);
                if (c != null && c is GridCell)
                {
                    Global.ShowOutForm(((GridCell)c).Address, false);
                }
            }
            #endregion

            /// <summary>
            /// Builds the grid in two passes that must agree: the first counts the rows each
            /// worksheet needs, and the second creates cells in those rows. Does nothing when there
            /// are no worksheets.
            /// </summary>
            public void Init(List<string> arrWorksheets, List<List<string>> arrWksRanges, List<List<int>> arrRangeSizes)
            {
                if (arrWksRanges.Count == 0)
                    return;

                _arrWorksheetSpan.Clear();

                // Reorders each worksheet's outputs so all single cells come first and all
                // multi-cell ranges follow, each group keeping its original order; this lets
                // single cells share rows before the first range header starts a new block.
                // Example: sizes [1, 4, 1] become [1, 1, 4].
                List<List<string>> arrNewWksRanges = new List<List<string>>();
                List<List<int>> arrNewRangeSizes = new List<List<int>>();

                for (int idx = 0; idx < arrWksRanges.Count; idx++)
                {
                    arrNewWksRanges.Add(new List<string>());
                    arrNewRangeSizes.Add(new List<int>());
                    for (int i = 0; i < arrWksRanges[idx].Count; i++)
                    {
                        if (arrRangeSizes[idx][i] <= 1)
                        {
                            arrNewWksRanges[idx].Add(arrWksRanges[idx][i]);
                            arrNewRangeSizes[idx].Add(arrRangeSizes[idx][i]);
                        }
                    }
                    for (int i = 0; i < arrWksRanges[idx].Count; i++)
                    {
                        if (arrRangeSizes[idx][i] > 1)
                        {
                            arrNewWksRanges[idx].Add(arrWksRanges[idx][i]);
                            arrNewRangeSizes[idx].Add(arrRangeSizes[idx][i]);
                        }
                    }
                }

                arrWksRanges = arrNewWksRanges;
                arrRangeSizes = arrNewRangeSizes;

                // The grid keeps the reordered lists; the worksheet list is kept as given because
                // its order and count do not change.
                _arrWorksheets = arrWorksheets;
                _arrWksRanges = arrWksRanges;
                _arrRangeSizes = arrRangeSizes;
                // Row count per worksheet: single cells fill rows five at a time, and a multi-cell
                // range first closes any partly filled row, then takes one header row plus
                // ceil(size/5) rows. Example: 7 single cells and a 12-cell range give 1 full row,
                // 1 partial row closed by the range, 1 header row and 3 rows of cells (5+5+2), so
                // 6 rows.
                int[] arrTotalNumRows = new int[arrWorksheets.Count];
                int nTotalRows = 0;
                int nCurRow = 0, nCurColEmpties = 0;
                for (int idx = 0; idx < _arrWorksheets.Count; idx++)
                {
                    nCurRow = 0;
                    nCurColEmpties = 0;
                    for (int idx2 = 0; idx2 < _arrRangeSizes[idx].Count; idx2++)
                    {
                        int nRangeSz = _arrRangeSizes[idx][idx2];
                        int nAdditionalRows = 0;
                        if (nRangeSz > 1)
                        {
                            // An open row of single cells counts as used before the range starts
                            // on a fresh row.
                            if(nCurColEmpties > 0)
                                nCurRow++;
                            nCurColEmpties = 0;
                            // Integer ceiling of size/5: for 12, this gives 2, and the remainder
                            // check adds 1.
                            nAdditionalRows = nRangeSz / _nColumnsCount;
                            if (nRangeSz % _nColumnsCount != 0)
                                nAdditionalRows++;
                            // This test sits inside the size > 1 branch, so the extra row for the
                            // RangeCell header is always added.
                            if (_arrRangeSizes[idx][idx2] > 1)
                                nAdditionalRows++;
                            nCurRow += nAdditionalRows;
                        }
                        else
                        {
                            nCurColEmpties++;
                            if(nCurColEmpties >= _nColumnsCount)
                            {
                                nCurColEmpties = 0;
                                nCurRow++;
                            }
                        }
                    }

                    // A trailing partial row of single cells still takes a whole row.
                    if (nCurColEmpties > 0)
                        nCurRow++;

                    nTotalRows += nCurRow;
                    arrTotalNumRows[idx] = nCurRow;
                }

                // Rows.Count is set before any cell is assigned; nTotalRows is then reused as the
                // first row of the current worksheet's block.
                Rows.Count = nTotalRows;
                nTotalRows = 0;

                Columns.Count = _nColumnsCount + 1; //1 for worksheet name column
                Columns[0].Width = 25; //width of worksheetcell

                for (int idx = 0; idx < arrWorksheets.Count; idx++)
                {
                    // The worksheet label sits in the block's first row and spans the counted
                    // rows, so the counts must match the rows actually filled below.
                    this[nTotalRows, 0] = new WorksheetCell(arrWorksheets[idx], arrTotalNumRows[idx]);
                    int irow = nTotalRows;
                    int nCurColEmpty = 0;
                    for (int idx2 = 0; idx2 < arrWksRanges[idx].Count; idx2++)
                    {
                        if(arrRangeSizes[idx][idx2] > 1)
                        {
                            // Pads a partly filled row of single cells with empty GridCells and
                            // moves down, so the range header starts on a clean row.
                            if (nCurColEmpty > 0)
                            {
                                for (; nCurColEmpty < _nColumnsCount; nCurColEmpty++)
                                    this[irow, nCurColEmpty + 1] = new GridCell();
                                irow++;
                            }
                            nCurColEmpty = 0;
                            // The range is resolved once, so its cells can be enumerated and its
                            // relative address used as the header text.
                            Range rangeObj = (Range)Global.Application.get_Range(arrWksRanges[idx][idx2]);
                            this[irow, 1] = new RangeCell(arrWksRanges[idx][idx2], rangeObj.get_Address(false, false, XlReferenceStyle.xlA1));
                            // Header rows are short; chart rows keep the 150-pixel default.
                            Rows[irow].Height = 25;
                            irow++;
                            // Excel's Cells indexer is 1-based, so irange + 1 visits every cell of
                            // the range; each one becomes a GridCell placed left to right,
                            // wrapping after five columns.
                            for (int irange = 0; irange < arrRangeSizes[idx][idx2]; irange++)
                            {
                                int r = irow;
                                int c2 = 1 + nCurColEmpty;
                                Range cellObj = (Range)rangeObj.Cells[irange + 1];
                                // A GridCell gets two addresses: the absolute external form, which
                                // carries workbook and sheet, is used for chart lookups,
                                // statistics and the detail view, and the relative form is the
                                // displayed text.
                                this[r, c2] = new GridCell(cellObj.get_Address(true, true, XlReferenceStyle.xlA1, true), cellObj.get_Address(false, false, XlReferenceStyle.xlA1));
                                nCurColEmpty++;
                                if (nCurColEmpty >= _nColumnsCount)
                                {
                                    nCurColEmpty = 0;
                                    irow++;
                                }
                            }
                            // Pads the last partial row of the range with empty cells.
                            for (; nCurColEmpty != 0 && nCurColEmpty < _nColumnsCount; nCurColEmpty++)
                                this[irow, nCurColEmpty + 1] = new GridCell();
                            if (nCurColEmpty != 0)
                                irow++;
                            nCurColEmpty = 0;
                        }
                        else
                        {
                            // Single output cell, placed in the next free column of the current
                            // row of single cells.
                            Range rrange = (Range)Global.Application.get_Range(arrWksRanges[idx][idx2]);
                            this[irow, nCurColEmpty + 1] = new GridCell(rrange.get_Address(true, true, XlReferenceStyle.xlA1, true), rrange.get_Address(false, false, XlReferenceStyle.xlA1));
                            nCurColEmpty++;
                            if (nCurColEmpty >= _nColumnsCount)
                            {
                                nCurColEmpty = 0;
                                irow++;
                            }
                        }
                    }
                    // Pads the final partial row of the worksheet's block.
                    for (; nCurColEmpty != 0 && nCurColEmpty < _nColumnsCount; nCurColEmpty++)
                        this[irow, nCurColEmpty + 1] = new GridCell();
                    // The next worksheet starts at the counted row total, not at irow.
                    nTotalRows += arrTotalNumRows[idx];
                }
            }

            #region cells and CVPs

            /// <summary>
            /// Column 0 label that shows the worksheet name vertically across the rows of its
            /// block.
            /// </summary>
            internal class WorksheetCell : Cell
            {
                WorksheetCellVP _hcvp;
                string _strWorksheet;
                /// <summary>
                /// RowSpan reported to BrireVel; fixed at construction.
                /// </summary>
                int _nRowSpans = 1;
                public WorksheetCell(string strWorksheet, int nRowSpans)
                    : base()
                {
                    _strWorksheet = strWorksheet;
                    _nRowSpans = nRowSpans;
                    ContextMenuItems = null;

                    _hcvp = new WorksheetCellVP(this);
                }

                /// <summary>
                /// Visual properties and spans in these cells ignore their setters, so BrireVel
                /// cannot change them, and appearance comes only from the getters.
                /// </summary>
                public override CellVisualProperties VisualProperties
                {
                    get
                    {
                        return _hcvp;
                    }
                    set
                    {
                    }
                }

                public override int RowSpan
                {
                    get
                    {
                        return _nRowSpans;
                    }
                    set
                    {
                    }
                }


                protected override object GetValue()
                {
                    return _strWorksheet;
                }

                /// <summary>
                /// Vertical, centred text with fixed borders; a selected label switches to white on
                /// dark blue.
                /// </summary>
                internal class WorksheetCellVP : CellVisualProperties
                {
                    WorksheetCell _Cell;
                    /// <summary>
                    /// DirectionVertical in the format draws the sheet name top to bottom.
                    /// </summary>
                    StringFormat _sf = new StringFormat(StringFormatFlags.DirectionVertical |
                                                            StringFormatFlags.NoFontFallback | StringFormatFlags.NoWrap);
                    Border _brDrag = new Border(Color.FromArgb(0, 0, 255), 2);
                    public WorksheetCellVP(WorksheetCell cell)
                    {
                        _Cell = cell;
                        _sf.Alignment = StringAlignment.Center;
                        _sf.LineAlignment = StringAlignment.Center;
                    }
                    public override bool DirectionVertical
                    {
                        get
                        {
                            return true;
                        }
                        set
                        {
                        }
                    }
                    public override VisibleAlignmentFlags DoVisibleAlignment
                    {
                        get
                        {
                            return VisibleAlignmentFlags.ShiftVertFromOrigin;
                        }
                        set
                        {
                        }
                    }
                    /// <summary>
                    /// Colours are computed on each read, so the selection state shows without
                    /// storing anything.
                    /// </summary>
                    public override Color BackColor
                    {
                        get
                        {
                            if (_Cell.Select)
                                return Color.FromArgb(0, 63, 144);
                            return Color.FromArgb(239, 235, 222);
                        }
                        set
                        {
                        }
                    }

                    public override Color ForeColor
                    {
                        get
                        {
                            if (_Cell.Select)
                                return Color.FromArgb(255, 255, 255);
                            return base.ForeColor;
                        }
                        set
                        {
                        }
                    }

                    public override Border LeftBorder
                    {
                        get
                        {
                            return new Border(Color.FromArgb(126, 125, 104), 1);
                        }
                        set
                        {
                        }
                    }
                    public override Border RightBorder
                    {
                        get
                        {
                            return new Border(Color.FromArgb(126, 125, 104), 1);
                        }
                        set
                        {
                        }
                    }
                    public override Border TopBorder
                    {
                        get
                        {
                            return new Border(Color.FromArgb(126, 125, 104), 1);
                        }
                        set
                        {
                        }
                    }
                    public override Border BottomBorder
                    {
                        get
                        {
                            return new Border(Color.FromArgb(126, 125, 104), 1);
                        }
                        set
                        {
                        }
                    }

                    public override ContentAlignment TextAlignment
                    {
                        get
                        {
                            return ContentAlignment.MiddleCenter;
                        }
                        set
                        {
                        }
                    }
                    public override bool MouseDragResize
                    {
                        get
                        {
                            return true;
                        }
                        set
                        {
                        }
                    }
                    public override StringFormat StringFormat
                    {
                        get
                        {
                            return _sf;
                        }
                        set
                        {
                        }
                    }
                }
            }



            /// <summary>
            /// Header row above a multi-cell range, showing its relative address across all chart
            /// columns.
            /// </summary>
            internal class RangeCell : Cell
            {
                RangeCellVP _rcvp;
                string _strRange;
                string _strValue;

                public RangeCell(string strRange, string strValue)
                    : base()
                {
                    _strRange = strRange;
                    _strValue = strValue;
                    ContextMenuItems = null;

                    _rcvp = new RangeCellVP(this);
                }

                public override CellVisualProperties VisualProperties
                {
                    get
                    {
                        return _rcvp;
                    }
                    set
                    {
                    }
                }
                /// <summary>
                /// The span is read from the owning grid each time, so it follows Columns.Count
                /// (five chart columns here) and requires the cell to be attached to a grid.
                /// </summary>
                public override int ColSpan
                {
                    get
                    {
                        return this.Grid.Columns.Count - 1;
                    }
                    set
                    {
                    }
                }

                protected override object GetValue()
                {
                    return _strValue;
                }

                /// <summary>
                /// Same colours and borders as WorksheetCellVP, with a horizontal string format.
                /// </summary>
                internal class RangeCellVP : CellVisualProperties
                {
                    RangeCell _Cell;
                    StringFormat _sf = new StringFormat(StringFormatFlags.NoFontFallback | StringFormatFlags.NoWrap);
                    Border _brDrag = new Border(Color.FromArgb(0, 0, 255), 2);
                    public RangeCellVP(RangeCell cell)
                    {
                        _Cell = cell;
                        _sf.Alignment = StringAlignment.Center;
                        _sf.LineAlignment = StringAlignment.Center;
                    }
                    public override bool DirectionVertical
                    {
                        get
                        {
                            return true;
                        }
                        set
                        {
                        }
                    }
                    public override Color BackColor
                    {
                        get
                        {
                            if (_Cell.Select)
                                return Color.FromArgb(0, 63, 144);
                            return Color.FromArgb(239, 235, 222);
                        }
                        set
                        {
                        }
                    }

                    public override Color ForeColor
                    {
                        get
                        {
                            if (_Cell.Select)
                                return Color.FromArgb(255, 255, 255);
                            return base.ForeColor;
                        }
                        set
                        {
                        }
                    }

                    public override Border LeftBorder
                    {
                        get
                        {
                            return new Border(Color.FromArgb(126, 125, 104), 1);
                        }
                        set
                        {
                        }
                    }
                    public override Border RightBorder
                    {
                        get
                        {
                            return new Border(Color.FromArgb(126, 125, 104), 1);
                        }
                        set
                        {
                        }
                    }
                    public override Border TopBorder
                    {
                        get
                        {
                            return new Border(Color.FromArgb(126, 125, 104), 1);
                        }
                        set
                        {
                        }
                    }
                    public override Border BottomBorder
                    {
                        get
                        {
                            return new Border(Color.FromArgb(126, 125, 104), 1);
                        }
                        set
                        {
                        }
                    }

                    public override ContentAlignment TextAlignment
                    {
                        get
                        {
                            return ContentAlignment.MiddleCenter;
                        }
                        set
                        {
                        }
                    }
                    public override bool MouseDragResize
                    {
                        get
                        {
                            return true;
                        }
                        set
                        {
                        }
                    }
                    public override StringFormat StringFormat
                    {
                        get
                        {
                            return _sf;
                        }
                        set
                        {
                        }
                    }
                }
            }

            /// <summary>
            /// Chart cell for one output. The parameterless constructor makes padding cells with an
            /// empty address, which paint no chart and give the statistics pane an empty address.
            /// </summary>
            internal class GridCell : Cell
            {
                GridCellVP _vp;
                string _strOutAddr = "";
                string _strValue = "";
                /// <summary>
                /// Chart points built on the first successful paint and reused afterwards; null
                /// until chart data was obtained.
                /// </summary>
                System.Drawing.Point[] _Series = null;
                /// <summary>
                /// Bar width in pixels, set together with _Series.
                /// </summary>
                int _nBarWidth;

                public GridCell()
                {
                    _vp = new GridCellVP(this);
                }
                public GridCell(string strOutAddr, string strValue)
                    : this()
                {
                    _strOutAddr = strOutAddr;
                    _strValue = strValue;
                }

                public override CellVisualProperties VisualProperties
                {
                    get
                    {
                        return _vp;
                    }
                    set
                    {
                    }
                }
                protected override void OnValidating(ValidateEventArgs ev)
                {
                    base.OnValidating(ev);
                }

                public string Address
                {
                    get
                    {
                        return _strOutAddr;
                    }
                }
                /// <summary>
                /// Plain white, non-editable look with shared thin borders; text is drawn near the
                /// top left so the chart fills the rest of the cell.
                /// </summary>
                private class GridCellVP : CellVisualProperties
                {
                    GridCell _cell;
                    StringFormat _sf = new StringFormat(StringFormatFlags.NoFontFallback | StringFormatFlags.NoWrap);
                    /// <summary>
                    /// Static, so all GridCells share one Border instance.
                    /// </summary>
                    private static Border _border = new Border(System.Drawing.Color.FromKnownColor(KnownColor.ControlDark), 1F);
                    private static readonly Color _crDefRowColSel = Color.FromArgb(182, 202, 234);
                    private static readonly Color _crDefRowCol = Color.White;

                    public GridCellVP(GridCell cell)
                    {
                        _cell = cell;
                        _sf.Alignment = StringAlignment.Near;
                        _sf.LineAlignment = StringAlignment.Near;
                    }
                    public override Color BackColor
                    {
                        get
                        {
                            return Color.White;
                        }
                        set
                        {
                        }
                    }
                    public override Border LeftBorder
                    {
                        get
                        {
                            return _border;
                        }
                        set
                        {
                        }
                    }
                    public override Border RightBorder
                    {
                        get
                        {
                            return _border;
                        }
                        set
                        {
                        }
                    }
                    public override Border TopBorder
                    {
                        get
                        {
                            return _border;
                        }
                        set
                        {
                        }
                    }
                    public override Border BottomBorder
                    {
                        get
                        {
                            return _border;
                        }
                        set
                        {
                        }
                    }
                    public override ContentAlignment TextAlignment
                    {
                        get
                        {
                            return ContentAlignment.MiddleCenter;
                        }
                        set
                        {
                        }
                    }
                    public override EditableMode EditableMode
                    {
                        get
                        {
                            return EditableMode.NotEditable;
                        }
                        set
                        {
                        }
                    }
                    public override StringFormat StringFormat
                    {
                        get
                        {
                            return _sf;
                        }
                        set
                        {
                        }
                    }
                    public override bool MouseDragResize
                    {
                        get
                        {
                            return true;
                        }
                        set
                        {
                        }
                    }
                }


                /// <summary>
                /// No editor, so output cells cannot be typed into.
                /// </summary>
                public override CellEditorBase CellEditor
                {
                    get
                    {
                        return null;
                    }
                    set
                    {
                    }
                }

                protected override void OnClick(EventArgs ev)
                {
                    base.OnClick(ev);
                }

                protected override void OnSelectionChange(EventArgs ev)
                {
                    base.OnSelectionChange(ev);
                }
                protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
                {
                    base.OnMouseUp(e);
                }

                /// <summary>
                /// Paints the frequency chart under the cell text. On the first paint with an
                /// address it requests a chart sized to the cell, scales the values to the cell
                /// height and turns them into points cached in _Series. If no data comes back it
                /// paints nothing and tries again on the next paint. Points are computed from the
                /// sizes at that first paint.
                /// </summary>
                protected override void OnPaintBackground(PaintEventArgsEx e, Rectangle rcDisplay, Brush brBk)
                {
                    base.OnPaintBackground(e, rcDisplay, brBk);
                    if (_strOutAddr == null || _strOutAddr == "")
                        return;

                    // Example with the 150-pixel defaults: usable width 146, requested width 146/6
                    // = 24, height 150 - 3 = 147.
                    int nCellWidth = Grid.Columns[Col].Width;
                    int nWidth = (nCellWidth - 4) / 6;
                    int nHeight = Grid.Rows[Row].Height - 3;
                    if (_Series == null)
                    {
                        int[] arrSeries = Global.ResourceLocator.GetFrequencyChartForAnOutput(_strOutAddr,
                            -1, Frequency_Type.Density, nWidth, nHeight);
                        if (arrSeries == null || arrSeries.Length == 0)
                            return;
                        _Series = new Point[arrSeries.Length];
                        // Horizontal slot per value; with 24 values in 146 pixels each slot is 6
                        // pixels wide and each bar is 4 pixels wide.
                        int nValuePerPixel = (nCellWidth - 4) / arrSeries.Length;
                        int nMinimum = (arrSeries == null || arrSeries.Length == 0) ? int.MinValue : arrSeries[0];
                        int nMaximum = (arrSeries == null || arrSeries.Length == 0) ? int.MaxValue : arrSeries[0];
                        foreach (int n in arrSeries)
                        {
                            nMinimum = Math.Min(nMinimum, n);
                            nMaximum = Math.Max(nMaximum, n);
                        }
                        if (nMaximum == nMinimum)
                            nMinimum = 0;

                        // Values are scaled so the largest one reaches nHeight; the minimum does
                        // not enter the scale. Example: a maximum of 40 and nHeight 147 give a
                        // scale of 3.675, so a value of 20 becomes 74 (rounded from 73.5).
                        double dblScale = nHeight / (double)nMaximum;
                        for (int i = arrSeries.Length - 1; i >= 0; i--)
                            arrSeries[i] = (int)Math.Round(arrSeries[i] * dblScale);

                        _Series = new Point[arrSeries.Length];
                        _nBarWidth = nValuePerPixel - 2;
                        for (int i = arrSeries.Length - 1; i >= 0; i--)
                        {
                            // Each point sits in the middle of its slot (slot 0 at x = 3 with
                            // 6-pixel slots); y is measured down from the top, so the largest
                            // value lands at y = 3 and zero lands at nHeight + 3.
                            _Series[i].X = i * nValuePerPixel + nValuePerPixel / 2;
                            _Series[i].Y = nHeight - arrSeries[i] + 3;
                        }
                    }
                    if (_Series != null)
                    {
                        // Drawn one pixel inside the display rectangle so the cell borders stay
                        // visible.
                        Rectangle rc1 = new Rectangle(rcDisplay.X + 1,
                            rcDisplay.Y + 1, rcDisplay.Width - 2, rcDisplay.Height - 2);
                        PreviewChartControl.PaintChart(e.Graphics, null, _Series,
                            false, double.NegativeInfinity, double.PositiveInfinity,
                            _nBarWidth, rc1, Color.Green, PreviewChartControl._crBarBorder, PreviewChartControl._crAxis, false);
                    }
                }
                #region Property Values
                /// <summary>
                /// Relative address text shown in the cell; empty for padding cells.
                /// </summary>
                protected override object GetValue()
                {
                    return _strValue;
                }
                #endregion
            }
            #endregion
        }
        #endregion
    }
}
