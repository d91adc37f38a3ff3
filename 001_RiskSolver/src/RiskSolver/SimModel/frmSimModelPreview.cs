/*
 * Shows a small borderless, topmost popup that previews one cell of the risk model: a formula
 * label across the top, a divider, and a chart below, with a button that opens the full chart.
 * Callers load a cell with SetInputFormula or one of the SetOutputFormula overloads. Each one
 * records the cell's row and column for IsTheSame and its full address for the button, then hands
 * the range to the chart control, whose result decides whether the load succeeds. For an input
 * cell that holds several distributions, the label becomes clickable, and a click switches the
 * chart to that distribution. Hiding the form forgets the remembered cell.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Messaging;
using System.Windows.Forms;
using RiskSolver.UI;
using RiskSolver.UI.XPPane;
using static RS.RSInterface;
using Microsoft.Office.Interop.Excel;
using RiskSolver.RSE;

namespace RiskSolver.SimModel
{
    /// <summary>
    /// The designer sets the client size to 177×122 with no border, icon or taskbar entry; the
    /// constructor may resize it for worksheet use.
    /// </summary>
    internal class frmSimModelPreview :  Form 
    {
        // Background gradient
        static readonly Color _crBackStart = Color.FromArgb(253, 254, 255);
        static readonly Color _crBackEnd = Color.FromArgb(205, 220, 240);

        // Divider
        static readonly Color _crDividerStart = Color.FromArgb(158, 187, 221);
        static readonly Color _crDividerEnd = Color.FromArgb(255, 255, 255);

        /// <summary>
        /// Win32 imports; GetForegroundWindow and GetParent drive IsExcelActive.
        /// </summary>
        [DllImport("user32", CharSet = CharSet.Auto, ExactSpelling=true, CallingConvention=CallingConvention.Winapi) ]
        static extern IntPtr SetFocus(IntPtr hWnd);

        [DllImport("user32", CharSet = CharSet.Auto, ExactSpelling = true, CallingConvention = CallingConvention.Winapi)]
        static extern IntPtr GetForegroundWindow();

        [DllImport("user32", CharSet = CharSet.Auto, ExactSpelling = true, CallingConvention = CallingConvention.Winapi)]
        static extern IntPtr GetParent(IntPtr hWnd);

        private XPOval      _xpOval;
        /// <summary>
        /// -1 in both means no cell is loaded; both are reset to -1 whenever the form is hidden.
        /// </summary>
        private int         _nRow = -1;
        private int         _nCol = -1;
        /// <summary>
        /// Full external A1 address of the loaded cell, passed to the full-chart commands; blanked
        /// when a load fails.
        /// </summary>
        private string      _strRange = "";
        public  TreeNode   _Node = null;

        /// <summary>
        /// bInExcelWorksheet affects only the size: when true, the form becomes 250×120 logical
        /// pixels scaled by DPI; otherwise the designer size stays.
        /// </summary>
        public frmSimModelPreview(bool bInExcelWorksheet)
        {
            float[] fDpi = GetDpi();
            //  96 DPI is the standard resolution
            float dpMultiplier = (fDpi[0] * 100f / 96.0f) / 100f;

            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.DoubleBuffer, true);

            _xpOval = new XPOval(this);
            InitializeComponent();
            // The form is created hidden, and the caller decides when to show it.
            Visible = false;
            Hide();

            if (bInExcelWorksheet)
            {
                Width = (int)(250 * dpMultiplier);
                Height= (int)(120 * dpMultiplier);
            }
            // The full-chart button is hidden while the add-in is in its modal state.
            btnShow.Visible = !Global.ResourceLocator.IsModalState;
            btnShow.Width = (int)(btnShow.Width * dpMultiplier);
            btnShow.Height = (int)(btnShow.Height * dpMultiplier);
            // In the designer the button's right edge sits at the client edge (105 + 71 = 176 of
            // 177); once the button is scaled up, it is moved so its right edge again meets the
            // form's right edge.
            if (dpMultiplier > 1)
            {
                btnShow.Location = new System.Drawing.Point(Width - btnShow.Width, 1);
            }
            _Formula.HotwordClicked += Formula_HotwordClicked;
        }

        private void Formula_HotwordClicked(object sender, EventArgs e)
        {
            // The selected hotword index is the 0-based position of a distribution call in the
            // cell formula; the chart uses it to pick which distribution to preview.
            _previewChartControl.SetDistIndex(_Formula.SelectedIndex);
        }

        /// <summary>
        /// Reads DPI from a screen graphics context (window handle zero) and returns [horizontal,
        /// vertical].
        /// </summary>
        public static float[] GetDpi()
        {
            float[] dpis = new float[2];
            using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
            {
                dpis[0] = g.DpiX;
                dpis[1] = g.DpiY;
                return dpis;
            }

        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            base.OnHandleDestroyed(e);
        }

        public PreviewChartControl Chart
        {
            get { return _previewChartControl; }
        }

        /// <summary>
        /// Matches on row and column alone. Both are -1 while nothing is loaded or the form is
        /// hidden, and Excel rows and columns start at 1, so no real cell matches then.
        /// </summary>
        public bool IsTheSame(Range range)
        {
            return _nRow == range.Row && _nCol == range.Column;
        }

        /// <summary>
        /// True when Excel's main window is the foreground window or one of its ancestors; it
        /// starts at the foreground handle and climbs GetParent until it reaches Excel or zero.
        /// </summary>
        public static bool IsExcelActive
        {
            get
            {
                IntPtr hFore = GetForegroundWindow();

                while (hFore != IntPtr.Zero)
                {
                    if (hFore == Global.ExcelMainWindow.Handle)
                    {
                        return true;
                    }
                    
                    hFore = GetParent(hFore);
                }

                return false;
            }
        }

        /// <summary>
        /// Loads an input cell: shows its formula, records the cell, then asks the chart to preview
        /// distribution 0. Returns false, and blanks the label, its hotwords and the address, when
        /// the chart cannot preview the cell.
        /// </summary>
        public bool SetInputFormula(Range range)
        {
            string formula = range.Formula.ToString();
            _Formula.Text = formula;
            // Hotwords are set only when the formula holds two or more distribution calls, so a
            // cell with a single distribution has nothing clickable.
            List<System.Drawing.Point> Distributions = DistributionParser.FindDistPositionPoints(formula);
            if (Distributions.Count > 1)
            {
                _Formula.SetHotwords(Distributions);
            }
            else
            {
                _Formula.ClearHotwords();
            }
            // External A1 address, including workbook and sheet, with absolute row and column.
            _strRange = range.Address[true, true, XlReferenceStyle.xlA1, true, Type.Missing];
            _nRow = range.Row;
            _nCol = range.Column;
            if (!SetInputFormula(range, 0))
            {
                _Formula.Text = "";
                _strRange = "";
                _Formula.ClearHotwords();
                return false;
            }
            return true;
        }

        private bool SetInputFormula(Range range, int nDistIndex)
        {
            return _previewChartControl.SetInputFormula(range, nDistIndex);
        }

        /// <summary>
        /// Loads an output cell evaluated against the given problem. The row and column are
        /// recorded before the chart is asked. On success the label shows the chart's formula
        /// preview, cut to its first 30 characters, so a 45-character preview shows characters 0 to
        /// 29.
        /// </summary>
        public bool SetOutputFormula(Range range, RSE.Problem p)
        {
            _nRow = range.Row;
            _nCol = range.Column;

            if (!_previewChartControl.SetOutputFormula(range, p))
            {
                _Formula.Text = "";
                _strRange = "";
                _Formula.ClearHotwords();
                return false;
            }

            _Formula.Text = _previewChartControl.FormulaPreview;
            _Formula.ClearHotwords();
            if (_Formula.Text.Length > 30)
            {
                _Formula.Text = _Formula.Text.Substring(0,30);
            }
            _strRange = range.Address[true, true, XlReferenceStyle.xlA1, true, Type.Missing];
            return true;
        }

        /// <summary>
        /// Same flow as the overload above, but without a problem; on failure the label and its
        /// hotwords are cleared.
        /// </summary>
        public bool SetOutputFormula(Range range)
        {
            _nRow = range.Row;
            _nCol = range.Column;

            if (!_previewChartControl.SetOutputFormula(range))
            {
                _Formula.Text = "";
                _Formula.ClearHotwords();
                return false;
            }

            _Formula.Text = _previewChartControl.FormulaPreview;
            _Formula.ClearHotwords();
            if (_Formula.Text.Length > 30)
            {
                _Formula.Text = _Formula.Text.Substring(0,30);
            }
            _strRange = range.Address[true, true, XlReferenceStyle.xlA1, true, Type.Missing];
            return true;
        }

        public bool IsInput { get { return _previewChartControl.PreviewType == PreviewType.Input; } }

        public bool IsOutput { get { return _previewChartControl.PreviewType == PreviewType.Output; } }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);

            // Forgetting the cell on hide makes IsTheSame report false for every cell until the
            // next load.
            if (!Visible)
            {
                _nRow = _nCol = -1;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            // The oval border's layout is recalculated on load and on every resize, before the
            // base handlers run and before the next paint calls DrawBorder.
            _xpOval.RecalcLayout();
            base.OnLoad(e);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            _xpOval.RecalcLayout();
            base.OnSizeChanged(e);
        }
        
        /// <summary>
        /// Paints, in this order: a vertical gradient over the whole client area, the oval border,
        /// and a two-pixel divider just below the formula label (a blue line, then a white line),
        /// inset 4 pixels from each side.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            System.Drawing.Rectangle bounds = ClientRectangle;

            using(Brush br=new LinearGradientBrush(bounds, _crBackStart, _crBackEnd, LinearGradientMode.Vertical))
            {
                e.Graphics.FillRectangle(br, bounds);
            }

            _xpOval.DrawBorder(e.Graphics);

            int y = _Formula.Bottom + 1;

            using(Pen pen=new Pen(_crDividerStart))
            {
                e.Graphics.DrawLine(pen, 4, y, Width-4, y);
            }

            using(Pen pen=new Pen(_crDividerEnd))
            {
                e.Graphics.DrawLine(pen, 4, y+1, Width-4, y+1);
            }
        }

        /// <summary>
        /// Opens the full chart for the loaded cell. Inputs pass the address and the selected
        /// hotword index so the chosen distribution opens; outputs pass only the address; for any
        /// other preview type the click does nothing.
        /// </summary>
        private void btnShow_Click(object sender, EventArgs e)
        {
            if (_previewChartControl.PreviewType == PreviewType.Input)
            {
                ThisInterface.ShowPrevInp(_strRange, _Formula.SelectedIndex);
            }
            else if (_previewChartControl.PreviewType == PreviewType.Output)
            {
                ThisInterface.ShowPrevOut(_strRange);
            }
        }

        /// <summary>
        /// Disposes the designer components; the base Form disposes the child controls.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._Formula = new RiskSolver.UI.HyperTextlabel();
            this.btnShow = new System.Windows.Forms.Button();
            this._previewChartControl = new RiskSolver.UI.PreviewChartControl();
            this.SuspendLayout();
            //
            // _Formula
            //
            this._Formula.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._Formula.BackColor = System.Drawing.Color.Transparent;
            this._Formula.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this._Formula.ForeColor = System.Drawing.Color.DimGray;
            this._Formula.Location = new System.Drawing.Point(5, 9);
            this._Formula.Name = "_Formula";
            this._Formula.Size = new System.Drawing.Size(144, 17);
            this._Formula.TabIndex = 1;
            this._Formula.Text = "PsiNormal()";
            //
            // btnShow
            //
            this.btnShow.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnShow.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.btnShow.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnShow.FlatAppearance.BorderSize = 0;
            this.btnShow.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
            this.btnShow.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.btnShow.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.btnShow.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.btnShow.Location = new System.Drawing.Point(105, 1);
            this.btnShow.Name = "btnShow";
            this.btnShow.Size = new System.Drawing.Size(71, 26);
            this.btnShow.TabIndex = 2;
            this.btnShow.Text = "Click here to open full chart";
            this.btnShow.UseVisualStyleBackColor = false;
            this.btnShow.Click += new System.EventHandler(this.btnShow_Click);
            //
            // _previewChartControl
            //
            this._previewChartControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._previewChartControl.BackColor = System.Drawing.Color.Transparent;
            this._previewChartControl.Location = new System.Drawing.Point(6, 29);
            this._previewChartControl.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this._previewChartControl.Name = "_previewChartControl";
            this._previewChartControl.Series = null;
            this._previewChartControl.Size = new System.Drawing.Size(167, 89);
            this._previewChartControl.TabIndex = 0;
            this._previewChartControl.TabStop = false;
            //
            // frmSimModelPreview
            //
            this.BackColor = System.Drawing.SystemColors.InactiveCaptionText;
            this.ClientSize = new System.Drawing.Size(177, 122);
            this.Controls.Add(this.btnShow);
            this.Controls.Add(this._Formula);
            this.Controls.Add(this._previewChartControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmSimModelPreview";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.TopMost = true;
            this.ResumeLayout(false);
        }
        #endregion


        #region Variables
        private System.ComponentModel.IContainer components;
#endregion Variables
        private PreviewChartControl _previewChartControl;
        private HyperTextlabel _Formula;
        private System.Windows.Forms.Button btnShow;
    }
}
