/*
 * Event arguments raised by grids and cells: value validation (cancellable, carrying the new and
 * the old value), row and column changes, cell events, focus moves (carrying the position of the
 * other cell), visible-cell touches and scroll position changes.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace BrireVel
{
	public class ValidateEventArgs : CancelEventArgs
	{
		private object m_NewValue;
		private object m_OldValue;

		public ValidateEventArgs(object newValue, object oldValue)
		{
			m_NewValue = newValue;
			m_OldValue = oldValue;
		}

		public object NewValue
		{
			get { return m_NewValue; }
		}

		public object OldValue
		{
			get { return m_OldValue; }
		}

		public override string ToString()
		{
			return "{Validate '" + m_OldValue + "' -> '" + m_NewValue + "'" + (Cancel ? " cancelled}" : "}");
		}
	}

	public class RowEventArgs : EventArgs
	{
		private int m_nRow;

		public RowEventArgs(int nRow)
		{
			m_nRow = nRow;
		}

		public int Row
		{
			get { return m_nRow; }
		}
	}

	public class ColumnEventArgs : EventArgs
	{
		private int m_nColumn;

		public ColumnEventArgs(int nColumn)
		{
			m_nColumn = nColumn;
		}

		public int Column
		{
			get { return m_nColumn; }
		}
	}

	public class CellEventArgs : EventArgs
	{
		private CellAbstract m_Cell;

		public CellEventArgs(CellAbstract cell)
		{
			m_Cell = cell;
		}

		public CellAbstract Cell
		{
			get { return m_Cell; }
		}
	}

	public class CellFocusEventArgs : EventArgs
	{
		/// <summary>
		/// The cell focus comes from on enter, or goes to on leave; NullPosition when none.
		/// </summary>
		private Point m_ptOtherCell;

		public CellFocusEventArgs(Point ptOtherCell)
		{
			m_ptOtherCell = ptOtherCell;
		}

		public Point OtherCell
		{
			get { return m_ptOtherCell; }
		}
	}

	public class CellTouchEventArgs : EventArgs
	{
	}

	public class ScrollPositionChangedEventArgs : EventArgs
	{
	}
}
