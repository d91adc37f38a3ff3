/*
 * Edits the multi-optimization chart's vertical axis label and number format through a text box, a
 * format combo, a decimal-places spinner and a thousands-separator check box. The constructor
 * fills the combo from NumberFormatDS.Data. LoadParams later copies four chart properties into the
 * controls while _bInLoad is set, and each control's change handler sends its one property back
 * through OnChartPropChange. SetControls enables the decimal and separator controls only for one
 * format ID.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Teldazo.UI;

namespace RiskSolver.Globals
{
	/// <summary>
	/// Axis params for multiopt chart.
	/// </summary>
	internal class ucMultiOptPrefsAxis : ucParamsBase
	{
		private System.Windows.Forms.GroupBox grbNumberFormat;
		private Teldazo.UI.ComboboxEx cboNumFormat;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.GroupBox grbAxisLabel;
		private System.Windows.Forms.TextBox txtAxisLabel;
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.NumericUpDown nudDecPlaces;
		private System.Windows.Forms.CheckBox chkThousandsSep;
		private System.Windows.Forms.Label lblDecPlaces;
		/// <summary>
		/// Stays false until the first LoadParams call that actually loads, so LoadParams(false) is
		/// ignored until then.
		/// </summary>
		private bool _bFirstInit = false;

		public ucMultiOptPrefsAxis()
		{
			InitializeComponent();
			if (!DesignMode)
			{
				_bInLoad = true;
				// Each list entry becomes an item whose Tag is the entry itself; later code casts
				// that Tag to SettingListItem and compares its ID.
				ArrayList anfList = NumberFormatDS.Data;
				for (int i = 0 ; i < anfList.Count ; i++)
				{
					cboNumFormat.ItemsEx.Add(anfList[i].ToString(), -1, anfList[i]);
				}
				// Selecting index 0 raises SelectedIndexChanged, which already sends that format
				// as CAxNFor while _bInLoad is still true.
				cboNumFormat.SelectedIndex = 0;
				SetControls();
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
			this.grbNumberFormat = new System.Windows.Forms.GroupBox();
			this.chkThousandsSep = new System.Windows.Forms.CheckBox();
			this.nudDecPlaces = new System.Windows.Forms.NumericUpDown();
			this.lblDecPlaces = new System.Windows.Forms.Label();
			this.cboNumFormat = new Teldazo.UI.ComboboxEx();
			this.label12 = new System.Windows.Forms.Label();
			this.grbAxisLabel = new System.Windows.Forms.GroupBox();
			this.txtAxisLabel = new System.Windows.Forms.TextBox();
			this.grbNumberFormat.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudDecPlaces)).BeginInit();
			this.grbAxisLabel.SuspendLayout();
			this.SuspendLayout();
			// 
			// grbNumberFormat
			// 
			this.grbNumberFormat.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.grbNumberFormat.Controls.Add(this.chkThousandsSep);
			this.grbNumberFormat.Controls.Add(this.nudDecPlaces);
			this.grbNumberFormat.Controls.Add(this.lblDecPlaces);
			this.grbNumberFormat.Controls.Add(this.cboNumFormat);
			this.grbNumberFormat.Controls.Add(this.label12);
			this.grbNumberFormat.Location = new System.Drawing.Point(12, 89);
			this.grbNumberFormat.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.grbNumberFormat.Name = "grbNumberFormat";
			this.grbNumberFormat.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.grbNumberFormat.Size = new System.Drawing.Size(264, 146);
			this.grbNumberFormat.TabIndex = 2;
			this.grbNumberFormat.TabStop = false;
			this.grbNumberFormat.Text = "Number format";
			// 
			// chkThousandsSep
			// 
			this.chkThousandsSep.Location = new System.Drawing.Point(9, 103);
			this.chkThousandsSep.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.chkThousandsSep.Name = "chkThousandsSep";
			this.chkThousandsSep.Size = new System.Drawing.Size(213, 26);
			this.chkThousandsSep.TabIndex = 4;
			this.chkThousandsSep.Text = "Thousands separator";
			this.chkThousandsSep.CheckedChanged += new System.EventHandler(this.chkThousandsSep_CheckedChanged);
			// 
			// nudDecPlaces
			// 
			this.nudDecPlaces.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.nudDecPlaces.Location = new System.Drawing.Point(132, 60);
			this.nudDecPlaces.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.nudDecPlaces.Maximum = new System.Decimal(new int[] {
																		 30,
																		 0,
																		 0,
																		 0});
			this.nudDecPlaces.Name = "nudDecPlaces";
			this.nudDecPlaces.Size = new System.Drawing.Size(116, 26);
			this.nudDecPlaces.TabIndex = 3;
			this.nudDecPlaces.Value = new System.Decimal(new int[] {
																	   2,
																	   0,
																	   0,
																	   0});
			this.nudDecPlaces.ValueChanged += new System.EventHandler(this.nudDecPlaces_ValueChanged);
			// 
			// lblDecPlaces
			// 
			this.lblDecPlaces.AutoSize = true;
			this.lblDecPlaces.Location = new System.Drawing.Point(4, 63);
			this.lblDecPlaces.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblDecPlaces.Name = "lblDecPlaces";
			this.lblDecPlaces.Size = new System.Drawing.Size(120, 20);
			this.lblDecPlaces.TabIndex = 2;
			this.lblDecPlaces.Text = "Decimal places:";
			// 
			// cboNumFormat
			// 
			this.cboNumFormat.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.cboNumFormat.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.cboNumFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboNumFormat.ImageList = null;
			this.cboNumFormat.Location = new System.Drawing.Point(100, 20);
			this.cboNumFormat.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.cboNumFormat.Name = "cboNumFormat";
			this.cboNumFormat.Size = new System.Drawing.Size(148, 27);
			this.cboNumFormat.TabIndex = 1;
			this.cboNumFormat.SelectedIndexChanged += new System.EventHandler(this.cboNumFormat_SelectedIndexChanged);
			// 
			// label12
			// 
			this.label12.AutoSize = true;
			this.label12.Location = new System.Drawing.Point(4, 25);
			this.label12.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(64, 20);
			this.label12.TabIndex = 0;
			this.label12.Text = "Format:";
			// 
			// grbAxisLabel
			// 
			this.grbAxisLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.grbAxisLabel.Controls.Add(this.txtAxisLabel);
			this.grbAxisLabel.Location = new System.Drawing.Point(12, 3);
			this.grbAxisLabel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.grbAxisLabel.Name = "grbAxisLabel";
			this.grbAxisLabel.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.grbAxisLabel.Size = new System.Drawing.Size(267, 84);
			this.grbAxisLabel.TabIndex = 0;
			this.grbAxisLabel.TabStop = false;
			this.grbAxisLabel.Text = "Vertical Axis Label";
			// 
			// txtAxisLabel
			// 
			this.txtAxisLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.txtAxisLabel.Location = new System.Drawing.Point(9, 29);
			this.txtAxisLabel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.txtAxisLabel.Name = "txtAxisLabel";
			this.txtAxisLabel.Size = new System.Drawing.Size(236, 26);
			this.txtAxisLabel.TabIndex = 1;
			this.txtAxisLabel.TextChanged += new System.EventHandler(this.txtAxisLabel_TextChanged);
			// 
			// ucMultiOptPrefsAxis
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
			this.AutoScroll = true;
			this.AutoSize = true;
			this.Controls.Add(this.grbNumberFormat);
			this.Controls.Add(this.grbAxisLabel);
			this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.Name = "ucMultiOptPrefsAxis";
			this.Size = new System.Drawing.Size(297, 475);
			this.grbNumberFormat.ResumeLayout(false);
			this.grbNumberFormat.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudDecPlaces)).EndInit();
			this.grbAxisLabel.ResumeLayout(false);
			this.grbAxisLabel.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		private void SelectNumFormat(NumberFormat nf)
		{
			// Scans from the last item down and stops at the first ID match; if no item has that
			// ID, the current selection stays as it is.
			for (int i = cboNumFormat.ItemsEx.Count - 1 ; i >= 0 ; i--)
			{
				if (((SettingListItem)(cboNumFormat.ItemsEx[i].Tag)).ID == (int)nf)
				{
					cboNumFormat.SelectedIndex = i;
					break;
				}
			}
		}

		#region ucParamsBase Members

		/// <summary>
		/// Initialize controls with data from graph preferences.
		/// </summary>
		public override void LoadParams(bool bImmediate)
		{
			// Example: LoadParams(false) before any load returns at once; LoadParams(true) loads
			// and sets _bFirstInit, after which LoadParams(false) loads too.
			if (!_bFirstInit && !bImmediate)
				return; // delay initial load for quicker startup and less graph redrawing
			_bInLoad = true;

			// Axis label
			txtAxisLabel.Text = (string)GetChartProp("CAxLab");

			// Numeric format
			SelectNumFormat((NumberFormat)GetChartProp("CAxNFor"));

			// Number of decimal places
			nudDecPlaces.Value = (int)GetChartProp("CAxDPla");

			// Thousands separator
			chkThousandsSep.Checked = (bool)GetChartProp("CAxThS");

			SetControls();
			_bInLoad = false;
			_bFirstInit = true;
		}

		#endregion

		#region Event Handlers


		private void cboNumFormat_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			OnChartPropChange(new ChartPropChangeData("CAxNFor",
				(NumberFormat)((SettingListItem)(cboNumFormat.ItemsEx[cboNumFormat.SelectedIndex].Tag)).ID));
			SetControls();
		}

		private void chkThousandsSep_CheckedChanged(object sender, System.EventArgs e)
		{
			OnChartPropChange(new ChartPropChangeData("CAxThS", chkThousandsSep.Checked));
		}

		private void nudDecPlaces_ValueChanged(object sender, System.EventArgs e)
		{
			OnChartPropChange(new ChartPropChangeData("CAxDPla", (int)nudDecPlaces.Value));
		}
		#endregion
		#region Helper Functions

		private void SetControls()
		{
			bool bState;

			if (cboNumFormat.SelectedIndex >= 0) 
			{
				// Decimal places and the separator apply only when the selected item's ID is 2;
				// any other format, or no selection, disables all three controls.
				lblDecPlaces.Enabled = nudDecPlaces.Enabled = bState 
					= ((SettingListItem)(cboNumFormat.ItemsEx[cboNumFormat.SelectedIndex].Tag)).ID == 2;
				chkThousandsSep.Enabled = bState;
			}
			else
			{
				lblDecPlaces.Enabled = nudDecPlaces.Enabled = false;
				chkThousandsSep.Enabled = false;
			}
		}



		private void txtAxisLabel_TextChanged(object sender, System.EventArgs e)
		{
			OnChartPropChange(new ChartPropChangeData("CAxLab", txtAxisLabel.Text));
		}
		#endregion
	}
}
