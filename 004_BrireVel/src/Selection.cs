/*
 * The set of selected cells of one grid, kept as cell positions (X the column, Y the row). A cell's
 * Select property reads Contains and writes SetSelected; every other change here goes through that
 * property, so each cell that changes raises its selection events and repaints. The bounds report
 * the origin of the top-left cell and the last row and column any selected cell covers, so a merged
 * cell counts with its whole span. Copy, paste and clear work on the rectangle from LeftTopCell to
 * RightBottomCell, moving values through each cell's formatter as tab-separated lines of text.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace BrireVel
{
	public class Selection
	{
		private GridAbstract m_Grid;
		/// <summary>
		/// Selected positions as keys; the values are unused.
		/// </summary>
		private Hashtable m_hashSelected = new Hashtable();
		private MenuItem[] m_arrContextMenuItems = null;

		public Selection(GridAbstract grid)
		{
			m_Grid = grid;
		}

		public int Count
		{
			get { return m_hashSelected.Count; }
		}

		public bool Contains(Point ptCell)
		{
			return m_hashSelected.ContainsKey(ptCell);
		}

		/// <summary>
		/// Only records the state; CellAbstract.Select calls this and then raises the events.
		/// </summary>
		public void SetSelected(Point ptCell, bool bSelected)
		{
			if (bSelected)
				m_hashSelected[ptCell] = null;
			else
				m_hashSelected.Remove(ptCell);
		}

		/// <summary>
		/// Unselects every cell except the one at ptKeep, which keeps its state; NullPosition
		/// unselects all.
		/// </summary>
		public void Clear(Point ptKeep)
		{
			foreach (Point pt in Positions())
			{
				if (pt != ptKeep)
					Unselect(pt);
			}
		}

		/// <summary>
		/// Makes the selection exactly the given cells: cells outside the list are unselected and
		/// the listed ones selected. A null list leaves the selection as it is.
		/// </summary>
		public void ApplySelection(Point[] arrCells)
		{
			if (arrCells == null)
				return;
			Hashtable hashNew = new Hashtable();
			foreach (Point pt in arrCells)
				hashNew[pt] = null;
			foreach (Point pt in Positions())
			{
				if (!hashNew.ContainsKey(pt))
					Unselect(pt);
			}
			foreach (Point pt in arrCells)
			{
				CellAbstract cell = m_Grid[pt];
				if (cell != null)
					cell.Select = true;
			}
		}

		private Point[] Positions()
		{
			Point[] ret = new Point[m_hashSelected.Count];
			m_hashSelected.Keys.CopyTo(ret, 0);
			return ret;
		}

		private void Unselect(Point pt)
		{
			CellAbstract cell = m_Grid[pt];
			if (cell != null)
				cell.Select = false;
			else
				m_hashSelected.Remove(pt);
		}

		/// <summary>
		/// Spans of the cell at a selected position; a position without a cell counts as 1 by 1.
		/// </summary>
		private Size SpanAt(Point pt)
		{
			CellAbstract cell = m_Grid[pt];
			return (cell == null) ? new Size(1, 1) : cell.SpanSize;
		}

		#region Bounds
		/// <summary>
		/// The bounds are -1 while nothing is selected.
		/// </summary>
		public int MinRow
		{
			get
			{
				int nMin = -1;
				foreach (Point pt in m_hashSelected.Keys)
					if (nMin < 0 || pt.Y < nMin) nMin = pt.Y;
				return nMin;
			}
		}

		public int MinColumn
		{
			get
			{
				int nMin = -1;
				foreach (Point pt in m_hashSelected.Keys)
					if (nMin < 0 || pt.X < nMin) nMin = pt.X;
				return nMin;
			}
		}

		public int MaxRow
		{
			get
			{
				int nMax = -1;
				foreach (Point pt in m_hashSelected.Keys)
					nMax = Math.Max(nMax, pt.Y + SpanAt(pt).Height - 1);
				return nMax;
			}
		}

		public int MaxColumn
		{
			get
			{
				int nMax = -1;
				foreach (Point pt in m_hashSelected.Keys)
					nMax = Math.Max(nMax, pt.X + SpanAt(pt).Width - 1);
				return nMax;
			}
		}

		/// <summary>
		/// Leftmost origin column of the selected cells that cover column nColumn: a selected cell
		/// at column 2 spanning 3 columns gives 2 for column 4. Returns nColumn when no selected cell
		/// covers it.
		/// </summary>
		public int MinColumnInColumn(int nColumn)
		{
			int nMin = nColumn;
			foreach (Point pt in m_hashSelected.Keys)
				if (pt.X <= nColumn && pt.X + SpanAt(pt).Width - 1 >= nColumn)
					nMin = Math.Min(nMin, pt.X);
			return nMin;
		}

		/// <summary>
		/// Rightmost column covered by the selected cells that cover column nColumn.
		/// </summary>
		public int MaxColumnInColumn(int nColumn)
		{
			int nMax = nColumn;
			foreach (Point pt in m_hashSelected.Keys)
				if (pt.X <= nColumn && pt.X + SpanAt(pt).Width - 1 >= nColumn)
					nMax = Math.Max(nMax, pt.X + SpanAt(pt).Width - 1);
			return nMax;
		}

		/// <summary>
		/// Topmost origin row of the selected cells that cover row nRow.
		/// </summary>
		public int MinRowInRow(int nRow)
		{
			int nMin = nRow;
			foreach (Point pt in m_hashSelected.Keys)
				if (pt.Y <= nRow && pt.Y + SpanAt(pt).Height - 1 >= nRow)
					nMin = Math.Min(nMin, pt.Y);
			return nMin;
		}

		/// <summary>
		/// Bottom row covered by the selected cells that cover row nRow.
		/// </summary>
		public int MaxRowInRow(int nRow)
		{
			int nMax = nRow;
			foreach (Point pt in m_hashSelected.Keys)
				if (pt.Y <= nRow && pt.Y + SpanAt(pt).Height - 1 >= nRow)
					nMax = Math.Max(nMax, pt.Y + SpanAt(pt).Height - 1);
			return nMax;
		}

		public Point LeftTopCell
		{
			get { return new Point(MinColumn, MinRow); }
		}

		public Point RightBottomCell
		{
			get { return new Point(MaxColumn, MaxRow); }
		}

		/// <summary>
		/// Union of the display rectangles of the selected cells, in grid client coordinates;
		/// empty while nothing is selected.
		/// </summary>
		public Rectangle SelectionRectangle
		{
			get
			{
				Rectangle rc = Rectangle.Empty;
				foreach (Point pt in m_hashSelected.Keys)
				{
					CellAbstract cell = m_Grid[pt];
					if (cell == null)
						continue;
					rc = rc.IsEmpty ? cell.DisplayRectangle : Rectangle.Union(rc, cell.DisplayRectangle);
				}
				return rc;
			}
		}
		#endregion

		#region Cell values
		/// <summary>
		/// Cells whose EditableMode is None are read-only and are skipped by clear and paste.
		/// </summary>
		private static bool IsReadOnly(CellAbstract cell)
		{
			return cell.VisualProperties.EditableMode == EditableMode.None;
		}

		/// <summary>
		/// Empties every selected cell that can be edited, through the user validation path.
		/// Nothing happens when the grid does not allow clearing.
		/// </summary>
		public void ClearCells()
		{
			if (!m_Grid.AllowClearCells)
				return;
			foreach (Point pt in Positions())
			{
				CellAbstract cell = m_Grid[pt];
				if (cell != null && !IsReadOnly(cell))
					cell.SetUserValue(null);
			}
		}

		/// <summary>
		/// One line per row of the selection rectangle and one tab-separated field per column; a
		/// field holds the exported value of a selected cell, or nothing. Example: 1 and 2 selected
		/// in the first row, 3 and an unselected cell in the second give "1\t2\r\n3\t".
		/// </summary>
		public void ClipboardCopy()
		{
			StringBuilder sb = new StringBuilder();
			for (int r = MinRow; r <= MaxRow; r++)
			{
				for (int c = MinColumn; c <= MaxColumn; c++)
				{
					if (c > MinColumn)
						sb.Append('\t');
					CellAbstract cell = m_Grid[r, c];
					if (cell != null && Contains(cell.Position))
						sb.Append(cell.CellFormatter.ExportValue(cell.Value));
				}
				sb.Append("\r\n");
			}
			Clipboard.SetDataObject(sb.ToString(), true);
		}

		/// <summary>
		/// Lays the clipboard text out as ClipboardCopy writes it, with its first field on the
		/// selection's top-left cell. Each field is imported through the formatter of the cell it
		/// lands on; empty positions, read-only cells and fields outside the grid are skipped.
		/// </summary>
		public void ClipboardPaste()
		{
			if (!m_Grid.AllowPasteCells || Count == 0)
				return;
			IDataObject data = Clipboard.GetDataObject();
			if (data == null || !data.GetDataPresent(DataFormats.Text))
				return;
			string strText = (string)data.GetData(DataFormats.Text);
			if (strText == null)
				return;
			string[] arrLines = strText.Replace("\r\n", "\n").Split('\n');
			// The line break after the last row leaves one empty line at the end.
			int nLines = arrLines.Length;
			if (nLines > 0 && arrLines[nLines - 1].Length == 0)
				nLines--;
			int nRow0 = MinRow, nCol0 = MinColumn;
			for (int i = 0; i < nLines && nRow0 + i < m_Grid.Rows.Count; i++)
			{
				string[] arrFields = arrLines[i].Split('\t');
				for (int j = 0; j < arrFields.Length && nCol0 + j < m_Grid.Columns.Count; j++)
				{
					CellAbstract cell = m_Grid[nRow0 + i, nCol0 + j];
					if (cell != null && !IsReadOnly(cell))
						cell.SetUserValue(cell.CellFormatter.ImportValue(arrFields[j]));
				}
			}
		}
		#endregion

		#region Context menu
		/// <summary>
		/// Items built by the last ContextMenuPopup; null before the first popup.
		/// </summary>
		public MenuItem[] ContextMenuItems
		{
			get { return m_arrContextMenuItems; }
		}

		/// <summary>
		/// Builds the copy, paste and clear items for the coming popup: none while nothing is
		/// selected, and paste and clear only when the grid allows them.
		/// </summary>
		public void ContextMenuPopup(EventArgs e)
		{
			ArrayList arr = new ArrayList();
			if (Count > 0)
			{
				arr.Add(m_Grid.RegisterMenuItem(new MenuItem("Copy", new EventHandler(Menu_Copy))));
				if (m_Grid.AllowPasteCells)
					arr.Add(m_Grid.RegisterMenuItem(new MenuItem("Paste", new EventHandler(Menu_Paste))));
				if (m_Grid.AllowClearCells)
					arr.Add(m_Grid.RegisterMenuItem(new MenuItem("Clear", new EventHandler(Menu_Clear))));
			}
			m_arrContextMenuItems = (MenuItem[])arr.ToArray(typeof(MenuItem));
		}

		private void Menu_Copy(object sender, EventArgs e)
		{
			ClipboardCopy();
		}

		private void Menu_Paste(object sender, EventArgs e)
		{
			ClipboardPaste();
		}

		private void Menu_Clear(object sender, EventArgs e)
		{
			ClearCells();
		}
		#endregion
	}
}
