/*
 * Registers this machine's client certificate on a Solver SDK Server. The user gives the account
 * the server accepts (user ID and password), a name for the certificate and how many days it stays
 * valid; Register sends them through SolverServer.CertRegister and reports the outcome. DoModal
 * shows the dialog over its owner for the server the caller built, and the caller keeps and
 * disposes that server.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RiskSolver.RSE;

namespace RiskSolver.SolverServers
{
	internal class FrmRegCert : RiskSolver.UI.TeldazoForm
	{
		/// <summary>
		/// The caller owns this server; the form only calls it and never disposes it.
		/// </summary>
		private readonly SolverServer _server;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox tbUserId;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox tbPassword;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox tbName;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.NumericUpDown nudDays;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;

		/// <summary>
		/// The constructor is private, so DoModal is the only way to show the form, and it reads
		/// server.Address at once.
		/// </summary>
		private FrmRegCert(SolverServer server)
		{
			_server = server;
			InitializeComponent();
			Text = "Register Certificate on " + server.Address;
			// The certificate is for this machine, so its name starts as the machine's name.
			tbName.Text = System.Environment.MachineName;
		}

		/// <summary>
		/// The form is disposed when ShowDialog returns, which gives OK only after a registration
		/// succeeds and Cancel otherwise.
		/// </summary>
		internal static DialogResult DoModal(IWin32Window owner, SolverServer server)
		{
			using (FrmRegCert frm = new FrmRegCert(server))
			{
				return frm.ShowDialog(owner);
			}
		}

		/// <summary>
		/// User ID and name must not be empty, though spaces pass since neither is trimmed; the
		/// password may be empty.
		/// </summary>
		private void btnOk_Click(object sender, EventArgs e)
		{
			if (tbUserId.Text == "")
			{
				Global.ShowError("Enter the user ID the server accepts.", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				DialogResult = DialogResult.None;
				tbUserId.Focus();
				return;
			}
			if (tbName.Text == "")
			{
				Global.ShowError("Enter a name for the certificate.", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				DialogResult = DialogResult.None;
				tbName.Focus();
				return;
			}
			try
			{
				// The wait cursor is reset on both the success and the failure path.
				Cursor = Cursors.WaitCursor;
				// The designer bounds nudDays to 1 through 3650 with 365 as default, so the cast
				// to int never loses a value.
				_server.CertRegister(tbUserId.Text, tbPassword.Text, tbName.Text, (int)nudDays.Value);
				Cursor = Cursors.Default;
				// The button's DialogResult is left at OK, so the dialog closes once this message
				// is dismissed.
				Global.Box(this, "The certificate is registered on the server.", Global.AppData.Title,
					MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			catch (Exception err)
			{
				Cursor = Cursors.Default;
				// The dialog stays open, so the entries can be corrected and sent again.
				Global.ShowError(err);
				DialogResult = DialogResult.None;
			}
		}

		/// <summary>
		/// tbPassword hides what is typed, and AcceptButton sends Enter through btnOk_Click.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.tbUserId = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.tbPassword = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.tbName = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.nudDays = new System.Windows.Forms.NumericUpDown();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.nudDays)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(16, 27);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(67, 20);
			this.label1.TabIndex = 0;
			this.label1.Text = "User ID:";
			// 
			// tbUserId
			// 
			this.tbUserId.Location = new System.Drawing.Point(170, 24);
			this.tbUserId.Name = "tbUserId";
			this.tbUserId.Size = new System.Drawing.Size(300, 26);
			this.tbUserId.TabIndex = 1;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(16, 69);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(82, 20);
			this.label2.TabIndex = 2;
			this.label2.Text = "Password:";
			// 
			// tbPassword
			// 
			this.tbPassword.Location = new System.Drawing.Point(170, 66);
			this.tbPassword.Name = "tbPassword";
			this.tbPassword.Size = new System.Drawing.Size(300, 26);
			this.tbPassword.TabIndex = 3;
			this.tbPassword.UseSystemPasswordChar = true;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(16, 111);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(136, 20);
			this.label3.TabIndex = 4;
			this.label3.Text = "Certificate name:";
			// 
			// tbName
			// 
			this.tbName.Location = new System.Drawing.Point(170, 108);
			this.tbName.Name = "tbName";
			this.tbName.Size = new System.Drawing.Size(300, 26);
			this.tbName.TabIndex = 5;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(16, 153);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(95, 20);
			this.label4.TabIndex = 6;
			this.label4.Text = "Valid (days):";
			// 
			// nudDays
			// 
			this.nudDays.Location = new System.Drawing.Point(170, 151);
			this.nudDays.Maximum = new decimal(new int[] { 3650, 0, 0, 0 });
			this.nudDays.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			this.nudDays.Name = "nudDays";
			this.nudDays.Size = new System.Drawing.Size(100, 26);
			this.nudDays.TabIndex = 7;
			this.nudDays.Value = new decimal(new int[] { 365, 0, 0, 0 });
			// 
			// btnOk
			// 
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Location = new System.Drawing.Point(182, 200);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(140, 42);
			this.btnOk.TabIndex = 8;
			this.btnOk.Text = "Register";
			this.btnOk.UseVisualStyleBackColor = true;
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(330, 200);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(140, 42);
			this.btnCancel.TabIndex = 9;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// FrmRegCert
			// 
			this.AcceptButton = this.btnOk;
			this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(490, 258);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.tbUserId);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.tbPassword);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.tbName);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.nudDays);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FrmRegCert";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Register Certificate";
			((System.ComponentModel.ISupportInitialize)(this.nudDays)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
