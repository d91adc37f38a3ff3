/*
 * Asks which configured Solver Server to solve on when no default server is set. The list shows
 * every server by name and type; OK copies the chosen server's connection settings into the
 * properties the caller reads after the dialog closes (address, port, type, polling interval,
 * prompt flag, user and token). Cancel leaves them at their empty values.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RiskSolver.RSE;

namespace RiskSolver.SolverServers
{
	internal class FrmSolveOnAServer : RiskSolver.UI.TeldazoForm
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ListBox lbServers;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;

		private string _strAddress = "";
		private int _nPort;
		private int _nType;
		private int _nPollingInterval;
		private int _nPromptUser;
		private string _strUserId = "";
		private string _strToken = "";

		public FrmSolveOnAServer()
		{
			InitializeComponent();
			SolverServerCollection servers = Global.ResourceLocator.Servers;
			for (int i = 0; i < servers.Count; i++)
				lbServers.Items.Add(servers[i].Name + "  (" + SolverServersControl.TypeName(servers[i].Type) + ")");
			if (lbServers.Items.Count > 0)
				lbServers.SelectedIndex = 0;
			// With an empty collection nothing is selected and OK stays disabled, so the dialog
			// can only close without a choice.
			btnOk.Enabled = lbServers.Items.Count > 0;
		}

		public string Address { get { return _strAddress; } }
		public int Port { get { return _nPort; } }
		public int Type { get { return _nType; } }
		public int PollingInterval { get { return _nPollingInterval; } }
		public int PromptUser { get { return _nPromptUser; } }
		public string UserId { get { return _strUserId; } }
		public string Token { get { return _strToken; } }

		private void btnOk_Click(object sender, EventArgs e)
		{
			if (lbServers.SelectedIndex < 0)
			{
				// The button sets the form's DialogResult to OK before this Click handler runs;
				// resetting it to None keeps the dialog open.
				DialogResult = DialogResult.None;
				return;
			}
			try
			{
				SolverServer s = Global.ResourceLocator.Servers[lbServers.SelectedIndex];
				_strAddress = s.Address;
				_nPort = s.Port;
				_nType = s.Type;
				_nPollingInterval = s.PollingInterval;
				_nPromptUser = s.PromptUser;
				// An SDK server has no user or token; the caller writes them as empty fields.
				_strUserId = s.UserId ?? "";
				_strToken = s.Token ?? "";
			}
			catch (Exception err)
			{
				Global.ShowError(err);
				// The same reset after a failure, so the error box is shown and the list stays up
				// for another choice.
				DialogResult = DialogResult.None;
			}
		}

		private void lbServers_DoubleClick(object sender, EventArgs e)
		{
			// A double-click with nothing selected is ignored; otherwise it takes the OK path,
			// which closes with OK unless btnOk_Click resets the result.
			if (lbServers.SelectedIndex >= 0)
				btnOk.PerformClick();
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.lbServers = new System.Windows.Forms.ListBox();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(16, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(241, 20);
			this.label1.TabIndex = 0;
			this.label1.Text = "Solve the model on this server:";
			// 
			// lbServers
			// 
			this.lbServers.FormattingEnabled = true;
			this.lbServers.IntegralHeight = false;
			this.lbServers.ItemHeight = 20;
			this.lbServers.Location = new System.Drawing.Point(20, 46);
			this.lbServers.Name = "lbServers";
			this.lbServers.Size = new System.Drawing.Size(440, 184);
			this.lbServers.TabIndex = 1;
			this.lbServers.DoubleClick += new System.EventHandler(this.lbServers_DoubleClick);
			// 
			// btnOk
			// 
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Location = new System.Drawing.Point(172, 248);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(140, 42);
			this.btnOk.TabIndex = 2;
			this.btnOk.Text = "Solve";
			this.btnOk.UseVisualStyleBackColor = true;
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(320, 248);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(140, 42);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// FrmSolveOnAServer
			// 
			this.AcceptButton = this.btnOk;
			this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(480, 306);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lbServers);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FrmSolveOnAServer";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Solve on a Server";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
