/*
 * Grid cell that shows one cube value. The cell stores only its grid and position, and asks the
 * owning CubeGrid for its value, its address and its display text. It also passes owner drawing
 * and double-clicks to the grid. The grid must be a CubeGrid, because every callback casts to it.
 * Display text comes from the grid's OnFormatDataValue, and the formatter falls back to the base
 * formatting when the grid gives no text.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;

namespace BrireVel.CubeGrid
{
	/// <summary>
	/// Cell showing a cube data value.
	/// </summary>
	public class CubeDataCell : CellAbstract
	{
		private static CellVisualProperties m_vp = CellVisualProperties.Default.Clone()
			.SetFont(new Font(FontFamily.GenericSerif, 10, FontStyle.Regular))
			.SetBackColor(Color.WhiteSmoke)
			.SetAllBorderWidth(1)
			.SetAllBorderColor( Color.Black )
			.SetMouseDragResize(true) ;

		private CellVisualProperties m_vpCell;
		private DataCellFormatter m_fmtCell;

		internal CubeDataCell() : base()
		{
			this.m_vpCell = m_vp;	// got to use default default since most code wont be looking at grid def props
			// Each cell has its own formatter bound to it, so formatting can reach this cell's
			// grid.
			m_fmtCell = new DataCellFormatter(this);
		}

		protected override object GetValue()
		{
			// The value is read from the grid on every call and not cached in the cell.
			return ((CubeGrid)this.Grid).CubeValueForACell(this.Row, this.Col);
		}

		public override CellVisualProperties VisualProperties
		{
			get {return m_vpCell;}
			set {m_vpCell = value;}
		}
		public override CellFormatterBase CellFormatter
		{
			get
			{
				return m_fmtCell;
			}
			// The setter is ignored, so the cell always uses its DataCellFormatter.
			set{}
		}

		internal void Bind(GridAbstract grid, int nRow, int nCol)
		{
			m_Grid = grid;
			m_nRow = nRow;
			m_nCol = nCol;
		}

		public override bool OwnerDrawn
		{
			// Follows the grid's OwnerDrawn setting; the setter is ignored.
			get {return ((CubeGrid)this.Grid).OwnerDrawn;}
			set {}
		}

		public object[] Address
		{
			get
			{
				return ((CubeGrid)this.Grid).CubeAddressForACell(this.Row, this.Col);
			}
		}

		protected override void OnOwnerDraw(PaintEventArgsEx e, Rectangle rcDisplay, Color crText, Font font)
		{
			((CubeGrid) this.Grid).OnOwnerDraw(this, e, rcDisplay, crText, font);
		}

		//=================================================
		protected override void OnDoubleClick(EventArgs ev)
		{
			base.OnDoubleClick (ev);
			// The grid's double-click handler runs only when the double-click does not start an
			// editor: either the cell has no CellEditor or its EditableMode lacks DoubleClick.
			if (this.CellEditor == null || (this.VisualProperties.EditableMode & EditableMode.DoubleClick) != EditableMode.DoubleClick)
			{
				((CubeGrid) this.Grid).On_DataCellDoubleClick(this);
			}
		}

		private class DataCellFormatter : CellFormatterBase
		{
			CubeDataCell _cell;

			/// <summary>
			/// The base formatter is created for the double type.
			/// </summary>
			public DataCellFormatter(CubeDataCell cell) : base(typeof(double))
			{
				this._cell = cell;
			}

			/// <summary>
			/// Uses the base formatting when there is no cell, no grid, or the grid's
			/// OnFormatDataValue returns null.
			/// </summary>
			public override string DisplayString(object val)
			{
				if (this._cell == null)
				{
					return base.DisplayString (val);
				}
				CubeGrid grid = (CubeGrid) this._cell.Grid;
				if (grid == null)
				{
					return base.DisplayString (val);
				}
				string displayVal = grid.OnFormatDataValue(val);
				if (displayVal == null)
				{
					return base.DisplayString (val);
				}
				return displayVal;
			}
		}//private class DataCellFormatter : CellFormatterBase
	}// public class CubeDataCell : CellAbstract
}
