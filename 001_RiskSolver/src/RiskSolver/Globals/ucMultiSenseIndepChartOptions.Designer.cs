using Teldazo.UI;

namespace RiskSolver.Globals
{
	partial class ucMultiSenseIndepChartOptions
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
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
this.grbNumberFormat.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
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
		private System.Windows.Forms.GroupBox grbNumberFormat;
		public ComboboxEx cboNumFormat;
		private System.Windows.Forms.Label label12;
		private Validation.RequiredFieldValidator reqScaleMin;
		private Validation.RequiredFieldValidator reqScaleMax;
		public System.Windows.Forms.NumericUpDown nudDecPlaces;
		public System.Windows.Forms.CheckBox chkThousandsSep;
		private System.Windows.Forms.Label lblDecPlaces;
		public System.Windows.Forms.TextBox txtChartTitle;
		public System.Windows.Forms.TextBox txtAxisTitle;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.GroupBox grbAxisLabel;
	}
}
