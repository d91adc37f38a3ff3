/*
 * Data Location dialog for a distribution that draws its trials from sample data in the workbook.
 * It asks for the cell that receives the function (starting with the cell the caller passes), the
 * range holding the data and whether the samples run down columns or across rows, plus the
 * describing fields the caller writes with the function: author, encryption type and origin. OK
 * requires both locations; the caller reads the properties after the dialog returns OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RiskSolver.SimModelItems
{
	internal class frmDistData : RiskSolver.UI.TeldazoForm
	{
		private System.Windows.Forms.GroupBox groupLocation;
		private System.Windows.Forms.Label label1;
		private Teldazo.UI.RefEditControl refFunction;
		private System.Windows.Forms.Label label2;
		private Teldazo.UI.RefEditControl refData;
		private System.Windows.Forms.RadioButton rbColumns;
		private System.Windows.Forms.RadioButton rbRows;
		private System.Windows.Forms.GroupBox groupInfo;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox tbAuthor;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox tbType;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox tbOrigin;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;

		/// <summary>
		/// A null location becomes an empty address, so the dialog opens with no function cell and
		/// OK then asks for one.
		/// </summary>
		public frmDistData(string strFcnLocation)
		{
			InitializeComponent();
			refFunction.Address = strFcnLocation ?? "";
		}

		/// <summary>
		/// Both locations are trimmed, so an address of only spaces counts as empty in btnOk_Click;
		/// the three describing fields below are returned as typed, neither trimmed nor checked.
		/// </summary>
		public string FunctionLocation { get { return refFunction.Address.Trim(); } }
		public string RangeLocation { get { return refData.Address.Trim(); } }
		public string AuthorName { get { return tbAuthor.Text; } }
		public string EncriptionType { get { return tbType.Text; } }
		public string Origin { get { return tbOrigin.Text; } }
		/// <summary>
		/// rbColumns starts checked, so samples run down columns unless the user picks rows, which
		/// makes this false.
		/// </summary>
		public bool ColumnWise { get { return rbColumns.Checked; } }

		/// <summary>
		/// The button's own DialogResult is OK, so passing both checks closes the dialog with OK. A
		/// failed check sets None to keep it open, and only the first missing location, function
		/// before range, is reported and focused.
		/// </summary>
		private void btnOk_Click(object sender, EventArgs e)
		{
			if (FunctionLocation == "")
			{
				Global.ShowError("Enter the cell for the function.", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				DialogResult = DialogResult.None;
				refFunction.Focus();
				return;
			}
			if (RangeLocation == "")
			{
				Global.ShowError("Enter the range that holds the data.", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				DialogResult = DialogResult.None;
				refData.Focus();
				return;
			}
		}

		/// <summary>
		/// AcceptButton routes Enter through btnOk_Click, while CancelButton closes with Cancel and
		/// skips every check.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupLocation = new System.Windows.Forms.GroupBox();
			this.label1 = new System.Windows.Forms.Label();
			this.refFunction = new Teldazo.UI.RefEditControl();
			this.label2 = new System.Windows.Forms.Label();
			this.refData = new Teldazo.UI.RefEditControl();
			this.rbColumns = new System.Windows.Forms.RadioButton();
			this.rbRows = new System.Windows.Forms.RadioButton();
			this.groupInfo = new System.Windows.Forms.GroupBox();
			this.label3 = new System.Windows.Forms.Label();
			this.tbAuthor = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.tbType = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.tbOrigin = new System.Windows.Forms.TextBox();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.groupLocation.SuspendLayout();
			this.groupInfo.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupLocation
			// 
			this.groupLocation.Controls.Add(this.label1);
			this.groupLocation.Controls.Add(this.refFunction);
			this.groupLocation.Controls.Add(this.label2);
			this.groupLocation.Controls.Add(this.refData);
			this.groupLocation.Controls.Add(this.rbColumns);
			this.groupLocation.Controls.Add(this.rbRows);
			this.groupLocation.Location = new System.Drawing.Point(16, 12);
			this.groupLocation.Name = "groupLocation";
			this.groupLocation.Size = new System.Drawing.Size(480, 160);
			this.groupLocation.TabIndex = 0;
			this.groupLocation.TabStop = false;
			this.groupLocation.Text = "Location";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(16, 36);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(110, 20);
			this.label1.TabIndex = 0;
			this.label1.Text = "&Function cell:";
			// 
			// refFunction
			// 
			this.refFunction.Address = "";
			this.refFunction.Location = new System.Drawing.Point(150, 30);
			this.refFunction.MaximumSize = new System.Drawing.Size(48000, 31);
			this.refFunction.MinimumSize = new System.Drawing.Size(45, 31);
			this.refFunction.Name = "refFunction";
			this.refFunction.RefStyle = Teldazo.UI.RefStyle.A1;
			this.refFunction.Size = new System.Drawing.Size(310, 31);
			this.refFunction.TabIndex = 1;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(16, 78);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(92, 20);
			this.label2.TabIndex = 2;
			this.label2.Text = "&Data range:";
			// 
			// refData
			// 
			this.refData.Address = "";
			this.refData.Location = new System.Drawing.Point(150, 72);
			this.refData.MaximumSize = new System.Drawing.Size(48000, 31);
			this.refData.MinimumSize = new System.Drawing.Size(45, 31);
			this.refData.Name = "refData";
			this.refData.RefStyle = Teldazo.UI.RefStyle.A1;
			this.refData.Size = new System.Drawing.Size(310, 31);
			this.refData.TabIndex = 3;
			// 
			// rbColumns
			// 
			this.rbColumns.AutoSize = true;
			this.rbColumns.Checked = true;
			this.rbColumns.Location = new System.Drawing.Point(150, 118);
			this.rbColumns.Name = "rbColumns";
			this.rbColumns.Size = new System.Drawing.Size(130, 24);
			this.rbColumns.TabIndex = 4;
			this.rbColumns.TabStop = true;
			this.rbColumns.Text = "In &columns";
			this.rbColumns.UseVisualStyleBackColor = true;
			// 
			// rbRows
			// 
			this.rbRows.AutoSize = true;
			this.rbRows.Location = new System.Drawing.Point(300, 118);
			this.rbRows.Name = "rbRows";
			this.rbRows.Size = new System.Drawing.Size(100, 24);
			this.rbRows.TabIndex = 5;
			this.rbRows.Text = "In &rows";
			this.rbRows.UseVisualStyleBackColor = true;
			// 
			// groupInfo
			// 
			this.groupInfo.Controls.Add(this.label3);
			this.groupInfo.Controls.Add(this.tbAuthor);
			this.groupInfo.Controls.Add(this.label4);
			this.groupInfo.Controls.Add(this.tbType);
			this.groupInfo.Controls.Add(this.label5);
			this.groupInfo.Controls.Add(this.tbOrigin);
			this.groupInfo.Location = new System.Drawing.Point(16, 184);
			this.groupInfo.Name = "groupInfo";
			this.groupInfo.Size = new System.Drawing.Size(480, 160);
			this.groupInfo.TabIndex = 1;
			this.groupInfo.TabStop = false;
			this.groupInfo.Text = "Description";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(16, 36);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(61, 20);
			this.label3.TabIndex = 0;
			this.label3.Text = "&Author:";
			// 
			// tbAuthor
			// 
			this.tbAuthor.Location = new System.Drawing.Point(150, 33);
			this.tbAuthor.Name = "tbAuthor";
			this.tbAuthor.Size = new System.Drawing.Size(310, 26);
			this.tbAuthor.TabIndex = 1;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(16, 78);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(122, 20);
			this.label4.TabIndex = 2;
			this.label4.Text = "&Encryption type:";
			// 
			// tbType
			// 
			this.tbType.Location = new System.Drawing.Point(150, 75);
			this.tbType.Name = "tbType";
			this.tbType.Size = new System.Drawing.Size(310, 26);
			this.tbType.TabIndex = 3;
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(16, 120);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(55, 20);
			this.label5.TabIndex = 4;
			this.label5.Text = "&Origin:";
			// 
			// tbOrigin
			// 
			this.tbOrigin.Location = new System.Drawing.Point(150, 117);
			this.tbOrigin.Name = "tbOrigin";
			this.tbOrigin.Size = new System.Drawing.Size(310, 26);
			this.tbOrigin.TabIndex = 5;
			// 
			// btnOk
			// 
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Location = new System.Drawing.Point(208, 360);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(140, 42);
			this.btnOk.TabIndex = 2;
			this.btnOk.Text = "OK";
			this.btnOk.UseVisualStyleBackColor = true;
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(356, 360);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(140, 42);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// frmDistData
			// 
			this.AcceptButton = this.btnOk;
			this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(512, 418);
			this.Controls.Add(this.groupLocation);
			this.Controls.Add(this.groupInfo);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmDistData";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Data Location";
			this.groupLocation.ResumeLayout(false);
			this.groupLocation.PerformLayout();
			this.groupInfo.ResumeLayout(false);
			this.groupInfo.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
