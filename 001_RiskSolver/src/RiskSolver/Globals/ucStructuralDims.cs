/*
 * Supplies an empty scrolling area for the multi-optimization chart's structural dimensions: a
 * single FlowLayoutPanel fills the control and stacks any controls added to it from top to bottom.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RiskSolver.Globals
{
	/// <summary>
	/// Structural dimensions for multiopt chart.
	/// </summary>
	internal class ucStructuralDims : System.Windows.Forms.UserControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Internal so other classes in the assembly can add controls; it scrolls once they outgrow
		/// its height.
		/// </summary>
		internal System.Windows.Forms.FlowLayoutPanel flowLayoutPanel;

		internal ucStructuralDims()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.flowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
			this.SuspendLayout();
			// 
			// flowLayoutPanel
			// 
			this.flowLayoutPanel.AutoScroll = true;
			this.flowLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.flowLayoutPanel.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
			this.flowLayoutPanel.Location = new System.Drawing.Point(0, 0);
			this.flowLayoutPanel.Name = "flowLayoutPanel";
			this.flowLayoutPanel.Size = new System.Drawing.Size(240, 454);
			this.flowLayoutPanel.TabIndex = 2;
			// 
			// ucStructuralDims
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.flowLayoutPanel);
			this.Name = "ucStructuralDims";
			this.Size = new System.Drawing.Size(240, 454);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
