/*
 * A modal dialog that fetches the user's reporting datasets with the given access token and lists
 * each dataset's name and id. lvDataSets and txtDataSet are public, so the selection or a typed
 * new name stays readable after the dialog closes. OK returns DialogResult.OK, Cancel returns
 * Cancel, and the account link clears the cached login and returns Retry. Ctrl plus mouse wheel
 * enlarges the font.
 */
using Microsoft.Identity.Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RS;
using RiskSolver.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Dynamic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using System.Linq;

namespace RiskSolver
{
	/// <summary> Summary description for frmDataSets.</summary>
	internal class frmDataSets : TeldazoForm
	{
		/// <summary>Required designer variable. </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ColumnHeader dataSetName;
		private System.Windows.Forms.ColumnHeader dataSetID;
		private System.Windows.Forms.Button btnContinue;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		public ListView lvDataSets;
		public TextBox txtDataSet;
		private LinkLabel linkDifferentAccount;

		/// <summary>
		/// A GET on this address returns the JSON dataset list that InitDataSets parses.
		/// </summary>
		private static string datasetsUri = RS.RSInterface.datasetsUri;

		/// <summary>
		/// The total Ctrl+wheel scaling so far, clamped to at least 1.
		/// </summary>
		private double _zoomFactor = 1;

		public frmDataSets(string accessToken)
		{
			InitializeComponent();
			// The list is filled during construction, so the web request runs before the dialog is
			// shown, and a failed request or parse throws from the constructor.
			InitDataSets(accessToken);
			MouseWheel += new MouseEventHandler(Form_MouseWheel);
		}
		private void Form_MouseWheel(object sender, MouseEventArgs e)
		{
			// The test needs Control alone, so Ctrl+Shift+wheel does not zoom.
			if (ModifierKeys == Keys.Control)
			{
				// Calculate the zoom factor
				float zoomChange = (e.Delta > 0) ? 1.1f : 1 / 1.1f;

				// Update the form's zoom factor
				double oldZoom = _zoomFactor;
				_zoomFactor *= zoomChange;

				// Ensure the zoom factor stays within a reasonable range
				_zoomFactor = Math.Max(1, _zoomFactor);


				// The font follows the factor, which is clamped at 1, so wheel-down brings an
				// enlarged font back to its starting size and no further. For example, one step
				// up gives a factor of 1.1 and a font 1.1 times larger.
				if (_zoomFactor != oldZoom)
				{
					this.Font = new Font(this.Font.FontFamily, (float)(this.Font.Size * _zoomFactor / oldZoom), Font.Style);
				}



			}
		}

		private void InitDataSets(string accessToken)
		{
			var res = RSInterface.ThisInterface.DatasetRequest(datasetsUri, HttpMethod.Get, accessToken);
			string reply = RSInterface.ThisInterface.GetResponse(res);
			JObject response = JObject.Parse(reply);
			List<Object> listDatasets = null;
			// The array is read from "datasets", or from "value" if that key is absent. If neither
			// key is present, jToken is null and the next line throws.
			JToken jToken = response.SelectToken("datasets");
			if (jToken == null)
				jToken = response.SelectToken("value");
			listDatasets = jToken.ToObject<List<Object>>();
			lvDataSets.Items.Clear();
			for (int i = 0; i < listDatasets.Count; i++)
			{

				// Each element is reparsed from its JSON text to read its name and id, and an
				// element missing either key throws here.
				string strName = JObject.Parse(listDatasets[i].ToString()).SelectToken("name").ToString();
				string strID = JObject.Parse(listDatasets[i].ToString()).SelectToken("id").ToString();

				lvDataSets.Items.Add(strName).SubItems.Add(strID);

			}
		}

		private void btnContinue_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{

		}

		private void linkDifferentAccounts_Click(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// Retry sets this path apart from OK and Cancel, and the login cache is cleared before
			// the dialog closes.
			RSInterface.ThisInterface.ClearTeamsLoginCache();
			this.DialogResult = DialogResult.Retry;
			this.Close();
		}

		/// <summary>Clean up any resources being used.</summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>This function is used by the framework for autmp generated code.</summary>
		private void InitializeComponent()
		{
			this.lvDataSets = new System.Windows.Forms.ListView();
			this.dataSetName = new System.Windows.Forms.ColumnHeader();
			this.dataSetID = new System.Windows.Forms.ColumnHeader();
			this.btnContinue = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.txtDataSet = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.linkDifferentAccount = new System.Windows.Forms.LinkLabel();
			this.SuspendLayout();
			// 
			// lvDataSets
			// 
			this.lvDataSets.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.dataSetName,
			this.dataSetID});
			this.lvDataSets.HideSelection = false;
			this.lvDataSets.Location = new System.Drawing.Point(12, 31);
			this.lvDataSets.Name = "lvDataSets";
			this.lvDataSets.Size = new System.Drawing.Size(504, 161);
			this.lvDataSets.TabIndex = 53;
			this.lvDataSets.UseCompatibleStateImageBehavior = false;
			this.lvDataSets.View = System.Windows.Forms.View.Details;
			// 
			// dataSetName
			// 
			this.dataSetName.Text = "Name";
			this.dataSetName.Width = 187;
			// 
			// dataSetID
			// 
			this.dataSetID.Text = "ID";
			this.dataSetID.Width = 300;
			// 
			// btnContinue
			// 
			this.btnContinue.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnContinue.Location = new System.Drawing.Point(318, 241);
			this.btnContinue.Name = "btnContinue";
			this.btnContinue.Size = new System.Drawing.Size(96, 28);
			this.btnContinue.TabIndex = 54;
			this.btnContinue.Text = "OK";
			this.btnContinue.UseVisualStyleBackColor = true;
			this.btnContinue.Click += new System.EventHandler(this.btnContinue_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(420, 241);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(96, 28);
			this.btnCancel.TabIndex = 55;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// txtDataSet
			// 
			this.txtDataSet.Location = new System.Drawing.Point(212, 203);
			this.txtDataSet.Name = "txtDataSet";
			this.txtDataSet.Size = new System.Drawing.Size(304, 20);
			this.txtDataSet.TabIndex = 56;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 9);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(188, 13);
			this.label1.TabIndex = 57;
			this.label1.Text = "Select an existing dataset to update....";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(12, 206);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(181, 13);
			this.label2.TabIndex = 58;
			this.label2.Text = "....or enter a name for a new dataset:";
			// 
			// linkDifferentAccount
			// 
			this.linkDifferentAccount.AutoSize = true;
			this.linkDifferentAccount.Location = new System.Drawing.Point(12, 249);
			this.linkDifferentAccount.Name = "linkDifferentAccount";
			this.linkDifferentAccount.Size = new System.Drawing.Size(153, 13);
			this.linkDifferentAccount.TabIndex = 59;
			this.linkDifferentAccount.TabStop = true;
			this.linkDifferentAccount.Text = "Sign in with a different account";
			this.linkDifferentAccount.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkDifferentAccounts_Click);
			// 
			// frmDataSets
			// 
			this.AcceptButton = this.btnContinue;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(525, 276);
			this.Controls.Add(this.linkDifferentAccount);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txtDataSet);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnContinue);
			this.Controls.Add(this.lvDataSets);
			this.DoubleBuffered = true;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmDataSets";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Your DataSets";
			this.ResumeLayout(false);
			this.PerformLayout();

		}

	} // class
} // namespace RiskSolver
