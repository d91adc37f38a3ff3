/*
 * Edits the box-and-whisker chart's top and bottom titles and the Auto switch that governs them.
 * LoadParams copies CAT, CTitle and BTitle into the controls while _bInLoad is set, and each
 * control's change handler sends its own property back through OnChartPropChange. SetControls ties
 * the two text boxes to the check box, so while Auto is on neither title can be typed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RiskSolver.Globals
{
	/// <summary>
	/// Options for Box and Whisker chart.
	/// </summary>
	internal class ucBoxWhiskerChartOptions : ucParamsBase
	{
		private System.Windows.Forms.GroupBox grbChartTitle;
		private System.Windows.Forms.TextBox txtChartTitle;
		private System.Windows.Forms.CheckBox chkAutoTitle;
		private System.ComponentModel.IContainer components = null;
		private bool _bFirstInit = false;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox txtChartBottomTitle;
		private System.Windows.Forms.Label label1;

		private const ChartBinsDensity CUSTOM_DENSITY = ChartBinsDensity.Custom;

		private bool _bVertical = true;

		public ucBoxWhiskerChartOptions()
		{
			InitializeComponent();
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose (disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.grbChartTitle = new System.Windows.Forms.GroupBox();
			this.label2 = new System.Windows.Forms.Label();
			this.txtChartBottomTitle = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.txtChartTitle = new System.Windows.Forms.TextBox();
			this.chkAutoTitle = new System.Windows.Forms.CheckBox();
			this.grbChartTitle.SuspendLayout();
			this.SuspendLayout();
			// 
			// grbChartTitle
			// 
			this.grbChartTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.grbChartTitle.Controls.AddRange(new System.Windows.Forms.Control[] {
																						this.label2,
																						this.txtChartBottomTitle,
																						this.label1,
																						this.txtChartTitle,
																						this.chkAutoTitle});
			this.grbChartTitle.Location = new System.Drawing.Point(12, 2);
			this.grbChartTitle.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.grbChartTitle.Name = "grbChartTitle";
			this.grbChartTitle.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.grbChartTitle.Size = new System.Drawing.Size(712, 191);
			this.grbChartTitle.TabIndex = 0;
			this.grbChartTitle.TabStop = false;
			this.grbChartTitle.Text = "Chart title";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(4, 123);
			this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(65, 20);
			this.label2.TabIndex = 4;
			this.label2.Text = "Bottom:";
			// 
			// txtChartBottomTitle
			// 
			this.txtChartBottomTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtChartBottomTitle.Enabled = false;
			this.txtChartBottomTitle.Location = new System.Drawing.Point(9, 149);
			this.txtChartBottomTitle.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.txtChartBottomTitle.Name = "txtChartBottomTitle";
			this.txtChartBottomTitle.Size = new System.Drawing.Size(686, 26);
			this.txtChartBottomTitle.TabIndex = 3;
			this.txtChartBottomTitle.TextChanged += new System.EventHandler(this.txtChartBottomTitle_TextChanged);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(4, 62);
			this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(40, 20);
			this.label1.TabIndex = 2;
			this.label1.Text = "Top:";
			// 
			// txtChartTitle
			// 
			this.txtChartTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtChartTitle.Enabled = false;
			this.txtChartTitle.Location = new System.Drawing.Point(9, 88);
			this.txtChartTitle.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.txtChartTitle.Name = "txtChartTitle";
			this.txtChartTitle.Size = new System.Drawing.Size(686, 26);
			this.txtChartTitle.TabIndex = 1;
			this.txtChartTitle.TextChanged += new System.EventHandler(this.txtChartTitle_TextChanged);
			// 
			// chkAutoTitle
			// 
			this.chkAutoTitle.Checked = true;
			this.chkAutoTitle.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkAutoTitle.Location = new System.Drawing.Point(9, 26);
			this.chkAutoTitle.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.chkAutoTitle.Name = "chkAutoTitle";
			this.chkAutoTitle.Size = new System.Drawing.Size(108, 37);
			this.chkAutoTitle.TabIndex = 0;
			this.chkAutoTitle.Text = "Auto";
			this.chkAutoTitle.CheckedChanged += new System.EventHandler(this.chkAutoTitle_CheckedChanged);
			// 
			// ucBoxWhiskerChartOptions
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
			this.AutoScroll = true;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.grbChartTitle});
			this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.Name = "ucBoxWhiskerChartOptions";
			this.Size = new System.Drawing.Size(588, 543);
			this.grbChartTitle.ResumeLayout(false);
			this.grbChartTitle.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		public bool Vertical
		{
			get{return _bVertical;}
			set{_bVertical = value;}
		}

		#region Helper Functions

		private void SetControls()
		{
			// Both boxes start disabled in the designer because Auto starts checked; this keeps
			// them in step after every change or load.
			txtChartTitle.Enabled = !chkAutoTitle.Checked;
			txtChartBottomTitle.Enabled = !chkAutoTitle.Checked;
		}

		#endregion
		private void chkAutoTitle_CheckedChanged(object sender, System.EventArgs e)
		{
			// Controls are updated before the property is sent, so the enabled state already
			// matches the new Auto value.
			SetControls();
			OnChartPropChange(new ChartPropChangeData("CAT", chkAutoTitle.Checked));
		}

		private void txtChartTitle_TextChanged(object sender, System.EventArgs e)
		{
			OnChartPropChange(new ChartPropChangeData("CTitle", txtChartTitle.Text));
		}

		#region ucParamsBase Members

		/// <summary>
		/// Initialize controls with data from graph preferences.
		/// </summary>
		public override void LoadParams(bool bImmediate)
		{
			// Skips the first load unless bImmediate is true; once a load has run, every later
			// call reloads.
			if (!_bFirstInit && !bImmediate)
				return; // delay initial load for quicker startup and less graph redrawing
			_bInLoad = true;

			// Title
			chkAutoTitle.Checked = (bool)GetChartProp("CAT");
			txtChartTitle.Text = (string)GetChartProp("CTitle");
			txtChartBottomTitle.Text = (string)GetChartProp("BTitle");

			SetControls();
			_bInLoad = false;
			_bFirstInit = true;
		}
		#endregion

		private void txtChartBottomTitle_TextChanged(object sender, System.EventArgs e)
		{
			OnChartPropChange(new ChartPropChangeData("BTitle", txtChartBottomTitle.Text));
		}
	}
}
