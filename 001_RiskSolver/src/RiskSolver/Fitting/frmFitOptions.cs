/*
 * A modal dialog that collects fitting options and sample data, fits distributions to that data
 * and then hands the ranked results to a results viewer. Only one instance is live at a time: each
 * new dialog force-closes the previous one through the static _This. DoTheFit is the main path. It
 * reads the metalog inputs from ucMeta, gets the sample from ucFitOpt's range or from trials
 * stored by FitOutput, fits through DoFitting and passes the sorted collection to ShowFittingForm.
 * Closing always notifies the IFitConsumer once and then clears it, so it cannot be notified
 * again.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Collections.Generic;
using RiskSolver.RSE;
using Range = Microsoft.Office.Interop.Excel.Range;

namespace RiskSolver.Fitting
{
    internal class frmFitOptions : UI.TeldazoForm
    {
        /// <summary>
        /// The live dialog, or null when none is open. It is set in the constructor and cleared by
        /// OnClosed and Cleanup, but only by the instance it points to.
        /// </summary>
        public static frmFitOptions _This = null;

        /// <summary>
        /// Chooses which families DoFitting runs: classic fits through AutoFitAll, metalog fits
        /// through FitMetalogDistAll, or both merged into one collection.
        /// </summary>
        public enum DistType
        {
            All = 0,
            ClassicOnly = 1,
            MetalogOnly = 2
        }

        private const int FREQ_BINS = 51;

        private IFitConsumer _fitConsumer;
        /// <summary>
        /// When true, _sd holds trials supplied by FitOutput, and DoTheFit does not read them again
        /// from a worksheet range.
        /// </summary>
        private bool _fitOutput;
        internal bool _bDiscrete;
        internal bool _bEnableXLMainWnd;
        /// <summary>
        /// Sample values shared by DoTheFit, DoFitting and ShowFittingForm. They are either read
        /// from the range or set by FitOutput.
        /// </summary>
        private double[] _sd;
        public bool _bShowFitOptsButton = true;
        public Microsoft.Office.Interop.Excel.Window _wndAct;
        public Microsoft.Office.Interop.Excel.Workbook _wkbAct;
        internal DistType _fitType;

        /// <summary>
        /// Bit values tested against the parsed boundsFlags, with one metalog fit run for each bit
        /// that is set. For example, "272" parses to 272 = 256 + 16, which runs both the
        /// upper-bounded and the lower-bounded fits.
        /// </summary>
        internal static readonly int UNBOUNDED = 1;
        internal static readonly int LOWER = 16;
        internal static readonly int UPPER = 256;
        internal static readonly int FIXED = 4096;

        /// <summary>
        /// Parsed as a decimal integer in DoFitting. The default "0000" parses to 0, so no metalog
        /// fit runs until the flags are changed.
        /// </summary>
        internal string boundsFlags = "0000";
        /// <summary>
        /// Accumulated Ctrl+wheel zoom relative to the initial size. It is kept at 1.0 or more.
        /// </summary>
        private double _zoomFactor = 1.0;

        private IContainer components;
        public ucFitOptions ucFitOpt;
        public ucMetalog ucMeta;
        private System.Windows.Forms.Button cmdOK;
        private System.Windows.Forms.Button cmdCancel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button button1;

        /// <summary>
        /// Sorting starts at AIC. On Excel version 15 and later, the active window and workbook are
        /// captured when the dialog is built. Any dialog already open is force-closed before this
        /// one becomes _This.
        /// </summary>
        protected frmFitOptions()
        {
            InitializeComponent();
            if (!DesignMode)
            {
                ucFitOpt.SortType = DistFit_SortType.AIC;

                _wndAct = Global.ExcelVersion >= 15 ? Global.Application.ActiveWindow : null;
                _wkbAct = Global.ExcelVersion >= 15 ? Global.Application.ActiveWorkbook : null;
            }
            ucFitOpt.refEditData.ModalState = Teldazo.UI.RECModalState.Idle;
            if (_This != null)
                _This.ForceClose();
            _This = this;
            this.MouseWheel += Form_MouseWheel;
        }

        private void Form_MouseWheel(object sender, MouseEventArgs e)
        {
            // Each wheel notch scales the form by 1.1 or by 1/1.1. The factor is clamped at 1.0,
            // so wheeling down at the initial size does nothing. From 1.21, one notch down gives
            // 1.1 and the form shrinks by 1/1.1.
            if (ModifierKeys == Keys.Control)
            {
                var scaleFactor = e.Delta > 0 ? 1.1f : 1.0f / 1.1f;
                double oldZoom = _zoomFactor;
                _zoomFactor *= scaleFactor;
                _zoomFactor = Math.Max(1.0, _zoomFactor);
                if (_zoomFactor != oldZoom)
                {
                    scaleFactor = (float)(_zoomFactor / oldZoom);
                    SuspendLayout();
                    // Scale resizes the bounds of the controls but not their fonts, so ResizeFonts
                    // applies the same step to the text.
                    Scale(new SizeF(scaleFactor, scaleFactor));
                    ResizeFonts(this, scaleFactor);
                    ResumeLayout();
                }
            }
        }

        /// <summary>
        /// Walks the whole control tree recursively and builds each font again at the scaled size.
        /// Combo boxes also get a wider drop-down list, so that their items still fit.
        /// </summary>
        void ResizeFonts(Control control, float scaleFactor)
        {
            foreach (Control c in control.Controls)
            {
                if (c is TextBox || c is Label || c is Button || c is GroupBox || c is TabControl || c is SolverServers.SolverServersControl ||
                    c is ToolStrip || c is Teldazo.UI.MultiselectionTree || c is TreeView || c is ListView)
                {
                    c.Font = new Font(c.Font.FontFamily, c.Font.Size * scaleFactor, c.Font.Style);
                }
                else if (c is ComboBox cb)
                {
                    cb.Font = new Font(cb.Font.FontFamily, cb.Font.Size * scaleFactor, cb.Font.Style);
                    cb.DropDownWidth = (int)(cb.DropDownWidth * scaleFactor);
                }
                if (c.Controls.Count > 0)
                    ResizeFonts(c, scaleFactor);
            }
        }

        /// <summary>
        /// Main entry point. The parameterless constructor runs first, so the singleton and the
        /// defaults are set before the consumer and the discrete flag are stored.
        /// </summary>
        public frmFitOptions(IFitConsumer fitConsumer, bool bDiscrete)
            : this()
        {
            _fitConsumer = fitConsumer;
            _bDiscrete = bDiscrete;
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            // StopMenu stays true for as long as the window handle exists. It is reset when the
            // handle is destroyed.
            Global.ResourceLocator.StopMenu = true;
            base.OnHandleCreated(e);
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            Global.ResourceLocator.StopMenu = false;
            // The Excel main window is enabled again only if the caller set _bEnableXLMainWnd
            // before the handle was destroyed.
            if (_bEnableXLMainWnd)
                Global.ResourceLocator.EnableXLMainWnd(true);
            base.OnHandleDestroyed(e);
        }



        /// <summary>
        /// Cleanup covers the case where Close did not reach OnClosed. Because both of them null
        /// _fitConsumer, OnFitClosed is called at most once.
        /// </summary>
        public void ForceClose()
        {
            Close();
            Cleanup();
        }

        public static bool IsActive => _This != null;

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void frmFitUV_Load(object sender, EventArgs e)
        {
            // Fills the options panel from the current Excel selection as an absolute A1 external
            // address. Inverting _bDiscrete means the panel is told whether the data is
            // continuous.
            try
            {
                ucFitOpt.ShowData(Global.ResourceLocator.GetRangeName(((Range)Global.Application.Selection).Address[true, true, Microsoft.Office.Interop.Excel.XlReferenceStyle.xlA1, true, Type.Missing]), !_bDiscrete, 0.90, true);
            }
            catch
            {
                // If the selection is not a Range, or it cannot be read, the dialog cancels itself
                // while it loads.
                DialogResult = DialogResult.Cancel;
                Close();
            }
        }


        protected override void OnVisibleChanged(EventArgs e)
        {
            if (Visible)
                ucFitOpt.refEditData.Focus();
            base.OnVisibleChanged(e);
        }

        /// <summary>
        /// Steps run in a fixed order: probabilities, lower bound, upper bound, number of terms,
        /// then the sample. The first invalid input shows its message and stops the fit. Empty
        /// bound fields stay NaN, which means that side is unbounded. An empty number-of-terms
        /// field keeps the default of 3.
        /// </summary>
        public void DoTheFit()
        {
            Cursor = Cursors.WaitCursor;
            double[] probs = null;
            int rank = 3;
            double lb = double.NaN, ub = double.NaN;
            double ubmax = Double.PositiveInfinity;
            double lbmin = Double.NegativeInfinity;
            try
            {
                // An optional range of cumulative probabilities. It is read with the same
                // flattening as the sample, so its cell count can be compared with the sample's
                // later.
                if (ucMeta.refEditY.Text != "")
                    probs = GetSampleData(ucMeta.refEditY.Text);
            }
            catch
            {
                Global.ShowError("The cumulative probability range is not valid.", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            try
            {
                if (ucMeta.refEditLB.Text != "")
                {
                    // Each bound field accepts either a literal number or a cell reference. If the
                    // text does not parse, it is looked up as a range, and the value of the first
                    // cell is used.
                    if (!double.TryParse(ucMeta.refEditLB.Text, out lb))
                    {
                        Range rg = Global.Application.Range[ucMeta.refEditLB.Text, Type.Missing];
                        object val = rg.Cells[1].Value2;
                        if (val != null)
                        {
                            if (val is double)
                                lb = (double)val;
                            else
                                lb = double.Parse(val.ToString());
                        }
                    }
                    if (lb >= ubmax)
                    {
                        Global.ShowError("The lower bound must be less than all the percentile data.", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    }
                }
            }
            catch
            {
                Global.ShowError("The lower bound is not a valid number.", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            try
            {
                if (ucMeta.refEditUB.Text != "")
                {
                    if (!double.TryParse(ucMeta.refEditUB.Text, out ub))
                    {
                        Range rg = Global.Application.Range[ucMeta.refEditUB.Text, Type.Missing];
                        object val = rg.Cells[1].Value2;
                        if (val != null)
                        {
                            if (val is double)
                                ub = (double)val;
                            else
                                ub = double.Parse(val.ToString());
                        }
                    }
                    if (ub <= lbmin)
                    {
                        Global.ShowError("The upper bound must be greater than all the percentile data.", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    }
                }
            }
            catch
            {
                Global.ShowError("The upper bound is not a valid number.", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            try
            {
                if (ucMeta.refEditRank.Text != "")
                {
                    // A cell value of 3.7 is truncated to 3 by the cast. Literal text such as
                    // "3.5" fails TryParse, is treated as a range address, and reaches the "not
                    // valid" message when that lookup throws.
                    if (!int.TryParse(ucMeta.refEditRank.Text, out rank))
                    {
                        Range rg = Global.Application.Range[ucMeta.refEditRank.Text, Type.Missing];
                        object val = rg.Cells[1].Value2;
                        if (val != null)
                        {
                            if (val is double)
                                rank = (int)((double)val);
                            else
                                rank = int.Parse(val.ToString());
                        }
                    }
                    if (rank < 2 || rank > 16)
                    {
                        Global.ShowError("Enter from 2 to 16 terms.", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    }
                }
            }
            catch
            {
                Global.ShowError("The number of terms is not valid.\n\nEnter a whole number from 2 to 16.", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            if (!_fitOutput)
            {
                // GetSampleData returns null when the data cannot be read and an empty array when
                // the cells are blank. These two cases get different messages.
                _sd = GetSampleData(ucFitOpt.Range);
                if (_sd == null)
                {
                    Global.Box(Global.ExcelMainWindow, "The sample data could not be read.\n\nThe range may not be valid, or it may contain errors or non-numeric data. Fix it and try again.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                    return;
                }
                if (_sd.Length == 0)
                {
                    Global.Box(Global.ExcelMainWindow, "There is no data to fit.\n\nThe cells of the range are empty. Select a range with numbers and try again.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    return;
                }
                // Probabilities are paired with sample values by position, so the two counts must
                // match.
                if (probs != null && _sd.Length != probs.Length)
                {
                    Global.Box(Global.ExcelMainWindow, "The probabilities and the data must have the same number of cells.\n\nFix the ranges and try again.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    return;
                }
            }
            else
            {
                if (_sd == null)
                {
                    Global.Box(Global.ExcelMainWindow, "There is no sample data to fit.\n\nAll the trials may have resulted in error values.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                    return;
                }
            }
            Global.ResourceLocator.TrackEvent("DistributionFitting", _sd.Length.ToString());
            DistributionCollection distCol = DoFitting(_sd, probs, rank, lb, ub, _fitType);
            Cursor = Cursors.Arrow;
            // DoFitting returns null after it has already shown its own message, so nothing more
            // is done here.
            if (distCol != null)
            {
                DialogResult res = ShowFittingForm(distCol);
                if (res == DialogResult.Cancel)
                {
                    DialogResult = DialogResult.Cancel;
                    return;
                }
                // On Retry the dialog becomes visible again and its result is reset to None, so it
                // stays open for another fit.
                if (res == DialogResult.Retry)
                {
                    Visible = true;
                    Activate();
                    DialogResult = DialogResult.None;
                }
                else
                    DialogResult = DialogResult.OK;
            }
        }

        private void cmdOK_Click(object sender, EventArgs e)
        {
            DoTheFit();
        }

        /// <summary>
        /// Classic fits and then each requested metalog bound variant are merged into one
        /// collection, which is sorted by the chosen criterion. Lower and upper bounds are passed
        /// only to the variants that use them; the others get NaN. On no fit or too small a sample,
        /// the consumer is notified and null is returned. Any exception is shown to the user and
        /// also gives null.
        /// </summary>
        private DistributionCollection DoFitting(double[] sd, double[] probs, int rank, double lb, double ub, DistType type)
        {
            Distribution dist = new Distribution();
            bool bCont = ucFitOpt.SampleDataIsContnuous;
            Globals.FittingMethod fitMethod = ucFitOpt.FitMethod;
            double siglev = ucFitOpt.SigLevel;
            _sd = sd;
            try
            {
                // The sample is given to the Distribution object before the size check.
                dist.InitSample(sd, null, ucFitOpt.Sampletest);
                // At least two values are needed. A single value is rejected with the same message
                // that is used when nothing fits.
                if (sd.Length < 2)
                {
                    Global.Box(Global.ExcelMainWindow, "No distribution fits the sample data.\n\nTry a larger sample, or check the data for errors and text values.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                    _fitConsumer.OnFitClosed();
                    _fitConsumer = null;
                    return null;
                }
                DistributionCollection dc = null;
                if (type == DistType.All || type == DistType.ClassicOnly)
                    dc = dist.AutoFitAll(bCont, ucFitOpt.SortType, ucFitOpt.Shift);
                if (type == DistType.All || type == DistType.MetalogOnly)
                {
                    int boundsFlags2 = int.Parse(boundsFlags);
                    if ((boundsFlags2 & FIXED) == FIXED)
                    {
                        var dc2 = dist.FitMetalogDistAll(sd, probs, rank, lb, ub, bCont, ucFitOpt.SortType, ucFitOpt.Shift, ucFitOpt.Sampletest);
                        if (dc == null) dc = dc2;
                        else dc.Merge(dc2);
                    }
                    if ((boundsFlags2 & UPPER) == UPPER)
                    {
                        var dc2 = dist.FitMetalogDistAll(sd, probs, rank, double.NaN, ub, bCont, ucFitOpt.SortType, ucFitOpt.Shift, ucFitOpt.Sampletest);
                        if (dc == null) dc = dc2;
                        else dc.Merge(dc2);
                    }
                    if ((boundsFlags2 & LOWER) == LOWER)
                    {
                        var dc2 = dist.FitMetalogDistAll(sd, probs, rank, lb, double.NaN, bCont, ucFitOpt.SortType, ucFitOpt.Shift, ucFitOpt.Sampletest);
                        if (dc == null) dc = dc2;
                        else dc.Merge(dc2);
                    }
                    if ((boundsFlags2 & UNBOUNDED) == UNBOUNDED)
                    {
                        var dc2 = dist.FitMetalogDistAll(sd, probs, rank, double.NaN, double.NaN, bCont, ucFitOpt.SortType, ucFitOpt.Shift, ucFitOpt.Sampletest);
                        if (dc == null) dc = dc2;
                        else dc.Merge(dc2);
                    }
                }

                var count = dc.Count;
                if (count == 0)
                {
                    // The "no fit" message is shown only for the AutoFit method. The empty
                    // collection is still disposed and the consumer is still notified.
                    if (fitMethod == Globals.FittingMethod.AutoFit)
                        Global.Box(Global.ExcelMainWindow, "No distribution fits the sample data.\n\nTry a larger sample, or check the data for errors and text values.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                    dc.Dispose();
                    _fitConsumer.OnFitClosed();
                    _fitConsumer = null;
                    return null;
                }
                dc.Sort(ucFitOpt.SortType);
                return dc;
            }
            catch (Exception e)
            {
                Global.ShowError(e);
                return null;
            }
        }




        /// <summary>
        /// Hands the fits, the sample, the sort criterion, the bounds flags and the raw bound text
        /// to the results viewer. On success this dialog is hidden rather than closed and OK is
        /// returned. If the viewer cannot be shown, the result is Cancel.
        /// </summary>
        private DialogResult ShowFittingForm(DistributionCollection d)
        {
            if (!InOutWeb.FitResultsWeb.Show(this, d, _sd, ucFitOpt.SortType, _fitConsumer, boundsFlags, ucMeta.refEditLB.Text, ucMeta.refEditUB.Text))
            {
                Global.Box(Global.ExcelMainWindow, "The fit results could not be shown.", Text, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                return DialogResult.Cancel;
            }
            Visible = false;
            return DialogResult.OK;
        }

        public IFitConsumer FitConsumer => _fitConsumer;

        /// <summary>
        /// Flattens a Value2 result into arrDbl, recursing into arrays, which for a rank-2 array
        /// means row by row. Null and empty-string cells are skipped. Doubles and ints are added as
        /// numbers, and other values must parse as a double. It returns false on the first value
        /// that does not parse, for example "abc" or a Boolean's "True".
        /// </summary>
        [Obfuscation(Exclude = true)]
        private bool AddToArray(object val, ref List<double> arrDbl)
        {
            if (val == null || (val is string && ((string)val).Length == 0))
                return true;
            if (val is Array ar)
            {
                foreach (object v in ar)
                {
                    if (!AddToArray(v, ref arrDbl))
                        return false;
                }
            }
            else if (val is double)
                arrDbl.Add((double)val);
            else if (val is int)
                arrDbl.Add((int)val);
            else
            {
                var s = val.ToString();
                if (!double.TryParse(s, out var dbl))
                    return false;
                arrDbl.Add(dbl);
            }
            return true;
        }

        /// <summary>
        /// Reads every area of a possibly multi-area reference, in area order. It returns null if
        /// the address is invalid or any cell fails AddToArray. Blank cells give an empty array,
        /// not null.
        /// </summary>
        public double[] GetSampleData(string range)
        {
            try
            {
                List<double> arrDbl = new List<double>();
                Microsoft.Office.Interop.Excel.Range rg = Global.Application.Range[range, Type.Missing];
                for (int a = 1; a <= rg.Areas.Count; a++)
                {
                    if (!AddToArray(rg.Areas[a].Value2, ref arrDbl))
                        return null;
                }
                // Copies the list into an array with the index order kept, even though the loop
                // runs backwards.
                var result = new double[arrDbl.Count];
                for (int a = arrDbl.Count - 1; a >= 0; --a)
                {
                    result[a] = arrDbl[a];
                }
                return result;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Puts the dialog into simulation-output mode. The range box is locked to show outRef, and
        /// the trials become the sample that DoTheFit uses without reading any cells.
        /// </summary>
        public void FitOutput(string outRef, double[] allTrials)
        {
            _fitOutput = true;
            this.ucFitOpt.RefEditEnabled = false;
            this.ucFitOpt.Range = outRef;
            _sd = allTrials;
        }

        /// <summary>
        /// Clears the singleton only if it still refers to this dialog, then notifies the consumer
        /// once.
        /// </summary>
        private void Cleanup()
        {
            if (_This == this)
                _This = null;
            if (_fitConsumer != null)
            {
                _fitConsumer.OnFitClosed();
                _fitConsumer = null;
            }
        }

        /// <summary>
        /// Excel gets the focus back after the base close handling. The consumer is notified only
        /// if ForceClose or an earlier close has not already cleared it.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            if (_This == this)
                _This = null;
            base.OnClosed(e);
            Global.FocusExcel();
            if (_fitConsumer != null)
            {
                _fitConsumer.OnFitClosed();
                _fitConsumer = null;
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            Global.ResourceLocator.SolverHelp("Fitting_Distribution");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// ucFitOpt and ucMeta share one location, and ucMeta starts hidden. Fit and Cancel are the
        /// form's accept and cancel buttons, so Enter runs cmdOK_Click and Esc closes the dialog.
        /// </summary>
        private void InitializeComponent()
        {
            this.cmdOK = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.ucFitOpt = new RiskSolver.Fitting.ucFitOptions();
            this.ucMeta = new RiskSolver.Fitting.ucMetalog();
            this.SuspendLayout();
            // 
            // cmdOK
            // 
            this.cmdOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.cmdOK.Location = new System.Drawing.Point(40, 588);
            this.cmdOK.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new System.Drawing.Size(112, 35);
            this.cmdOK.TabIndex = 3;
            this.cmdOK.Text = "Fit";
            this.cmdOK.UseVisualStyleBackColor = true;
            this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(160, 588);
            this.cmdCancel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(112, 35);
            this.cmdCancel.TabIndex = 4;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.UseVisualStyleBackColor = true;
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(14, 19);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(149, 20);
            this.label1.TabIndex = 7;
            this.label1.Text = "Type of Distribution:";
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button1.Location = new System.Drawing.Point(280, 588);
            this.button1.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(112, 35);
            this.button1.TabIndex = 8;
            this.button1.Text = "Help";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // ucFitOpt
            // 
            this.ucFitOpt.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ucFitOpt.Location = new System.Drawing.Point(18, 106);
            this.ucFitOpt.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.ucFitOpt.Name = "ucFitOpt";
            this.ucFitOpt.Range = null;
            this.ucFitOpt.RefEditEnabled = true;
            this.ucFitOpt.Sampletest = true;
            this.ucFitOpt.Shift = false;
            this.ucFitOpt.Size = new System.Drawing.Size(369, 429);
            this.ucFitOpt.SortType = RiskSolver.RSE.DistFit_SortType.AIC;
            this.ucFitOpt.TabIndex = 2;
            // 
            // ucMeta
            // 
            this.ucMeta.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ucMeta.Location = new System.Drawing.Point(18, 106);
            this.ucMeta.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.ucMeta.Name = "ucMeta";
            this.ucMeta.Size = new System.Drawing.Size(369, 439);
            this.ucMeta.TabIndex = 2;
            this.ucMeta.Visible = false;
            // 
            // frmFitOptions
            // 
            this.AcceptButton = this.cmdOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(403, 637);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.ucFitOpt);
            this.Controls.Add(this.ucMeta);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmFitOptions";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Fit Options";
            this.Load += new System.EventHandler(this.frmFitUV_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
