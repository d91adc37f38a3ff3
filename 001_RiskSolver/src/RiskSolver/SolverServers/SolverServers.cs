/*
 * The Solver Server manager: a dialog around SolverServersControl, opened from the ribbon. Changes
 * made in the list take effect at once, so the dialog has a single Close button.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RiskSolver.SolverServers
{
	internal class SolverServers : RiskSolver.UI.TeldazoForm
	{
		private SolverServersControl cntSolverServers;
		private System.Windows.Forms.Button btnClose;

		public SolverServers()
		{
			InitializeComponent();
			// Runs after InitializeComponent has created the control; the list stays empty until
			// Init fills it from the engine's server collection.
			cntSolverServers.Init();
		}

		private void InitializeComponent()
		{
			this.cntSolverServers = new RiskSolver.SolverServers.SolverServersControl();
			this.btnClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// cntSolverServers
			// 
			this.cntSolverServers.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.cntSolverServers.Location = new System.Drawing.Point(12, 12);
			this.cntSolverServers.Name = "cntSolverServers";
			this.cntSolverServers.Size = new System.Drawing.Size(593, 292);
			this.cntSolverServers.TabIndex = 0;
			// 
			// btnClose
			// 
			this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.Location = new System.Drawing.Point(465, 318);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(140, 42);
			this.btnClose.TabIndex = 1;
			this.btnClose.Text = "Close";
			this.btnClose.UseVisualStyleBackColor = true;
			// 
			// SolverServers
			// 
			this.AcceptButton = this.btnClose;
			this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(617, 372);
			this.Controls.Add(this.cntSolverServers);
			this.Controls.Add(this.btnClose);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(500, 300);
			this.Name = "SolverServers";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Solver Servers";
			this.ResumeLayout(false);
		}
	}
}
