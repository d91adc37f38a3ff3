/*
 * Dialog that builds or edits one SolverServer entry for one of three server types, each with its
 * own options panel. The constructor fills the panel for the existing entry's type and picks its
 * radio button, and the radio handlers swap panels and resize the form. When OK is pressed,
 * ValidateSave checks the visible panel and writes its values into the held SolverServer, which
 * the caller then reads through Server. The test and certificate buttons work on a throwaway
 * SolverServer built from the SDK fields, so they never alter the saved entry.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.ComponentModel;
using DWORD = System.UInt64;
using BOOL = System.Boolean;
using RiskSolver.RSE;
using static System.Net.Mime.MediaTypeNames;
#pragma warning disable IDE1006

namespace RiskSolver.SolverServers
{
	internal class FrmAddEditServer : RiskSolver.UI.TeldazoForm
	{
        /// <summary>
        /// Entry being added or edited. In edit mode it is the same instance the caller passed in,
        /// so a successful save changes that object in place.
        /// </summary>
        private SolverServer _solverServer;
        private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox tbName;
		private System.Windows.Forms.TextBox tbAddress;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox tbPort;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button btnTestConnection;
		private System.Windows.Forms.TextBox tbConnect;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
        private System.Windows.Forms.TextBox tbCertificate;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button btnRegCertOnServer;
		private System.Windows.Forms.GroupBox groupType;
		private System.Windows.Forms.RadioButton rbRason;
		private System.Windows.Forms.RadioButton rbContainer;
		private System.Windows.Forms.RadioButton rbSDK;
		private System.Windows.Forms.Panel SDKOptions;
		private System.Windows.Forms.Panel RasonOptions;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox RasonInterval;
		private System.Windows.Forms.CheckBox RasonPrompt;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox RasonName;
		private System.Windows.Forms.Panel ContainerOptions;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.TextBox containerInterval;
		private System.Windows.Forms.CheckBox containerPrompt;
		private System.Windows.Forms.TextBox containerAddress;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.TextBox containerPort;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.TextBox containerName;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.GroupBox groupBox4;
		private GroupBox groupBox3;
		private TextBox containerToken;
		private Label label13;
		private TextBox containerUserId;
		private Label label12;

		public FrmAddEditServer(SolverServer server)
        {
			InitializeComponent();

			// rbRason is already checked by the designer, so setting it again raises no
			// CheckedChanged event; this call sets the first layout directly. In edit mode,
			// checking another radio later replaces this layout through its handler.
			ShowOptions(RasonOptions);

			if (server == null)
			{
				Text = "Add Solver Server";
				_solverServer = new SolverServer();
				rbRason.Checked = true;
			}
			else
			{
				Text = "Edit Solver Server";
				_solverServer = server;
				switch (_solverServer.Type)
				{
					case SolverServer.SERVER_TYPE.RASON_CLOUD:
						RasonName.Text = _solverServer.Name;
						// PromptUser is stored as an int flag, 1 for on and 0 for off.
						RasonPrompt.Checked = _solverServer.PromptUser == 1 ? true : false;
						RasonInterval.Text = _solverServer.PollingInterval.ToString();
						rbRason.Checked = true;
						break;
					case SolverServer.SERVER_TYPE.RASON_CONTAINER:
						containerName.Text = _solverServer.Name;
						containerAddress.Text = _solverServer.Address;
						containerPort.Text = _solverServer.Port.ToString();
						containerPrompt.Checked = _solverServer.PromptUser == 1 ? true : false;
						containerInterval.Text = _solverServer.PollingInterval.ToString();
						containerUserId.Text = _solverServer.UserId;
						containerToken.Text = _solverServer.Token.ToString();
						rbContainer.Checked= true;	
						break;
					case SolverServer.SERVER_TYPE.SDK_SERVER:
						tbName.Text = _solverServer.Name;
						tbAddress.Text = _solverServer.Address;
						tbPort.Text = _solverServer.Port.ToString();
						tbCertificate.Text = _solverServer.Certificate;
						rbSDK.Checked= true;
						break;
				}
			}
			MouseWheel += new MouseEventHandler(Form_MouseWheel);
		}
		private void Form_MouseWheel(object sender, MouseEventArgs e)
		{
			if (ModifierKeys == Keys.Control)
			{
				// Only Control alone counts, so Ctrl+Shift+wheel does nothing. Each notch
				// multiplies the size, for example 9 to 9.9 up or 9 to 8.1 down.
				float scale = (e.Delta > 0) ? 1.1f : 0.9f; // Scale up or down
				Font = new Font(Font.FontFamily, Font.Size * scale, Font.Style);
			}
		}

		/// <summary>
		/// Parameterless form opens in add mode.
		/// </summary>
		public FrmAddEditServer() : this(null)
		{
		}

		/// <summary>
		/// Validates only the panel whose radio is checked and copies its values into
		/// _solverServer. On a bad entry it shows a warning, focuses the field and returns false.
		/// If the stored values already match the entries, it returns true and writes nothing.
		/// </summary>
		private bool ValidateSave()
		{
			if (rbSDK.Checked)
			{
				if (tbAddress.Text == "")
				{
					Global.ShowError("Enter the server's address.", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					// The OK button has already set the form's DialogResult to OK before Click
					// runs; resetting it to None keeps the dialog open.
					DialogResult = DialogResult.None;
					tbAddress.Focus();
					return false;
				}

				int i = 0;
				// Only the number format is checked, so any int value passes, including 0 or
				// negative ones.
				if (!int.TryParse(tbPort.Text, out i))
				{
					Global.ShowError("Enter the port as a whole number.", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					DialogResult = DialogResult.None;
					tbPort.Focus();
					return false;
				}

				if (tbName.Text == "")
				{
					// Empty name falls back to the address, so the saved entry always has a name.
					tbName.Text = tbAddress.Text;
				}
				try
				{
					// Exceptions thrown here or by the setters are shown, and false is returned;
					// btnOk_Click then clears DialogResult.
					if(_solverServer.Name == tbName.Text && 
						_solverServer.Address == tbAddress.Text && 
						_solverServer.Port == int.Parse(tbPort.Text))
					{ 
						return true;
					}
					_solverServer.Name = tbName.Text;
					_solverServer.Address = tbAddress.Text;
					_solverServer.Port = int.Parse(tbPort.Text);
					_solverServer.Type = SolverServer.SERVER_TYPE.SDK_SERVER;
                    // SDK servers do not poll, so prompt and interval are zeroed.
                    _solverServer.PromptUser = 0;
                    _solverServer.PollingInterval = 0; 
				}
				catch(Exception e)
				{
					Global.ShowError(e);
					return false;
				}
			}
			else if (rbRason.Checked)
			{ 
				// Rason Cloud saves
				int i = 0;
				// Rejects text that is not a number and negative numbers: "abc" and "-5" fail, "0"
				// passes.
				if (!int.TryParse(RasonInterval.Text, out i) || i < 0)
				{
					Global.ShowError("Enter the interval as a whole number of 0 or more.", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					DialogResult = DialogResult.None;
					RasonInterval.Focus();
					return false;
				}
				if (RasonName.Text == "")
				{
					RasonName.Text = "Public Rason Server";
				}
				if (_solverServer.Name == RasonName.Text &&
					_solverServer.PromptUser == (RasonPrompt.Checked ? 1 : 0) &&
					_solverServer.PollingInterval == i)
				{
					return true;
				}
				_solverServer.Name = RasonName.Text;
				// The cloud type always gets a fixed address, port 8000 and fixed user and token
				// values, whatever was stored before.
				_solverServer.Address = "https://rason.net";
				_solverServer.Port = 8000;
				_solverServer.Type = SolverServer.SERVER_TYPE.RASON_CLOUD;
				_solverServer.PromptUser = RasonPrompt.Checked ? 1 : 0;
				_solverServer.PollingInterval = i;
				_solverServer.UserId = "dummyuser";
				_solverServer.Token = "dummytoken";
			}
			else
			{
				// Container saves
				if (containerAddress.Text == "")
				{
					Global.ShowError("Enter the container's address.", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					DialogResult = DialogResult.None;
					containerAddress.Focus();
					return false;
				}

				int i = 0;
				if (!int.TryParse(containerPort.Text, out i))
				{
					Global.ShowError("Enter the port as a whole number.", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					DialogResult = DialogResult.None;
					containerPort.Focus();
					return false;
				}

				int j = 0;
				// Same rule as the cloud interval: a whole number of 0 or more.
				if (!int.TryParse(containerInterval.Text, out j) || j < 0)
				{
					Global.ShowError("Enter the interval as a whole number of 0 or more.", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					DialogResult = DialogResult.None;
					containerInterval.Focus();
					return false;
				}
				if (containerName.Text == "")
				{
					containerName.Text = "Container";
				}
				try
				{
					if (
						_solverServer.Name == containerName.Text 
						&& _solverServer.Token == containerToken.Text 
						&& _solverServer.UserId == containerUserId.Text 
						&& _solverServer.Address == containerAddress.Text 
						&& _solverServer.Port == int.Parse(containerPort.Text) 
						&& _solverServer.PromptUser == (containerPrompt.Checked ? 1 : 0) 
						&& _solverServer.PollingInterval == j)
					{
						return true;
					}
					_solverServer.Name = containerName.Text;
					_solverServer.Address = containerAddress.Text;
					_solverServer.Port = int.Parse(containerPort.Text);
					_solverServer.Type = SolverServer.SERVER_TYPE.RASON_CONTAINER;
					_solverServer.PromptUser = containerPrompt.Checked ? 1 : 0;
					_solverServer.PollingInterval = j;
					_solverServer.Token = containerToken.Text;
					_solverServer.UserId = containerUserId.Text;
				}
				catch (Exception e)
				{
					Global.ShowError(e);
					return false;
				}
			}
            // Reached only after one branch has written its values.
            return true;
        }

		private void btnOk_Click(object sender, System.EventArgs e)
		{
			// On failure DialogResult becomes None, so ShowDialog does not return; on success the
			// OK result set by the button stands.
			if(!ValidateSave())
			{
				DialogResult = DialogResult.None;
				return;
			}
		}

        /// <summary>
        /// Read by the caller after the dialog returns OK; in add mode this is the new instance
        /// made by the constructor.
        /// </summary>
        internal SolverServer Server
        {
            get
            {
                return _solverServer;
            }
        }

		private void TestConnection_Click(object sender, System.EventArgs e)
		{
			tbConnect.Text = "";
			// Built from the SDK text boxes, so a test can run before anything is saved. A port
			// that is not a number makes int.Parse throw, and that error is shown instead of a
			// result.
			SolverServer tmpServer = null;
			try
			{
				tmpServer = new SolverServer();
				tmpServer.Name = tbName.Text;
				tmpServer.Address = tbAddress.Text;
				tmpServer.Port = int.Parse(tbPort.Text);
				// Ping must complete before Service is read below.
				tmpServer.Ping();

				// The multiline box needs CRLF line breaks, and the tabs line up the values.
				tbConnect.Text = "Success ...\r\n\r\n" +
					"Name:\t\t" + tmpServer.Service.Name + "\r\n" +
					"Version:\t\t" + tmpServer.Service.Version + "\r\n" +
					"OS:\t\t" + tmpServer.Service.OS + "\r\n" +
					"Certified for this machine:\t" + (tmpServer.Service.Certified ? "Yes":"No") + "\r\n" +
					"Description:\t" + tmpServer.Service.Description + "\r\n";
			}
			catch(Exception err)
			{
				Global.ShowError(err);
			}
			finally
			{
				// Disposed whether the ping succeeds or fails.
				tmpServer?.Dispose();
				tmpServer = null;
			}
		}

		private void btnRegCertOnServer_Click(object sender, System.EventArgs e)
		{
			SolverServer tmpServer = null;
			try
			{
				tmpServer = new SolverServer();
				tmpServer.Name = tbName.Text;
				tmpServer.Address = tbAddress.Text;
				tmpServer.Port = int.Parse(tbPort.Text);

				// Runs as a modal dialog, so tmpServer is disposed only after that dialog closes.
				FrmRegCert.DoModal(this, tmpServer);
			}
			catch(Exception err)
			{
				Global.ShowError(err);
			}
			finally
			{
				tmpServer?.Dispose();
				tmpServer = null;
			}
		}

		private void ShowOptions(Panel options)
		{
			// All three panels share one location, so exactly one is visible at a time.
			Panel[] panels = { RasonOptions, ContainerOptions, SDKOptions };
			foreach (Panel p in panels)
			{
				p.Visible = p == options;
			}

			// Gap between the type group and the panel, reused below the panel. At designer sizes:
			// 168 - 152 = 16.
			int dy = options.Top - groupType.Bottom;

			// Example with RasonOptions at designer sizes: bottom 344, so the buttons' top is 344
			// + 16 + 10 = 370, their bottom is 412 and the client height becomes 422.
			btnCancel.Top = btnOk.Top = options.Bottom + dy + 10;
			ClientSize = new Size(ClientSize.Width, btnOk.Bottom + 10);
		}

		private void rbRason_CheckedChanged(object sender, EventArgs e)
		{
			// Unchecking a radio also raises CheckedChanged, so each handler acts only for the
			// radio that became checked.
			if (rbRason.Checked)
			{
				ShowOptions(RasonOptions);
			}
		}

		private void rbContainer_CheckedChanged(object sender, EventArgs e)
		{
			if (rbContainer.Checked)
			{
				ShowOptions(ContainerOptions);
			}
		}

		private void rbSDK_CheckedChanged(object sender, EventArgs e)
		{
			if (rbSDK.Checked)
			{
				ShowOptions(SDKOptions); 
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only on an explicit Dispose, not during
			// finalization.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.tbName = new System.Windows.Forms.TextBox();
			this.tbAddress = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.tbPort = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.btnTestConnection = new System.Windows.Forms.Button();
			this.tbConnect = new System.Windows.Forms.TextBox();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.tbCertificate = new System.Windows.Forms.TextBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.btnRegCertOnServer = new System.Windows.Forms.Button();
			this.groupType = new System.Windows.Forms.GroupBox();
			this.rbRason = new System.Windows.Forms.RadioButton();
			this.rbContainer = new System.Windows.Forms.RadioButton();
			this.rbSDK = new System.Windows.Forms.RadioButton();
			this.SDKOptions = new System.Windows.Forms.Panel();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.RasonOptions = new System.Windows.Forms.Panel();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.label6 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.RasonName = new System.Windows.Forms.TextBox();
			this.RasonPrompt = new System.Windows.Forms.CheckBox();
			this.label4 = new System.Windows.Forms.Label();
			this.RasonInterval = new System.Windows.Forms.TextBox();
			this.ContainerOptions = new System.Windows.Forms.Panel();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.containerToken = new System.Windows.Forms.TextBox();
			this.label13 = new System.Windows.Forms.Label();
			this.containerUserId = new System.Windows.Forms.TextBox();
			this.label12 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.containerName = new System.Windows.Forms.TextBox();
			this.containerInterval = new System.Windows.Forms.TextBox();
			this.label7 = new System.Windows.Forms.Label();
			this.containerPrompt = new System.Windows.Forms.CheckBox();
			this.containerPort = new System.Windows.Forms.TextBox();
			this.containerAddress = new System.Windows.Forms.TextBox();
			this.label9 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.groupBox1.SuspendLayout();
			this.groupType.SuspendLayout();
			this.SDKOptions.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.RasonOptions.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.ContainerOptions.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupType
			// 
			this.groupType.Controls.Add(this.rbRason);
			this.groupType.Controls.Add(this.rbContainer);
			this.groupType.Controls.Add(this.rbSDK);
			this.groupType.Location = new System.Drawing.Point(24, 16);
			this.groupType.Name = "groupType";
			this.groupType.Size = new System.Drawing.Size(632, 136);
			this.groupType.TabIndex = 0;
			this.groupType.TabStop = false;
			this.groupType.Text = "Server Type";
			// 
			// rbRason
			// 
			this.rbRason.AutoSize = true;
			this.rbRason.Checked = true;
			this.rbRason.Location = new System.Drawing.Point(20, 34);
			this.rbRason.Name = "rbRason";
			this.rbRason.Size = new System.Drawing.Size(187, 24);
			this.rbRason.TabIndex = 0;
			this.rbRason.TabStop = true;
			this.rbRason.Text = "Public RASON Server";
			this.rbRason.UseVisualStyleBackColor = true;
			this.rbRason.CheckedChanged += new System.EventHandler(this.rbRason_CheckedChanged);
			// 
			// rbContainer
			// 
			this.rbContainer.AutoSize = true;
			this.rbContainer.Location = new System.Drawing.Point(20, 66);
			this.rbContainer.Name = "rbContainer";
			this.rbContainer.Size = new System.Drawing.Size(273, 24);
			this.rbContainer.TabIndex = 1;
			this.rbContainer.Text = "Private RASON Server (container)";
			this.rbContainer.UseVisualStyleBackColor = true;
			this.rbContainer.CheckedChanged += new System.EventHandler(this.rbContainer_CheckedChanged);
			// 
			// rbSDK
			// 
			this.rbSDK.AutoSize = true;
			this.rbSDK.Location = new System.Drawing.Point(20, 98);
			this.rbSDK.Name = "rbSDK";
			this.rbSDK.Size = new System.Drawing.Size(165, 24);
			this.rbSDK.TabIndex = 2;
			this.rbSDK.Text = "Solver SDK Server";
			this.rbSDK.UseVisualStyleBackColor = true;
			this.rbSDK.CheckedChanged += new System.EventHandler(this.rbSDK_CheckedChanged);
			// 
			// RasonOptions
			// 
			this.RasonOptions.Controls.Add(this.groupBox3);
			this.RasonOptions.Location = new System.Drawing.Point(24, 168);
			this.RasonOptions.Name = "RasonOptions";
			this.RasonOptions.Size = new System.Drawing.Size(632, 176);
			this.RasonOptions.TabIndex = 1;
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.label5);
			this.groupBox3.Controls.Add(this.RasonName);
			this.groupBox3.Controls.Add(this.RasonPrompt);
			this.groupBox3.Controls.Add(this.label4);
			this.groupBox3.Controls.Add(this.RasonInterval);
			this.groupBox3.Controls.Add(this.label6);
			this.groupBox3.Dock = System.Windows.Forms.DockStyle.Fill;
			this.groupBox3.Location = new System.Drawing.Point(0, 0);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(632, 176);
			this.groupBox3.TabIndex = 0;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "RASON Server Options";
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(16, 41);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(55, 20);
			this.label5.TabIndex = 0;
			this.label5.Text = "Name:";
			// 
			// RasonName
			// 
			this.RasonName.Location = new System.Drawing.Point(150, 38);
			this.RasonName.Name = "RasonName";
			this.RasonName.Size = new System.Drawing.Size(462, 26);
			this.RasonName.TabIndex = 1;
			// 
			// RasonPrompt
			// 
			this.RasonPrompt.AutoSize = true;
			this.RasonPrompt.Checked = true;
			this.RasonPrompt.CheckState = System.Windows.Forms.CheckState.Checked;
			this.RasonPrompt.Location = new System.Drawing.Point(20, 82);
			this.RasonPrompt.Name = "RasonPrompt";
			this.RasonPrompt.Size = new System.Drawing.Size(386, 24);
			this.RasonPrompt.TabIndex = 2;
			this.RasonPrompt.Text = "Prompt me when the server has solved my model";
			this.RasonPrompt.UseVisualStyleBackColor = true;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(16, 127);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(122, 20);
			this.label4.TabIndex = 3;
			this.label4.Text = "Polling interval:";
			// 
			// RasonInterval
			// 
			this.RasonInterval.Location = new System.Drawing.Point(150, 124);
			this.RasonInterval.Name = "RasonInterval";
			this.RasonInterval.Size = new System.Drawing.Size(100, 26);
			this.RasonInterval.TabIndex = 4;
			this.RasonInterval.Text = "30";
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(258, 127);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(66, 20);
			this.label6.TabIndex = 5;
			this.label6.Text = "seconds";
			// 
			// ContainerOptions
			// 
			this.ContainerOptions.Controls.Add(this.groupBox2);
			this.ContainerOptions.Location = new System.Drawing.Point(24, 168);
			this.ContainerOptions.Name = "ContainerOptions";
			this.ContainerOptions.Size = new System.Drawing.Size(632, 348);
			this.ContainerOptions.TabIndex = 2;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.label7);
			this.groupBox2.Controls.Add(this.containerName);
			this.groupBox2.Controls.Add(this.label8);
			this.groupBox2.Controls.Add(this.containerAddress);
			this.groupBox2.Controls.Add(this.label9);
			this.groupBox2.Controls.Add(this.containerPort);
			this.groupBox2.Controls.Add(this.label12);
			this.groupBox2.Controls.Add(this.containerUserId);
			this.groupBox2.Controls.Add(this.label13);
			this.groupBox2.Controls.Add(this.containerToken);
			this.groupBox2.Controls.Add(this.containerPrompt);
			this.groupBox2.Controls.Add(this.label11);
			this.groupBox2.Controls.Add(this.containerInterval);
			this.groupBox2.Controls.Add(this.label10);
			this.groupBox2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.groupBox2.Location = new System.Drawing.Point(0, 0);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(632, 348);
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Container Options";
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(16, 41);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(55, 20);
			this.label7.TabIndex = 0;
			this.label7.Text = "Name:";
			// 
			// containerName
			// 
			this.containerName.Location = new System.Drawing.Point(150, 38);
			this.containerName.Name = "containerName";
			this.containerName.Size = new System.Drawing.Size(462, 26);
			this.containerName.TabIndex = 1;
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(16, 83);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(72, 20);
			this.label8.TabIndex = 2;
			this.label8.Text = "Address:";
			// 
			// containerAddress
			// 
			this.containerAddress.Location = new System.Drawing.Point(150, 80);
			this.containerAddress.Name = "containerAddress";
			this.containerAddress.Size = new System.Drawing.Size(462, 26);
			this.containerAddress.TabIndex = 3;
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point(16, 125);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(42, 20);
			this.label9.TabIndex = 4;
			this.label9.Text = "Port:";
			// 
			// containerPort
			// 
			this.containerPort.Location = new System.Drawing.Point(150, 122);
			this.containerPort.Name = "containerPort";
			this.containerPort.Size = new System.Drawing.Size(100, 26);
			this.containerPort.TabIndex = 5;
			// 
			// label12
			// 
			this.label12.AutoSize = true;
			this.label12.Location = new System.Drawing.Point(16, 167);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(67, 20);
			this.label12.TabIndex = 6;
			this.label12.Text = "User ID:";
			// 
			// containerUserId
			// 
			this.containerUserId.Location = new System.Drawing.Point(150, 164);
			this.containerUserId.Name = "containerUserId";
			this.containerUserId.Size = new System.Drawing.Size(462, 26);
			this.containerUserId.TabIndex = 7;
			// 
			// label13
			// 
			this.label13.AutoSize = true;
			this.label13.Location = new System.Drawing.Point(16, 209);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(57, 20);
			this.label13.TabIndex = 8;
			this.label13.Text = "Token:";
			// 
			// containerToken
			// 
			this.containerToken.Location = new System.Drawing.Point(150, 206);
			this.containerToken.Name = "containerToken";
			this.containerToken.Size = new System.Drawing.Size(462, 26);
			this.containerToken.TabIndex = 9;
			// 
			// containerPrompt
			// 
			this.containerPrompt.AutoSize = true;
			this.containerPrompt.Checked = true;
			this.containerPrompt.CheckState = System.Windows.Forms.CheckState.Checked;
			this.containerPrompt.Location = new System.Drawing.Point(20, 252);
			this.containerPrompt.Name = "containerPrompt";
			this.containerPrompt.Size = new System.Drawing.Size(386, 24);
			this.containerPrompt.TabIndex = 10;
			this.containerPrompt.Text = "Prompt me when the server has solved my model";
			this.containerPrompt.UseVisualStyleBackColor = true;
			// 
			// label11
			// 
			this.label11.AutoSize = true;
			this.label11.Location = new System.Drawing.Point(16, 297);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(122, 20);
			this.label11.TabIndex = 11;
			this.label11.Text = "Polling interval:";
			// 
			// containerInterval
			// 
			this.containerInterval.Location = new System.Drawing.Point(150, 294);
			this.containerInterval.Name = "containerInterval";
			this.containerInterval.Size = new System.Drawing.Size(100, 26);
			this.containerInterval.TabIndex = 12;
			this.containerInterval.Text = "30";
			// 
			// label10
			// 
			this.label10.AutoSize = true;
			this.label10.Location = new System.Drawing.Point(258, 297);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(66, 20);
			this.label10.TabIndex = 13;
			this.label10.Text = "seconds";
			// 
			// SDKOptions
			// 
			this.SDKOptions.Controls.Add(this.groupBox4);
			this.SDKOptions.Location = new System.Drawing.Point(24, 168);
			this.SDKOptions.Name = "SDKOptions";
			this.SDKOptions.Size = new System.Drawing.Size(632, 556);
			this.SDKOptions.TabIndex = 3;
			// 
			// groupBox4
			// 
			this.groupBox4.Controls.Add(this.label1);
			this.groupBox4.Controls.Add(this.tbName);
			this.groupBox4.Controls.Add(this.label2);
			this.groupBox4.Controls.Add(this.tbAddress);
			this.groupBox4.Controls.Add(this.label3);
			this.groupBox4.Controls.Add(this.tbPort);
			this.groupBox4.Controls.Add(this.groupBox1);
			this.groupBox4.Controls.Add(this.btnTestConnection);
			this.groupBox4.Controls.Add(this.tbConnect);
			this.groupBox4.Dock = System.Windows.Forms.DockStyle.Fill;
			this.groupBox4.Location = new System.Drawing.Point(0, 0);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(632, 556);
			this.groupBox4.TabIndex = 0;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "SDK Server Options";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(16, 41);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(55, 20);
			this.label1.TabIndex = 0;
			this.label1.Text = "Name:";
			// 
			// tbName
			// 
			this.tbName.Location = new System.Drawing.Point(150, 38);
			this.tbName.Name = "tbName";
			this.tbName.Size = new System.Drawing.Size(462, 26);
			this.tbName.TabIndex = 1;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(16, 83);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(72, 20);
			this.label2.TabIndex = 2;
			this.label2.Text = "Address:";
			// 
			// tbAddress
			// 
			this.tbAddress.Location = new System.Drawing.Point(150, 80);
			this.tbAddress.Name = "tbAddress";
			this.tbAddress.Size = new System.Drawing.Size(462, 26);
			this.tbAddress.TabIndex = 3;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(16, 125);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(42, 20);
			this.label3.TabIndex = 4;
			this.label3.Text = "Port:";
			// 
			// tbPort
			// 
			this.tbPort.Location = new System.Drawing.Point(150, 122);
			this.tbPort.Name = "tbPort";
			this.tbPort.Size = new System.Drawing.Size(100, 26);
			this.tbPort.TabIndex = 5;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.tbCertificate);
			this.groupBox1.Controls.Add(this.btnRegCertOnServer);
			this.groupBox1.Location = new System.Drawing.Point(16, 166);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(596, 132);
			this.groupBox1.TabIndex = 6;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Client Certificate";
			// 
			// tbCertificate
			// 
			this.tbCertificate.Location = new System.Drawing.Point(16, 36);
			this.tbCertificate.Name = "tbCertificate";
			this.tbCertificate.Size = new System.Drawing.Size(564, 26);
			this.tbCertificate.TabIndex = 0;
			// 
			// btnRegCertOnServer
			// 
			this.btnRegCertOnServer.Location = new System.Drawing.Point(290, 76);
			this.btnRegCertOnServer.Name = "btnRegCertOnServer";
			this.btnRegCertOnServer.Size = new System.Drawing.Size(290, 40);
			this.btnRegCertOnServer.TabIndex = 1;
			this.btnRegCertOnServer.Text = "Register Certificate on the Server";
			this.btnRegCertOnServer.UseVisualStyleBackColor = true;
			this.btnRegCertOnServer.Click += new System.EventHandler(this.btnRegCertOnServer_Click);
			// 
			// btnTestConnection
			// 
			this.btnTestConnection.Location = new System.Drawing.Point(16, 314);
			this.btnTestConnection.Name = "btnTestConnection";
			this.btnTestConnection.Size = new System.Drawing.Size(180, 40);
			this.btnTestConnection.TabIndex = 7;
			this.btnTestConnection.Text = "Test Connection";
			this.btnTestConnection.UseVisualStyleBackColor = true;
			this.btnTestConnection.Click += new System.EventHandler(this.TestConnection_Click);
			// 
			// tbConnect
			// 
			this.tbConnect.Location = new System.Drawing.Point(16, 366);
			this.tbConnect.Multiline = true;
			this.tbConnect.Name = "tbConnect";
			this.tbConnect.ReadOnly = true;
			this.tbConnect.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.tbConnect.Size = new System.Drawing.Size(596, 170);
			this.tbConnect.TabIndex = 8;
			this.tbConnect.WordWrap = false;
			// 
			// btnOk
			// 
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Location = new System.Drawing.Point(368, 748);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(140, 42);
			this.btnOk.TabIndex = 4;
			this.btnOk.Text = "OK";
			this.btnOk.UseVisualStyleBackColor = true;
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(516, 748);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(140, 42);
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// FrmAddEditServer
			// 
			this.AcceptButton = this.btnOk;
			this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(680, 812);
			this.Controls.Add(this.groupType);
			this.Controls.Add(this.RasonOptions);
			this.Controls.Add(this.ContainerOptions);
			this.Controls.Add(this.SDKOptions);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FrmAddEditServer";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Add or Edit Server";
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupType.ResumeLayout(false);
			this.groupType.PerformLayout();
			this.SDKOptions.ResumeLayout(false);
			this.groupBox4.ResumeLayout(false);
			this.groupBox4.PerformLayout();
			this.RasonOptions.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.ContainerOptions.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
