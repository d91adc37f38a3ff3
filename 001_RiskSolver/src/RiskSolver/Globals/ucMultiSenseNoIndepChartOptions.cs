/*
 * Lets the user set a chart's title, Y-axis label and number format. It reads current values
 * through GetChartProp and reports each user edit through OnChartPropChange under a property key.
 * The shared _bInLoad flag is raised whenever the code itself sets control values, so every change
 * handler returns early and nothing is echoed back as an edit. Decimal places and the thousands
 * separator are enabled only while the General format is selected; SetControls applies this rule
 * after loading, and the format handler applies it after a user pick.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using RiskSolver.Validation;
using RiskSolver;
using RiskSolver.RSE;
using Teldazo.Controls;

namespace RiskSolver.Globals
{

    /// <summary>
    /// User control for chart options
    /// </summary>
    class ucMultiSenseNoIndepChartOptions : ucParamsBase
    {
        private System.Windows.Forms.GroupBox grbNumberFormat;
        public Teldazo.UI.ComboboxEx cboNumFormat;
        private System.Windows.Forms.Label label12;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private RequiredFieldValidator reqScaleMin;
        private RequiredFieldValidator reqScaleMax;
        public System.Windows.Forms.NumericUpDown nudDecPlaces;
        public System.Windows.Forms.CheckBox chkThousandsSep;
        private System.Windows.Forms.Label lblDecPlaces;
        public System.Windows.Forms.TextBox txtChartTitle;
        public System.Windows.Forms.TextBox txtAxisTitle;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox grbAxisLabel;
        /// <summary>
        /// Stays false until the first immediate LoadParams, so non-immediate load requests before
        /// then are ignored.
        /// </summary>
        private bool _bFirstInit = false;

        public ucMultiSenseNoIndepChartOptions()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();
            if (!this.DesignMode)
            {
                _bInLoad = true;
            
                // Each entry's text becomes the item caption and the entry itself becomes the Tag,
                // which later code casts to SettingListItem to read its ID.
                ArrayList numList = NumberFormatDS.Data;
                for (int i = 0; i < numList.Count; i++)
                {
                    this.cboNumFormat.ItemsEx.Add(numList[i].ToString(), -1, numList[i]);
                }
                // Selecting the first item raises SelectedIndexChanged, but _bInLoad makes the
                // handler return without reporting a change.
                this.cboNumFormat.SelectedIndex = 0;
                SetControls();
                _bInLoad = false;
                reqScaleMin.InitialValue = Double.NegativeInfinity.ToString();
                reqScaleMax.InitialValue = Double.PositiveInfinity.ToString();
            }
        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ucMultiSenseIndepChartOptions));
            this.grbNumberFormat = new System.Windows.Forms.GroupBox();
            this.chkThousandsSep = new System.Windows.Forms.CheckBox();
            this.nudDecPlaces = new System.Windows.Forms.NumericUpDown();
            this.lblDecPlaces = new System.Windows.Forms.Label();
            this.cboNumFormat = new Teldazo.UI.ComboboxEx();
            this.label12 = new System.Windows.Forms.Label();
            this.reqScaleMin = new RiskSolver.Validation.RequiredFieldValidator();
            this.reqScaleMax = new RiskSolver.Validation.RequiredFieldValidator();
            this.txtChartTitle = new System.Windows.Forms.TextBox();
            this.txtAxisTitle = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.grbAxisLabel = new System.Windows.Forms.GroupBox();
            this.grbNumberFormat.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudDecPlaces)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.reqScaleMin)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.reqScaleMax)).BeginInit();
            this.grbAxisLabel.SuspendLayout();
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
            this.grbNumberFormat.Location = new System.Drawing.Point(8, 76);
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
            this.nudDecPlaces.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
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
            // reqScaleMin
            // 
            this.reqScaleMin.ErrorMessage = "A floating point value is required.";
            this.reqScaleMin.Icon = ((System.Drawing.Icon)(resources.GetObject("reqScaleMin.Icon")));
            this.reqScaleMin.InitialValue = "";
            // 
            // reqScaleMax
            // 
            this.reqScaleMax.ErrorMessage = "A floating point value is required.";
            this.reqScaleMax.Icon = ((System.Drawing.Icon)(resources.GetObject("reqScaleMax.Icon")));
            this.reqScaleMax.InitialValue = "";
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
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(1, 23);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(30, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "Title:";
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
            // grbAxisLabel
            // 
            this.grbAxisLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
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
            // ucMultiSenseIndepChartOptions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScroll = true;
            this.Controls.Add(this.grbNumberFormat);
            this.Controls.Add(this.grbAxisLabel);
            this.Name = "ucMultiSenseIndepChartOptions";
            this.Size = new System.Drawing.Size(195, 297);
            this.grbNumberFormat.ResumeLayout(false);
            this.grbNumberFormat.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudDecPlaces)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.reqScaleMin)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.reqScaleMax)).EndInit();
            this.grbAxisLabel.ResumeLayout(false);
            this.grbAxisLabel.PerformLayout();
            this.ResumeLayout(false);

        }


        #endregion

        private void cboAxisType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_bInLoad)
                return;
        }

        /// <summary>
        /// Searches from the last item back and selects the first one whose tag ID equals the enum
        /// value; if none matches, the current selection is kept.
        /// </summary>
        void SelectNumFormat(NumberFormat nf)
        {
            for (int i=cboNumFormat.ItemsEx.Count - 1; i>=0; i--)
            {
                if (((SettingListItem)cboNumFormat.ItemsEx[i].Tag).ID == (int)nf)
                {
                    this.cboNumFormat.SelectedIndex = i;
                    return;
                }
            }
        }

        public override void LoadParams(bool bImmediate)
        {
            // After _bFirstInit is set, every request reloads, immediate or not.
            if (!_bFirstInit && !bImmediate)
                return;
            // Raised so the handlers fired by the assignments below do not report the loaded
            // values back as changes.
            _bInLoad = true;

            this.txtChartTitle.Text = (string)GetChartProp("CAxLab");
            SelectNumFormat((NumberFormat)GetChartProp("CAxNFor"));
            // GetChartProp must return an int here; NumericUpDown rejects a value outside 0 to 30
            // with ArgumentOutOfRangeException.
            this.nudDecPlaces.Value = (int)GetChartProp("CAxDPla");
            this.chkThousandsSep.Checked = (bool)GetChartProp("CAxThS"); 
            this.txtAxisTitle.Text = (string)GetChartProp("CRAxLa");

            // The handlers returned early during loading, so the enabling rule has to be applied
            // here.
            SetControls();
            _bInLoad = false;
            _bFirstInit = true;
        }

        private void cboNumFormat_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_bInLoad)
                return;
            // Choosing General enables the decimal and separator controls; any other format, or no
            // selection, disables them.
            this.chkThousandsSep.Enabled =
                nudDecPlaces.Enabled = this.lblDecPlaces.Enabled
                = this.cboNumFormat.SelectedIndex < 0 ? false
                : ((SettingListItem)this.cboNumFormat.ItemsEx[this.cboNumFormat.SelectedIndex].Tag).ID == (int)NumberFormat.General;

            // Sends the chosen format as the NumberFormat enum value cast from the item's ID.
            OnChartPropChange(new ChartPropChangeData("CAxNFor", 
                (NumberFormat)((SettingListItem)this.cboNumFormat.ItemsEx[this.cboNumFormat.SelectedIndex].Tag).ID));
        }

        private void chkThousandsSep_CheckedChanged(object sender, EventArgs e)
        {
            if (_bInLoad)
                return;
            OnChartPropChange(new ChartPropChangeData("CAxThS", chkThousandsSep.Checked));
        }

        private void nudDecPlaces_ValueChanged(object sender, EventArgs e)
        {
            if (_bInLoad)
                return;
            OnChartPropChange(new ChartPropChangeData("CAxDPla", (int)nudDecPlaces.Value));
        }

        /// <summary>
        /// Applies the same rule as the format handler, for use while loading, when that handler is
        /// suppressed.
        /// </summary>
        private void SetControls()
        {
            this.chkThousandsSep.Enabled =
                nudDecPlaces.Enabled = this.lblDecPlaces.Enabled
                = this.cboNumFormat.SelectedIndex < 0 ? false
                : ((SettingListItem)this.cboNumFormat.ItemsEx[this.cboNumFormat.SelectedIndex].Tag).ID == (int)NumberFormat.General;
        }

        private void txtAxisLabel_TextChanged(object sender, EventArgs e)
        {
            if (_bInLoad)
                return;
            
            // Reports every edit as a change, so the axis label follows the user's typing.
            OnChartPropChange(new ChartPropChangeData("CAxLab", this.txtChartTitle.Text));
        }

        private void txtScaleMin_Validated(object sender, EventArgs e)
        {
        }

        private void txtScaleMax_Validated(object sender, EventArgs e)
        {
        }

        private void txtRightAxis_TextChanged(object sender, EventArgs e)
        {
            if (_bInLoad)
                return;            
            // Reports the Y-axis label on every edit, in the same way as the title box.
            OnChartPropChange(new ChartPropChangeData("CRAxLa", this.txtAxisTitle.Text));
        }

        private void chkFixYValues_CheckedChanged(object sender, EventArgs e)
        {
        }
    }
}
