/*
 * Lists the configured Solver Servers (name, type, address and port, with the default one marked)
 * and manages them: Add and Edit open FrmAddEditServer, Remove deletes the selected entry after a
 * confirmation, and Default makes the selected entry the one used without asking, or clears that
 * choice when it already is. Every change goes straight to the engine's server collection, and the
 * list is filled again from it. The options dialog and the server manager both host it and call
 * Init once before showing it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RiskSolver.RSE;

namespace RiskSolver.SolverServers
{
	internal class SolverServersControl : UserControl
	{
		private System.Windows.Forms.ListView lvServers;
		private System.Windows.Forms.ColumnHeader colName;
		private System.Windows.Forms.ColumnHeader colType;
		private System.Windows.Forms.ColumnHeader colAddress;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Button btnEdit;
		private System.Windows.Forms.Button btnRemove;
		private System.Windows.Forms.Button btnDefault;

		public SolverServersControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The caption for a server type, as the add and edit dialog names it.
		/// </summary>
		internal static string TypeName(int nType)
		{
			switch (nType)
			{
				case SolverServer.SERVER_TYPE.RASON_CLOUD:
					return "Public RASON Server";
				case SolverServer.SERVER_TYPE.RASON_CONTAINER:
					return "Private RASON Server (container)";
				default:
					return "Solver SDK Server";
			}
		}

		/// <summary>
		/// Fills the list from the engine's collection and selects the first entry.
		/// </summary>
		public void Init()
		{
			FillList(0);
		}

		private void FillList(int nSelect)
		{
			SolverServerCollection servers = Global.ResourceLocator.Servers;
			int nDefault = servers.Default;
			lvServers.BeginUpdate();
			lvServers.Items.Clear();
			for (int i = 0; i < servers.Count; i++)
			{
				SolverServer s = servers[i];
				ListViewItem item = new ListViewItem(s.Name + (i == nDefault ? " (default)" : ""));
				item.SubItems.Add(TypeName(s.Type));
				// The public server always has the same fixed address, so only its name tells it
				// apart.
				item.SubItems.Add(s.Type == SolverServer.SERVER_TYPE.RASON_CLOUD ? s.Address : s.Address + ":" + s.Port.ToString());
				lvServers.Items.Add(item);
			}
			lvServers.EndUpdate();
			if (lvServers.Items.Count > 0)
				lvServers.Items[Math.Max(0, Math.Min(nSelect, lvServers.Items.Count - 1))].Selected = true;
			UpdateButtons();
		}

		private int SelectedIndex
		{
			get
			{
				return lvServers.SelectedIndices.Count > 0 ? lvServers.SelectedIndices[0] : -1;
			}
		}

		private void UpdateButtons()
		{
			int i = SelectedIndex;
			btnEdit.Enabled = btnRemove.Enabled = btnDefault.Enabled = i >= 0;
			btnDefault.Text = i >= 0 && i == Global.ResourceLocator.Servers.Default ? "Clear Default" : "Make Default";
		}

		private void btnAdd_Click(object sender, EventArgs e)
		{
			try
			{
				using (FrmAddEditServer frm = new FrmAddEditServer())
				{
					if (frm.ShowDialog(this) != DialogResult.OK)
					{
						frm.Server.Dispose();
						return;
					}
					// The collection takes the engine object; the wrapper made by the dialog is
					// then no longer needed.
					int n = Global.ResourceLocator.Servers.Add(frm.Server);
					frm.Server.Dispose();
					FillList(n);
				}
			}
			catch (Exception err)
			{
				Global.ShowError(err);
			}
		}

		private void btnEdit_Click(object sender, EventArgs e)
		{
			int i = SelectedIndex;
			if (i < 0)
				return;
			try
			{
				// The dialog changes the collection's entry in place when OK is pressed.
				using (FrmAddEditServer frm = new FrmAddEditServer(Global.ResourceLocator.Servers[i]))
				{
					if (frm.ShowDialog(this) == DialogResult.OK)
						FillList(i);
				}
			}
			catch (Exception err)
			{
				Global.ShowError(err);
			}
		}

		private void btnRemove_Click(object sender, EventArgs e)
		{
			int i = SelectedIndex;
			if (i < 0)
				return;
			if (Global.Box(FindForm(), "Remove the server \"" + Global.ResourceLocator.Servers[i].Name + "\"?", Global.AppData.Title,
				MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) != DialogResult.OK)
				return;
			try
			{
				Global.ResourceLocator.Servers.Remove(i);
				FillList(i);
			}
			catch (Exception err)
			{
				Global.ShowError(err);
			}
		}

		private void btnDefault_Click(object sender, EventArgs e)
		{
			int i = SelectedIndex;
			if (i < 0)
				return;
			try
			{
				// -1 means no default: solving on a server then asks which one to use.
				SolverServerCollection servers = Global.ResourceLocator.Servers;
				servers.Default = servers.Default == i ? -1 : i;
				FillList(i);
			}
			catch (Exception err)
			{
				Global.ShowError(err);
			}
		}

		private void lvServers_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateButtons();
		}

		private void lvServers_DoubleClick(object sender, EventArgs e)
		{
			btnEdit_Click(sender, e);
		}

		private void InitializeComponent()
		{
			this.lvServers = new System.Windows.Forms.ListView();
			this.colName = new System.Windows.Forms.ColumnHeader();
			this.colType = new System.Windows.Forms.ColumnHeader();
			this.colAddress = new System.Windows.Forms.ColumnHeader();
			this.btnAdd = new System.Windows.Forms.Button();
			this.btnEdit = new System.Windows.Forms.Button();
			this.btnRemove = new System.Windows.Forms.Button();
			this.btnDefault = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lvServers
			// 
			this.lvServers.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.lvServers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.colName,
			this.colType,
			this.colAddress});
			this.lvServers.FullRowSelect = true;
			this.lvServers.HideSelection = false;
			this.lvServers.Location = new System.Drawing.Point(8, 8);
			this.lvServers.MultiSelect = false;
			this.lvServers.Name = "lvServers";
			this.lvServers.Size = new System.Drawing.Size(425, 276);
			this.lvServers.TabIndex = 0;
			this.lvServers.UseCompatibleStateImageBehavior = false;
			this.lvServers.View = System.Windows.Forms.View.Details;
			this.lvServers.SelectedIndexChanged += new System.EventHandler(this.lvServers_SelectedIndexChanged);
			this.lvServers.DoubleClick += new System.EventHandler(this.lvServers_DoubleClick);
			// 
			// colName
			// 
			this.colName.Text = "Name";
			this.colName.Width = 140;
			// 
			// colType
			// 
			this.colType.Text = "Type";
			this.colType.Width = 140;
			// 
			// colAddress
			// 
			this.colAddress.Text = "Address";
			this.colAddress.Width = 140;
			// 
			// btnAdd
			// 
			this.btnAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnAdd.Location = new System.Drawing.Point(443, 8);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new System.Drawing.Size(140, 42);
			this.btnAdd.TabIndex = 1;
			this.btnAdd.Text = "Add...";
			this.btnAdd.UseVisualStyleBackColor = true;
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// btnEdit
			// 
			this.btnEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnEdit.Location = new System.Drawing.Point(443, 58);
			this.btnEdit.Name = "btnEdit";
			this.btnEdit.Size = new System.Drawing.Size(140, 42);
			this.btnEdit.TabIndex = 2;
			this.btnEdit.Text = "Edit...";
			this.btnEdit.UseVisualStyleBackColor = true;
			this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
			// 
			// btnRemove
			// 
			this.btnRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnRemove.Location = new System.Drawing.Point(443, 108);
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.Size = new System.Drawing.Size(140, 42);
			this.btnRemove.TabIndex = 3;
			this.btnRemove.Text = "Remove";
			this.btnRemove.UseVisualStyleBackColor = true;
			this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
			// 
			// btnDefault
			// 
			this.btnDefault.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnDefault.Location = new System.Drawing.Point(443, 158);
			this.btnDefault.Name = "btnDefault";
			this.btnDefault.Size = new System.Drawing.Size(140, 42);
			this.btnDefault.TabIndex = 4;
			this.btnDefault.Text = "Make Default";
			this.btnDefault.UseVisualStyleBackColor = true;
			this.btnDefault.Click += new System.EventHandler(this.btnDefault_Click);
			// 
			// SolverServersControl
			// 
			// Scaled with the dialog that hosts it, not on its own as well.
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.Controls.Add(this.lvServers);
			this.Controls.Add(this.btnAdd);
			this.Controls.Add(this.btnEdit);
			this.Controls.Add(this.btnRemove);
			this.Controls.Add(this.btnDefault);
			this.Name = "SolverServersControl";
			this.Size = new System.Drawing.Size(593, 292);
			this.ResumeLayout(false);
		}
	}
}
