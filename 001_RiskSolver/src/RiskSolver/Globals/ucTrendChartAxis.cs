/*
 * Windows Forms panel for a trend chart's titles, vertical scale and number format. It reads its
 * values through GetChartProp in LoadParams and reports each user edit through OnChartPropChange
 * as a ChartPropChangeData holding a short key and the new value. Control events go through the
 * _bInLoad flag, which is set while code fills the controls, so that loading raises no change
 * notices. SetControls turns the scale fields and the number-format fields on or off to match the
 * radio buttons and the selected format.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using RiskSolver.Validation;
using Teldazo.UI;

namespace RiskSolver.Globals
{
    /// <summary>
    /// Panel built on ucParamsBase; it relies on that base for GetChartProp, OnChartPropChange and
    /// the _bInLoad flag.
    /// </summary>
    internal class ucTrendChartAxis : ucParamsBase
    {
        private System.Windows.Forms.GroupBox grbNumberFormat;
        public Teldazo.UI.ComboboxEx cboNumFormat;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.GroupBox grbScale;
        private System.Windows.Forms.GroupBox grbAxisLabel;
        public System.Windows.Forms.TextBox txtChartTitle;
        private System.ComponentModel.IContainer components;
        public System.Windows.Forms.TextBox txtScaleMax;
        public System.Windows.Forms.TextBox txtScaleMin;
        private RiskSolver.Validation.RequiredFieldValidator reqScaleMin;
        private RiskSolver.Validation.RequiredFieldValidator reqScaleMax;
        public System.Windows.Forms.NumericUpDown nudDecPlaces;
        public System.Windows.Forms.CheckBox chkThousandsSep;
        private System.Windows.Forms.Label lblMax;
        private System.Windows.Forms.Label lblMin;
        private System.Windows.Forms.Label lblDecPlaces;
        /// <summary>
        /// Stays false until one immediate LoadParams has run; until then, non-immediate loads are
        /// ignored.
        /// </summary>
        private bool _bFirstInit = false;
        public System.Windows.Forms.TextBox txtAxisTitle;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        public System.Windows.Forms.RadioButton rbManual;
        public System.Windows.Forms.RadioButton rbAuto;
        public System.Windows.Forms.CheckBox chkFixYValues;
        // --------------------------------------------------------------------------------------------

        public ucTrendChartAxis()
        {
            InitializeComponent();
            if (!DesignMode)
            {
                // Raised so that setting SelectedIndex below does not send a format change through
                // cboNumFormat_SelectedIndexChanged.
                _bInLoad = true;

                ArrayList a = NumberFormatDS.Data;
                for (int i = 0; i < a.Count; i++)
                {
                    // Each entry shows the item's ToString text with image index -1 and keeps the
                    // item itself as Tag, which SelectNumFormat and the format handlers later cast
                    // to SettingListItem.
                    cboNumFormat.ItemsEx.Add(a[i].ToString(), -1, a[i]);
                }
                cboNumFormat.SelectedIndex = 0;

                // Replaces the empty initial values set in InitializeComponent with the string
                // forms of the two infinities, matching the boxes' starting texts.
                reqScaleMin.InitialValue = double.NegativeInfinity.ToString();
                reqScaleMax.InitialValue = double.PositiveInfinity.ToString();

                // Sets the initial enabled states, since the handlers that normally do this stay
                // silent while _bInLoad is set.
                SetControls();

                _bInLoad = false;
            }

        }
        // --------------------------------------------------------------------------------------------

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        // --------------------------------------------------------------------------------------------

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ucChartAxis));
            this.grbNumberFormat = new System.Windows.Forms.GroupBox();
            this.chkThousandsSep = new System.Windows.Forms.CheckBox();
            this.nudDecPlaces = new System.Windows.Forms.NumericUpDown();
            this.lblDecPlaces = new System.Windows.Forms.Label();
            this.cboNumFormat = new Teldazo.UI.ComboboxEx();
            this.label12 = new System.Windows.Forms.Label();
            this.grbScale = new System.Windows.Forms.GroupBox();
            this.rbManual = new System.Windows.Forms.RadioButton();
            this.rbAuto = new System.Windows.Forms.RadioButton();
            this.chkFixYValues = new System.Windows.Forms.CheckBox();
            this.txtScaleMax = new System.Windows.Forms.TextBox();
            this.txtScaleMin = new System.Windows.Forms.TextBox();
            this.lblMax = new System.Windows.Forms.Label();
            this.lblMin = new System.Windows.Forms.Label();
            this.grbAxisLabel = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.txtAxisTitle = new System.Windows.Forms.TextBox();
            this.txtChartTitle = new System.Windows.Forms.TextBox();
            this.reqScaleMin = new RiskSolver.Validation.RequiredFieldValidator();
            this.reqScaleMax = new RiskSolver.Validation.RequiredFieldValidator();
            this.grbNumberFormat.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudDecPlaces)).BeginInit();
            this.grbScale.SuspendLayout();
            this.grbAxisLabel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.reqScaleMin)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.reqScaleMax)).BeginInit();
            this.SuspendLayout();
            // 
            // grbNumberFormat
            // 
            this.grbNumberFormat.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.grbNumberFormat.Controls.Add(this.chkThousandsSep);
            this.grbNumberFormat.Controls.Add(this.nudDecPlaces);
            this.grbNumberFormat.Controls.Add(this.lblDecPlaces);
            this.grbNumberFormat.Controls.Add(this.cboNumFormat);
            this.grbNumberFormat.Controls.Add(this.label12);
            this.grbNumberFormat.Location = new System.Drawing.Point(8, 203);
            this.grbNumberFormat.Name = "grbNumberFormat";
            this.grbNumberFormat.Size = new System.Drawing.Size(181, 84);
            this.grbNumberFormat.TabIndex = 2;
            this.grbNumberFormat.TabStop = false;
            this.grbNumberFormat.Text = "Number format";
            // 
            // chkThousandsSep
            // 
            this.chkThousandsSep.Location = new System.Drawing.Point(6, 59);
            this.chkThousandsSep.Name = "chkThousandsSep";
            this.chkThousandsSep.Size = new System.Drawing.Size(142, 17);
            this.chkThousandsSep.TabIndex = 4;
            this.chkThousandsSep.Text = "Thousands separator";
            this.chkThousandsSep.CheckedChanged += new System.EventHandler(this.chkThousandsSep_CheckedChanged);
            // 
            // nudDecPlaces
            // 
            this.nudDecPlaces.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.nudDecPlaces.Location = new System.Drawing.Point(130, 38);
            this.nudDecPlaces.Maximum = new decimal(new int[] {
            30,
            0,
            0,
            0});
            this.nudDecPlaces.Name = "nudDecPlaces";
            this.nudDecPlaces.Size = new System.Drawing.Size(45, 20);
            this.nudDecPlaces.TabIndex = 3;
            this.nudDecPlaces.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.nudDecPlaces.ValueChanged += new System.EventHandler(this.nudDecPlaces_ValueChanged);
            // 
            // lblDecPlaces
            // 
            this.lblDecPlaces.AutoSize = true;
            this.lblDecPlaces.Location = new System.Drawing.Point(3, 41);
            this.lblDecPlaces.Name = "lblDecPlaces";
            this.lblDecPlaces.Size = new System.Drawing.Size(82, 13);
            this.lblDecPlaces.TabIndex = 2;
            this.lblDecPlaces.Text = "Decimal places:";
            // 
            // cboNumFormat
            // 
            this.cboNumFormat.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cboNumFormat.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cboNumFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboNumFormat.ImageList = null;
            this.cboNumFormat.Location = new System.Drawing.Point(67, 13);
            this.cboNumFormat.Name = "cboNumFormat";
            this.cboNumFormat.Size = new System.Drawing.Size(108, 21);
            this.cboNumFormat.TabIndex = 1;
            this.cboNumFormat.SelectedIndexChanged += new System.EventHandler(this.cboNumFormat_SelectedIndexChanged);
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(3, 16);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(42, 13);
            this.label12.TabIndex = 0;
            this.label12.Text = "Format:";
            // 
            // grbScale
            // 
            this.grbScale.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.grbScale.Controls.Add(this.rbManual);
            this.grbScale.Controls.Add(this.rbAuto);
            this.grbScale.Controls.Add(this.chkFixYValues);
            this.grbScale.Controls.Add(this.txtScaleMax);
            this.grbScale.Controls.Add(this.txtScaleMin);
            this.grbScale.Controls.Add(this.lblMax);
            this.grbScale.Controls.Add(this.lblMin);
            this.grbScale.Location = new System.Drawing.Point(8, 76);
            this.grbScale.Name = "grbScale";
            this.grbScale.Size = new System.Drawing.Size(181, 121);
            this.grbScale.TabIndex = 1;
            this.grbScale.TabStop = false;
            this.grbScale.Text = "Vertical Scale";
            // 
            // rbManual
            // 
            this.rbManual.AutoSize = true;
            this.rbManual.Location = new System.Drawing.Point(90, 18);
            this.rbManual.Name = "rbManual";
            this.rbManual.Size = new System.Drawing.Size(60, 17);
            this.rbManual.TabIndex = 9;
            this.rbManual.Text = "Manual";
            this.rbManual.UseVisualStyleBackColor = true;
            this.rbManual.CheckedChanged += new System.EventHandler(this.cboAxisType_SelectedIndexChanged);
            // 
            // rbAuto
            // 
            this.rbAuto.AutoSize = true;
            this.rbAuto.Checked = true;
            this.rbAuto.Location = new System.Drawing.Point(8, 17);
            this.rbAuto.Name = "rbAuto";
            this.rbAuto.Size = new System.Drawing.Size(47, 17);
            this.rbAuto.TabIndex = 7;
            this.rbAuto.TabStop = true;
            this.rbAuto.Text = "Auto";
            this.rbAuto.UseVisualStyleBackColor = true;
            this.rbAuto.CheckedChanged += new System.EventHandler(this.cboAxisType_SelectedIndexChanged);
            // 
            // chkFixYValues
            // 
            this.chkFixYValues.Location = new System.Drawing.Point(8, 93);
            this.chkFixYValues.Name = "chkFixYValues";
            this.chkFixYValues.Size = new System.Drawing.Size(126, 15);
            this.chkFixYValues.TabIndex = 6;
            this.chkFixYValues.Text = "Fix to current values";
            this.chkFixYValues.CheckedChanged += new System.EventHandler(this.chkFixYValues_CheckedChanged);
            // 
            // txtScaleMax
            // 
            this.txtScaleMax.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtScaleMax.Enabled = false;
            this.txtScaleMax.Location = new System.Drawing.Point(40, 66);
            this.txtScaleMax.Name = "txtScaleMax";
            this.txtScaleMax.Size = new System.Drawing.Size(135, 20);
            this.txtScaleMax.TabIndex = 5;
            this.txtScaleMax.Text = "+Infinity";
            this.txtScaleMax.Validated += new System.EventHandler(this.txtScaleMax_Validated);
            // 
            // txtScaleMin
            // 
            this.txtScaleMin.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtScaleMin.Enabled = false;
            this.txtScaleMin.Location = new System.Drawing.Point(40, 40);
            this.txtScaleMin.Name = "txtScaleMin";
            this.txtScaleMin.Size = new System.Drawing.Size(135, 20);
            this.txtScaleMin.TabIndex = 3;
            this.txtScaleMin.Text = "-Infinity";
            this.txtScaleMin.Validated += new System.EventHandler(this.txtScaleMin_Validated);
            // 
            // lblMax
            // 
            this.lblMax.AutoSize = true;
            this.lblMax.Enabled = false;
            this.lblMax.Location = new System.Drawing.Point(4, 69);
            this.lblMax.Name = "lblMax";
            this.lblMax.Size = new System.Drawing.Size(30, 13);
            this.lblMax.TabIndex = 4;
            this.lblMax.Text = "Max:";
            // 
            // lblMin
            // 
            this.lblMin.AutoSize = true;
            this.lblMin.Enabled = false;
            this.lblMin.Location = new System.Drawing.Point(4, 43);
            this.lblMin.Name = "lblMin";
            this.lblMin.Size = new System.Drawing.Size(27, 13);
            this.lblMin.TabIndex = 2;
            this.lblMin.Text = "Min:";
            // 
            // grbAxisLabel
            // 
            this.grbAxisLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.grbAxisLabel.Controls.Add(this.label2);
            this.grbAxisLabel.Controls.Add(this.label1);
            this.grbAxisLabel.Controls.Add(this.txtAxisTitle);
            this.grbAxisLabel.Controls.Add(this.txtChartTitle);
            this.grbAxisLabel.Location = new System.Drawing.Point(8, 0);
            this.grbAxisLabel.Name = "grbAxisLabel";
            this.grbAxisLabel.Size = new System.Drawing.Size(181, 70);
            this.grbAxisLabel.TabIndex = 0;
            this.grbAxisLabel.TabStop = false;
            this.grbAxisLabel.Text = "Labels";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(1, 44);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(38, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Y-axis:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(1, 23);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(30, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "Title:";
            // 
            // txtAxisTitle
            // 
            this.txtAxisTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtAxisTitle.Location = new System.Drawing.Point(40, 41);
            this.txtAxisTitle.Name = "txtAxisTitle";
            this.txtAxisTitle.Size = new System.Drawing.Size(135, 20);
            this.txtAxisTitle.TabIndex = 2;
            this.txtAxisTitle.TextChanged += new System.EventHandler(this.txtRightAxis_TextChanged);
            // 
            // txtChartTitle
            // 
            this.txtChartTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtChartTitle.Location = new System.Drawing.Point(40, 20);
            this.txtChartTitle.Name = "txtChartTitle";
            this.txtChartTitle.Size = new System.Drawing.Size(135, 20);
            this.txtChartTitle.TabIndex = 1;
            this.txtChartTitle.TextChanged += new System.EventHandler(this.txtAxisLabel_TextChanged);
            // 
            // reqScaleMin
            // 
            this.reqScaleMin.ControlToValidate = this.txtScaleMin;
            this.reqScaleMin.ErrorMessage = "A floating point value is required.";
            this.reqScaleMin.Icon = ((System.Drawing.Icon)(resources.GetObject("reqScaleMin.Icon")));
            this.reqScaleMin.InitialValue = "";
            // 
            // reqScaleMax
            // 
            this.reqScaleMax.ControlToValidate = this.txtScaleMax;
            this.reqScaleMax.ErrorMessage = "A floating point value is required.";
            this.reqScaleMax.Icon = ((System.Drawing.Icon)(resources.GetObject("reqScaleMax.Icon")));
            this.reqScaleMax.InitialValue = "";
            // 
            // ucTrendChartAxis
            // 
            this.Dock = System.Windows.Forms.DockStyle.Fill;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScroll = true;
            this.Controls.Add(this.grbNumberFormat);
            this.Controls.Add(this.grbScale);
            this.Controls.Add(this.grbAxisLabel);
            this.Name = "ucChartAxis";
            this.grbNumberFormat.ResumeLayout(false);
            this.grbNumberFormat.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudDecPlaces)).EndInit();
            this.grbScale.ResumeLayout(false);
            this.grbScale.PerformLayout();
            this.grbAxisLabel.ResumeLayout(false);
            this.grbAxisLabel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.reqScaleMin)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.reqScaleMax)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
        // --------------------------------------------------------------------------------------------

        void cboAxisType_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Both radio buttons use this handler, so one switch raises it twice: once for the
            // button being cleared and once for the button being checked. Both calls report the
            // same rbAuto.Checked.
            if (_bInLoad) return;

            if (rbAuto.Checked)
            {
                txtScaleMax.Enabled = txtScaleMin.Enabled = false;
            }
            else
            {
                txtScaleMax.Enabled = txtScaleMin.Enabled = true;
                // The infinity texts are not parsed. If manual mode shows min 50 and max 10, the
                // range is reset to 0 and 1000.
                if (txtScaleMin.Text != "-Infinity" &&  txtScaleMax.Text != "+Infinity" && 
                    double.Parse(txtScaleMin.Text) >= double.Parse(txtScaleMax.Text))
                {
                    txtScaleMin.Text = (0d).ToString();
                    txtScaleMax.Text = (1000d).ToString();
                }
            }
            OnChartPropChange(new ChartPropChangeData("CAxScAu", rbAuto.Checked));
        }
        // --------------------------------------------------------------------------------------------

        void SelectNumFormat(NumberFormat nf)
        {
            // Walks the items backwards and selects the first item whose ID matches nf. If no ID
            // matches, the current selection is kept.
            for (int i = cboNumFormat.ItemsEx.Count - 1; i >= 0; i--)
            {
                if (((SettingListItem)cboNumFormat.ItemsEx[i].Tag).ID == (int)nf)
                {
                    cboNumFormat.SelectedIndex = i;
                    return;
                }
            }
        }
        // --------------------------------------------------------------------------------------------

        public override void LoadParams(bool bImmediate)
        {
            // An immediate call always loads.
            if (!_bFirstInit && !bImmediate) return;

            _bInLoad = true;
            // The direct casts need GetChartProp to return exactly these types, or an
            // InvalidCastException follows.
            txtChartTitle.Text = (string)GetChartProp("CAxLab");

            txtScaleMin.Text = GetChartProp("CAxScMi").ToString();
            txtScaleMax.Text = GetChartProp("CAxScMa").ToString();

            bool bAuto = (bool)GetChartProp("CAxScAu");
            rbAuto.Checked = bAuto;
            rbManual.Checked = !bAuto;
            chkFixYValues.Checked = (bool)GetChartProp("CAxFxSc");

            SelectNumFormat((NumberFormat)GetChartProp("CAxNFor"));
            // NumericUpDown accepts only 0 to 30 here; a stored value outside that range throws.
            nudDecPlaces.Value = (int)GetChartProp("CAxDPla");
            chkThousandsSep.Checked = (bool)GetChartProp("CAxThS");

            txtAxisTitle.Text = (string)GetChartProp("CRAxLa");

            // Needed because the suppressed handlers did not update the enabled states during
            // loading.
            SetControls();

            _bInLoad = false;
            _bFirstInit = true;
        }
        // --------------------------------------------------------------------------------------------

        private void cboNumFormat_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (_bInLoad) return;

            // Decimal places and thousands separator apply only when the selected item's ID is
            // NumberFormat.Number. With no selection, all three controls are turned off.
            if (cboNumFormat.SelectedIndex >= 0)
                lblDecPlaces.Enabled = nudDecPlaces.Enabled = chkThousandsSep.Enabled
                = ((SettingListItem)cboNumFormat.ItemsEx[cboNumFormat.SelectedIndex].Tag).ID == (int)NumberFormat.Number;
            else
                lblDecPlaces.Enabled = nudDecPlaces.Enabled = chkThousandsSep.Enabled = false;

            OnChartPropChange(new ChartPropChangeData("CAxNFor", (NumberFormat)((SettingListItem)cboNumFormat.ItemsEx[cboNumFormat.SelectedIndex].Tag).ID));
        }

        private void chkThousandsSep_CheckedChanged(object sender, System.EventArgs e)
        {
            if (_bInLoad) return;

            OnChartPropChange(new ChartPropChangeData("CAxThS", chkThousandsSep.Checked));
        }

        private void nudDecPlaces_ValueChanged(object sender, System.EventArgs e)
        {
            if (_bInLoad) return;

            // The decimal Value is sent as a whole number of places.
            OnChartPropChange(new ChartPropChangeData("CAxDPla", (int)nudDecPlaces.Value));
        }
        // --------------------------------------------------------------------------------------------

        private void SetControls()
        {
            // Manual mode turns on both labels and both range boxes; Auto mode turns them off.
            lblMin.Enabled = lblMax.Enabled = txtScaleMin.Enabled = txtScaleMax.Enabled = !rbAuto.Checked;

            lblMax.Text = "Max:";
            lblMin.Text = "Min:";

            // Follows the same rule as cboNumFormat_SelectedIndexChanged, but sends no change
            // notice.
            if (cboNumFormat.SelectedIndex >= 0)
                lblDecPlaces.Enabled = nudDecPlaces.Enabled = chkThousandsSep.Enabled
                    = ((SettingListItem)cboNumFormat.ItemsEx[cboNumFormat.SelectedIndex].Tag).ID == (int)NumberFormat.Number;
            else
                lblDecPlaces.Enabled = nudDecPlaces.Enabled = chkThousandsSep.Enabled = false;
        }
        // --------------------------------------------------------------------------------------------

        private void txtAxisLabel_TextChanged(object sender, System.EventArgs e)
        {
            if (_bInLoad) return;

            // Sent on every keystroke, so the axis label updates while the user types.
            OnChartPropChange(new ChartPropChangeData("CAxLab", txtChartTitle.Text));
        }
        // --------------------------------------------------------------------------------------------

        private void txtScaleMin_Validated(object sender, System.EventArgs e)
        {
            // Runs after focus leaves the box. If min is 500 and max is 100, a warning is shown,
            // yet 500 is still sent. If either text fails to parse, nothing is sent.
            try
            {
                if (!_bInLoad)
                {
                    double d = double.Parse(txtScaleMin.Text);
                    if (d >= double.Parse(txtScaleMax.Text))
                        Global.Box("The minimum must be less than the maximum.", Global.AppData.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    OnChartPropChange(new ChartPropChangeData("CAxScMi", d));
                }
            }
            catch
            {
                // Puts back the stored minimum so the box never keeps text that cannot be parsed.
                txtScaleMin.Text = GetChartProp("CAxScMi").ToString();
            }
        }

        private void txtScaleMax_Validated(object sender, System.EventArgs e)
        {
            try
            {
                if (!_bInLoad)
                {
                    // Mirrors the minimum handler: the ordering check only warns, and the parsed
                    // maximum is still sent.
                    double d = double.Parse(txtScaleMax.Text);
                    if (double.Parse(txtScaleMin.Text) >= d)
                        Global.Box("The maximum must be greater than the minimum.", Global.AppData.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    OnChartPropChange(new ChartPropChangeData("CAxScMa", d));
                }
            }
            catch
            {
                // Puts back the stored maximum after a parse failure in either box.
                txtScaleMax.Text = GetChartProp("CAxScMa").ToString();
            }
        }
        // --------------------------------------------------------------------------------------------

        private void txtRightAxis_TextChanged(object sender, System.EventArgs e)
        {
            if (_bInLoad) return;

            // The Y-axis label is sent on every keystroke, the same way as the axis label.
            OnChartPropChange(new ChartPropChangeData("CRAxLa", txtAxisTitle.Text));
        }

        private void chkFixYValues_CheckedChanged(object sender, EventArgs e)
        {
            if (_bInLoad) return;

            // Sends the fix-to-current-values flag each time the box is ticked or cleared outside
            // loading.
            OnChartPropChange(new ChartPropChangeData("CAxFxSc", chkFixYValues.Checked));
        }



        // --------------------------------------------------------------------------------------------
    }
}
