/*
 * Small modal dialog behind the grid's "Column Width ..." and "Row Height ..." menu items. It shows
 * the current width of one column or height of one row and, on OK, writes the entered value back
 * through the grid's Columns or Rows collection.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BrireVel
{
	internal class frmCellSize : Form
	{
		private Label labelSize;
		private NumericUpDown numSize;
		private Button btnOk;
		private Button btnCancel;

		private GridAbstract m_Grid;
		private int m_nCol = -1;
		private int m_nRow = -1;
		private CellSizeMode m_Mode = CellSizeMode.Col;

		public frmCellSize()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.labelSize = new Label();
			this.numSize = new NumericUpDown();
			this.btnOk = new Button();
			this.btnCancel = new Button();
			this.SuspendLayout();
			this.labelSize.Location = new Point(8, 12);
			this.labelSize.Size = new Size(90, 20);
			this.numSize.Location = new Point(100, 10);
			this.numSize.Size = new Size(80, 20);
			this.numSize.Minimum = 1;
			this.numSize.Maximum = 10000;
			this.btnOk.Location = new Point(24, 44);
			this.btnOk.Size = new Size(75, 23);
			this.btnOk.Text = "OK";
			this.btnOk.DialogResult = DialogResult.OK;
			this.btnOk.Click += new EventHandler(this.btnOk_Click);
			this.btnCancel.Location = new Point(105, 44);
			this.btnCancel.Size = new Size(75, 23);
			this.btnCancel.Text = "Cancel";
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.AcceptButton = this.btnOk;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new Size(192, 76);
			this.Controls.Add(this.labelSize);
			this.Controls.Add(this.numSize);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Col mode edits column nCol and ignores nRow; Row mode edits row nRow and ignores nCol.
		/// </summary>
		public void LoadSetting(GridAbstract grid, int nCol, int nRow, CellSizeMode mode)
		{
			m_Grid = grid;
			m_nCol = nCol;
			m_nRow = nRow;
			m_Mode = mode;
			int nSize;
			if (mode == CellSizeMode.Col)
			{
				this.Text = "Column Width";
				this.labelSize.Text = "Column width:";
				nSize = grid.Columns[nCol].Width;
			}
			else
			{
				this.Text = "Row Height";
				this.labelSize.Text = "Row height:";
				nSize = grid.Rows[nRow].Height;
			}
			this.numSize.Value = Math.Max(this.numSize.Minimum, Math.Min(this.numSize.Maximum, nSize));
		}

		private void btnOk_Click(object sender, EventArgs e)
		{
			if (m_Grid == null)
				return;
			if (m_Mode == CellSizeMode.Col)
				m_Grid.Columns[m_nCol].Width = (int)this.numSize.Value;
			else
				m_Grid.Rows[m_nRow].Height = (int)this.numSize.Value;
		}
	}
}
