namespace RiskSolver.Globals
{
	using System;
    using System.Collections;
    using Teldazo.UI;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
    using RiskSolver.Validation;

    /// <summary>
    /// Summary description for ucChartAxis.
    /// </summary>
    internal class ucChartAxis : ucParamsBase
	{
        private GroupBox grbNumberFormat;
        public ComboboxEx cboNumFormat;
        private Label label12;
        private GroupBox grbScale;
        private GroupBox grbAxisLabel;
		public TextBox txtChartTitle;
        private System.ComponentModel.IContainer components = null;
		public TextBox txtScaleMax;
		public TextBox txtScaleMin;
		private RequiredFieldValidator reqScaleMin;
        private RequiredFieldValidator reqScaleMax;
        public NumericUpDown nudDecPlaces;
        public CheckBox chkThousandsSep;
        private Label lblMax;
        private Label lblMin;
        private Label lblDecPlaces;
        private bool _bFirstInit = false;
		public TextBox txtAxisTitle;
		private Label label2;
		private Label label1;
		public RadioButton rbManual;
		public RadioButton rbAuto;
		public CheckBox chkFixYValues;

        public ucChartAxis()
		{
            InitializeComponent();

            if (!DesignMode)
            {
                _bInLoad = true;

                ArrayList ds1 = NumberFormatDS.Data;
                for (int i = 0; i < ds1.Count; i++)
                    cboNumFormat.ItemsEx.Add(ds1[i].ToString(), -1, ds1[i]);
                cboNumFormat.SelectedIndex = 0;

                reqScaleMin.InitialValue = Double.NegativeInfinity.ToString();
                reqScaleMax.InitialValue = Double.PositiveInfinity.ToString();

                SetControls();

                _bInLoad = false;
            }
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
        protected override void Dispose(bool disposing)
		{
            if (disposing && (components != null))
				components.Dispose();
            base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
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
            this.grbNumberFormat.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grbNumberFormat.Controls.Add(this.chkThousandsSep);
            this.grbNumberFormat.Controls.Add(this.nudDecPlaces);
            this.grbNumberFormat.Controls.Add(this.lblDecPlaces);
            this.grbNumberFormat.Controls.Add(this.cboNumFormat);
            this.grbNumberFormat.Controls.Add(this.label12);
            this.grbNumberFormat.Location = new System.Drawing.Point(12, 312);
            this.grbNumberFormat.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.grbNumberFormat.Name = "grbNumberFormat";
            this.grbNumberFormat.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.grbNumberFormat.Size = new System.Drawing.Size(272, 129);
            this.grbNumberFormat.TabIndex = 2;
            this.grbNumberFormat.TabStop = false;
            this.grbNumberFormat.Text = "Number format";
            // 
            // chkThousandsSep
            // 
            this.chkThousandsSep.Location = new System.Drawing.Point(9, 91);
            this.chkThousandsSep.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.chkThousandsSep.Name = "chkThousandsSep";
            this.chkThousandsSep.Size = new System.Drawing.Size(213, 26);
            this.chkThousandsSep.TabIndex = 4;
            this.chkThousandsSep.Text = "Thousands separator";
            this.chkThousandsSep.CheckedChanged += new System.EventHandler(this.chkThousandsSep_CheckedChanged);
            // 
            // nudDecPlaces
            // 
            this.nudDecPlaces.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.nudDecPlaces.Location = new System.Drawing.Point(195, 58);
            this.nudDecPlaces.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.nudDecPlaces.Maximum = new decimal(new int[] {
            30,
            0,
            0,
            0});
            this.nudDecPlaces.Name = "nudDecPlaces";
            this.nudDecPlaces.Size = new System.Drawing.Size(68, 26);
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
            this.lblDecPlaces.Location = new System.Drawing.Point(4, 63);
            this.lblDecPlaces.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblDecPlaces.Name = "lblDecPlaces";
            this.lblDecPlaces.Size = new System.Drawing.Size(120, 20);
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
            this.cboNumFormat.Location = new System.Drawing.Point(100, 20);
            this.cboNumFormat.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.cboNumFormat.Name = "cboNumFormat";
            this.cboNumFormat.Size = new System.Drawing.Size(160, 27);
            this.cboNumFormat.TabIndex = 1;
            this.cboNumFormat.SelectedIndexChanged += new System.EventHandler(this.cboNumFormat_SelectedIndexChanged);
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(4, 25);
            this.label12.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(64, 20);
            this.label12.TabIndex = 0;
            this.label12.Text = "Format:";
            // 
            // grbScale
            // 
            this.grbScale.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grbScale.Controls.Add(this.rbManual);
            this.grbScale.Controls.Add(this.rbAuto);
            this.grbScale.Controls.Add(this.chkFixYValues);
            this.grbScale.Controls.Add(this.txtScaleMax);
            this.grbScale.Controls.Add(this.txtScaleMin);
            this.grbScale.Controls.Add(this.lblMax);
            this.grbScale.Controls.Add(this.lblMin);
            this.grbScale.Location = new System.Drawing.Point(12, 117);
            this.grbScale.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.grbScale.Name = "grbScale";
            this.grbScale.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.grbScale.Size = new System.Drawing.Size(272, 186);
            this.grbScale.TabIndex = 1;
            this.grbScale.TabStop = false;
            this.grbScale.Text = "Vertical Scale";
            // 
            // rbManual
            // 
            this.rbManual.AutoSize = true;
            this.rbManual.Location = new System.Drawing.Point(135, 28);
            this.rbManual.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.rbManual.Name = "rbManual";
            this.rbManual.Size = new System.Drawing.Size(86, 24);
            this.rbManual.TabIndex = 9;
            this.rbManual.Text = "Manual";
            this.rbManual.UseVisualStyleBackColor = true;
            this.rbManual.CheckedChanged += new System.EventHandler(this.cboAxisType_SelectedIndexChanged);
            // 
            // rbAuto
            // 
            this.rbAuto.AutoSize = true;
            this.rbAuto.Checked = true;
            this.rbAuto.Location = new System.Drawing.Point(12, 26);
            this.rbAuto.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.rbAuto.Name = "rbAuto";
            this.rbAuto.Size = new System.Drawing.Size(68, 24);
            this.rbAuto.TabIndex = 7;
            this.rbAuto.TabStop = true;
            this.rbAuto.Text = "Auto";
            this.rbAuto.UseVisualStyleBackColor = true;
            this.rbAuto.CheckedChanged += new System.EventHandler(this.cboAxisType_SelectedIndexChanged);
            // 
            // chkFixYValues
            // 
            this.chkFixYValues.Location = new System.Drawing.Point(12, 143);
            this.chkFixYValues.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.chkFixYValues.Name = "chkFixYValues";
            this.chkFixYValues.Size = new System.Drawing.Size(189, 23);
            this.chkFixYValues.TabIndex = 6;
            this.chkFixYValues.Text = "Fix to current values";
            this.chkFixYValues.CheckedChanged += new System.EventHandler(this.chkFixYValues_CheckedChanged);
            // 
            // txtScaleMax
            // 
            this.txtScaleMax.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtScaleMax.Enabled = false;
            this.txtScaleMax.Location = new System.Drawing.Point(60, 102);
            this.txtScaleMax.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtScaleMax.Name = "txtScaleMax";
            this.txtScaleMax.Size = new System.Drawing.Size(200, 26);
            this.txtScaleMax.TabIndex = 5;
            this.txtScaleMax.Text = "+Infinity";
            this.txtScaleMax.Validated += new System.EventHandler(this.txtScaleMax_Validated);
            // 
            // txtScaleMin
            // 
            this.txtScaleMin.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtScaleMin.Enabled = false;
            this.txtScaleMin.Location = new System.Drawing.Point(60, 62);
            this.txtScaleMin.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtScaleMin.Name = "txtScaleMin";
            this.txtScaleMin.Size = new System.Drawing.Size(200, 26);
            this.txtScaleMin.TabIndex = 3;
            this.txtScaleMin.Text = "-Infinity";
            this.txtScaleMin.Validated += new System.EventHandler(this.txtScaleMin_Validated);
            // 
            // lblMax
            // 
            this.lblMax.AutoSize = true;
            this.lblMax.Enabled = false;
            this.lblMax.Location = new System.Drawing.Point(6, 106);
            this.lblMax.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblMax.Name = "lblMax";
            this.lblMax.Size = new System.Drawing.Size(42, 20);
            this.lblMax.TabIndex = 4;
            this.lblMax.Text = "Max:";
            // 
            // lblMin
            // 
            this.lblMin.AutoSize = true;
            this.lblMin.Enabled = false;
            this.lblMin.Location = new System.Drawing.Point(6, 66);
            this.lblMin.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblMin.Name = "lblMin";
            this.lblMin.Size = new System.Drawing.Size(38, 20);
            this.lblMin.TabIndex = 2;
            this.lblMin.Text = "Min:";
            // 
            // grbAxisLabel
            // 
            this.grbAxisLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grbAxisLabel.Controls.Add(this.label2);
            this.grbAxisLabel.Controls.Add(this.label1);
            this.grbAxisLabel.Controls.Add(this.txtAxisTitle);
            this.grbAxisLabel.Controls.Add(this.txtChartTitle);
            this.grbAxisLabel.Location = new System.Drawing.Point(12, 0);
            this.grbAxisLabel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.grbAxisLabel.Name = "grbAxisLabel";
            this.grbAxisLabel.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.grbAxisLabel.Size = new System.Drawing.Size(272, 108);
            this.grbAxisLabel.TabIndex = 0;
            this.grbAxisLabel.TabStop = false;
            this.grbAxisLabel.Text = "Labels";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(2, 68);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(56, 20);
            this.label2.TabIndex = 4;
            this.label2.Text = "Y-axis:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(2, 35);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(42, 20);
            this.label1.TabIndex = 3;
            this.label1.Text = "Title:";
            // 
            // txtAxisTitle
            // 
            this.txtAxisTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtAxisTitle.Location = new System.Drawing.Point(60, 63);
            this.txtAxisTitle.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtAxisTitle.Name = "txtAxisTitle";
            this.txtAxisTitle.Size = new System.Drawing.Size(200, 26);
            this.txtAxisTitle.TabIndex = 2;
            this.txtAxisTitle.TextChanged += new System.EventHandler(this.txtRightAxis_TextChanged);
            // 
            // txtChartTitle
            // 
            this.txtChartTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtChartTitle.Location = new System.Drawing.Point(60, 31);
            this.txtChartTitle.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtChartTitle.Name = "txtChartTitle";
            this.txtChartTitle.Size = new System.Drawing.Size(200, 26);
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
            // ucChartAxis
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScroll = true;
            this.AutoSize = true;
            this.Controls.Add(this.grbNumberFormat);
            this.Controls.Add(this.grbScale);
            this.Controls.Add(this.grbAxisLabel);
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Name = "ucChartAxis";
            this.Size = new System.Drawing.Size(292, 457);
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

        private void cboAxisType_SelectedIndexChanged(object sender, EventArgs e)
		{
            if (_bInLoad)
                return;

            if (rbAuto.Checked)
                txtScaleMax.Enabled = txtScaleMin.Enabled = false;
            else
            {
                txtScaleMax.Enabled = txtScaleMin.Enabled = true;
                // after it is turned on, set defaults of 0,1000
                if (txtScaleMin.Text != "-Infinity" && txtScaleMax.Text != "+Infinity" && Double.Parse(txtScaleMin.Text) >= Double.Parse(txtScaleMax.Text))
                {
                    txtScaleMin.Text = (0.0).ToString();
                    txtScaleMax.Text = (1000.0).ToString();
                }
            }
            OnChartPropChange(new ucParamsBase.ChartPropChangeData("CAxScAu", rbAuto.Checked));
        }

        private void SelectNumFormat(NumberFormat nf)
		{
            for (int i = cboNumFormat.ItemsEx.Count - 1; i >= 0; i--)
			{
				if (((SettingListItem)cboNumFormat.ItemsEx[i].Tag).ID == (int)nf)
				{
					cboNumFormat.SelectedIndex = i;
					break;
				}
			}
		}

        public override void LoadParams(bool bImmediate)
        {
            if (!_bFirstInit && !bImmediate)
                return;
            _bInLoad = true;

            txtChartTitle.Text = (String)GetChartProp("CAxLab"); ;

            txtScaleMin.Text = GetChartProp("CAxScMi").ToString();
            txtScaleMax.Text = GetChartProp("CAxScMa").ToString();
            bool bAuto = (bool)GetChartProp("CAxScAu");
            rbAuto.Checked = bAuto;
            rbManual.Checked = !bAuto;
            chkFixYValues.Checked = (bool)GetChartProp("CAxFxSc");
            SelectNumFormat((NumberFormat)GetChartProp("CAxNFor"));
            nudDecPlaces.Value = (int)GetChartProp("CAxDPla");
            chkThousandsSep.Checked = (bool)GetChartProp("CAxThS");

            txtAxisTitle.Text = (string)GetChartProp("CRAxLa");

            SetControls();

            _bInLoad = false;
            _bFirstInit = true;
        }

        private void cboNumFormat_SelectedIndexChanged(object sender, EventArgs e)
		{
            bool bEn;

            if (_bInLoad)
                return;

            if (((ComboboxEx)sender).SelectedIndex >= 0)
			{
                lblDecPlaces.Enabled = nudDecPlaces.Enabled = chkThousandsSep.Enabled = bEn = (((SettingListItem)cboNumFormat.ItemsEx[((ComboboxEx)sender).SelectedIndex].Tag).ID == (int)NumberFormat.Number);
			}
			else
			{
                lblDecPlaces.Enabled = nudDecPlaces.Enabled = chkThousandsSep.Enabled = bEn = false;
			}
            OnChartPropChange(new ucParamsBase.ChartPropChangeData("CAxNFor", (NumberFormat)((SettingListItem)cboNumFormat.ItemsEx[((ComboboxEx)sender).SelectedIndex].Tag).ID ));
        }

        private void chkThousandsSep_CheckedChanged(object sender, EventArgs e)
        {
            if (_bInLoad)
                return;

            OnChartPropChange(new ucParamsBase.ChartPropChangeData("CAxThS", chkThousandsSep.Checked ));
        }

        private void nudDecPlaces_ValueChanged(object sender, EventArgs e)
        {
            if (_bInLoad)
                return;
            OnChartPropChange(new ucParamsBase.ChartPropChangeData("CAxDPla", (int)nudDecPlaces.Value));
        }

        private void SetControls()
		{
            bool bEn;

            txtScaleMin.Enabled = txtScaleMax.Enabled = lblMin.Enabled = lblMax.Enabled = !(rbAuto.Checked);
            lblMax.Text = "Max:";
            lblMin.Text = "Min:";

            if (cboNumFormat.SelectedIndex >= 0)
			{
                lblDecPlaces.Enabled = nudDecPlaces.Enabled = chkThousandsSep.Enabled = bEn = (((SettingListItem)cboNumFormat.ItemsEx[cboNumFormat.SelectedIndex].Tag).ID == (int)NumberFormat.Number);
			}
			else
			{
                lblDecPlaces.Enabled = nudDecPlaces.Enabled = chkThousandsSep.Enabled = bEn = false;
			}
		}

        private void txtAxisLabel_TextChanged(object sender, EventArgs e)
        {
            if (_bInLoad)
                return;
            OnChartPropChange(new ucParamsBase.ChartPropChangeData("CAxLab", txtChartTitle.Text));
        }

        private void txtScaleMin_Validated(object sender, EventArgs e)
		{
			try
			{
                if (!_bInLoad)
                {
                    double fScaleMin = Double.Parse(txtScaleMin.Text);
                    if (fScaleMin >= Double.Parse(txtScaleMax.Text))
                        Global.Box("The minimum must be less than the maximum.", Global.AppData.Title, MessageBoxButtons.OK, MessageBoxIcon.Exclamation,
                            MessageBoxDefaultButton.Button1);
                    OnChartPropChange(new ucParamsBase.ChartPropChangeData("CAxScMi", fScaleMin));
                }
			}
			catch
			{
				txtScaleMin.Text = GetChartProp("CAxScMi").ToString();
			}
		}

        private void txtScaleMax_Validated(object sender, EventArgs e)
		{
			try
			{
                if (!_bInLoad)
                {
                    double fScaleMax = Double.Parse( txtScaleMax.Text);
                    if (Double.Parse(txtScaleMin.Text) >= fScaleMax)
                        Global.Box("The maximum must be greater than the minimum.", Global.AppData.Title, MessageBoxButtons.OK, MessageBoxIcon.Exclamation,
                            MessageBoxDefaultButton.Button1);
                    OnChartPropChange(new ucParamsBase.ChartPropChangeData("CAxScMa", fScaleMax));
                }
			}
			catch
			{
				txtScaleMax.Text = GetChartProp("CAxScMa").ToString();
			}
		}

        private void txtRightAxis_TextChanged(object sender, EventArgs e)
        {
            if (_bInLoad)
                return;
            OnChartPropChange(new ucParamsBase.ChartPropChangeData("CRAxLa", txtAxisTitle.Text));
        }

        private void chkFixYValues_CheckedChanged(object sender, System.EventArgs e)
        {
            if (_bInLoad)
                return;
            OnChartPropChange(new ucParamsBase.ChartPropChangeData("CAxFxSc", chkFixYValues.Checked));
        }
	}
}
