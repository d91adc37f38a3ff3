/*
 * Holds a single title text box for the box-and-whisker chart, filled from the chart in LoadParams
 * and reporting each edit back as the CAxLab property. The two validators get infinity strings as
 * initial values in the constructor and take no other part here.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using RiskSolver;
using RiskSolver.Validation;
using Teldazo.UI;

namespace RiskSolver.Globals
{
	/// <summary>
	/// Axis params for Box and Whisker chart.
	/// </summary>
	internal class ucBoxWhiskerChartAxis : ucParamsBase
	{
		private System.Windows.Forms.GroupBox grbAxisLabel;
		public System.Windows.Forms.TextBox txtChartTitle;
		private System.ComponentModel.IContainer components = null;
		private RequiredFieldValidator reqScaleMin;
		private RequiredFieldValidator reqScaleMax;
		private bool _bFirstInit = false;

		private System.Windows.Forms.Label label1;

		public ucBoxWhiskerChartAxis()
		{
			InitializeComponent();
			if (!DesignMode)
			{
				_bInLoad = true;
				// Set only outside design mode, using the current culture's text for the
				// infinities.
				reqScaleMin.InitialValue = double.NegativeInfinity.ToString();
				reqScaleMax.InitialValue = double.PositiveInfinity.ToString();
				_bInLoad = false;
			}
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ucBoxWhiskerChartAxis));
			this.grbAxisLabel = new System.Windows.Forms.GroupBox();
			this.label1 = new System.Windows.Forms.Label();
			this.txtChartTitle = new System.Windows.Forms.TextBox();
			this.reqScaleMin = new RiskSolver.Validation.RequiredFieldValidator();
			this.reqScaleMax = new RiskSolver.Validation.RequiredFieldValidator();
			this.grbAxisLabel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.reqScaleMin)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.reqScaleMax)).BeginInit();
			this.SuspendLayout();
			// 
			// grbAxisLabel
			// 
			this.grbAxisLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.grbAxisLabel.Controls.AddRange(new System.Windows.Forms.Control[] {
																					   this.label1,
																					   this.txtChartTitle});
			this.grbAxisLabel.Location = new System.Drawing.Point(8, 0);
			this.grbAxisLabel.Name = "grbAxisLabel";
			this.grbAxisLabel.Size = new System.Drawing.Size(181, 51);
			this.grbAxisLabel.TabIndex = 0;
			this.grbAxisLabel.TabStop = false;
			this.grbAxisLabel.Text = "Labels";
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
			// ucBoxWhiskerChartAxis
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScroll = true;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.grbAxisLabel});
			this.Name = "ucBoxWhiskerChartAxis";
			this.Size = new System.Drawing.Size(195, 297);
			this.grbAxisLabel.ResumeLayout(false);
			this.grbAxisLabel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.reqScaleMin)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.reqScaleMax)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#region ucParamsBase Members

		/// <summary>
		/// Load the controls based on the chart object's properties.
		/// </summary>
		public override void LoadParams(bool bImmediate)
		{
			// Until one call with bImmediate true has loaded, calls with false return without
			// touching the controls.
			if (!_bFirstInit && !bImmediate)
				return; // delay initial load for quicker startup and less graph redrawing
			_bInLoad = true;

			// Axis label
			txtChartTitle.Text = (string)GetChartProp("CAxLab");

            _bInLoad = false;
			_bFirstInit = true;
		}

		#endregion

        private void txtAxisLabel_TextChanged(object sender, System.EventArgs e)
		{
		    // Setting the text inside LoadParams raises TextChanged; this check keeps that change
		    // from being sent back to the chart.
		    if (_bInLoad)
                return;
			OnChartPropChange(new ChartPropChangeData("CAxLab", txtChartTitle.Text));
        }

    }
}
