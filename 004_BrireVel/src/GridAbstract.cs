/*
 * Implements an abstract Windows Forms grid that keeps its cells sparsely in a hashtable keyed by
 * position. Row heights and column widths are held in two nested collections, which store only the
 * values that differ from a default and derive every edge position from them. Geometry, hit
 * testing, painting, focus, keyboard navigation and selection all resolve merged cells through
 * CellThatSpansLocation, which returns the cell whose origin and span cover a position. Mouse
 * input runs OnMouseDown, then OnMouseMove, then OnMouseUp, and shares a handful of Point fields
 * that hold CellHash.NullPosition when idle; SetCell resets any of them that point at a replaced
 * cell. Row and column counts change through the collections, which trim cells through
 * RedimCellMatrix before the new count is stored.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Jalrano.Telnetia.MenuImageLib;
using BrireVel.ActiveEditors;

namespace BrireVel
{
	/// <summary>
	/// Base class for concrete grids; it supplies the scrolled container with its content size and
	/// fixed header band sizes through the GetRealSize, TopHeaderHeight and LeftHeaderWidth
	/// overrides near the end of the class.
	/// </summary>
	public abstract class GridAbstract : LargeHeaderScrolled
	{
		#region Private vars & constructor

		//-- commons
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Single image list behind every context menu icon; AddMenuImage appends to it, and the
		/// returned index is what RegisterMenuItem passes on to the menu image component.
		/// </summary>
		private ImageList imageListCommon;
		/// <summary>
		/// One tooltip for the whole control, read and written through CellsContainerToolTipText;
		/// it is created in InitializeComponent, so nothing may touch it earlier in the
		/// constructor.
		/// </summary>
		private ToolTip toolTip;

		/// <summary>
		/// Row geometry; the grid and this collection reference each other, and the collection's
		/// Count setter calls back into RedimCellMatrix and writes the grid's focus field.
		/// </summary>
		private RowInfoCollection m_RowsInfo;
		private ColInfoCollection m_ColsInfo;

		/// <summary>
		/// Sparse cell store: a position with no entry reads back as null. A merged cell is stored
		/// once, under its top-left origin, so the other positions it covers have no entry of their
		/// own.
		/// </summary>
		private Hashtable m_hashCells = new Hashtable();
		private bool m_bEnableTrace = false;
		/// <summary>
		/// One reusable key generator shared by every lookup; each use rebinds it to a grid
		/// position and immediately reads GetCellHashCode, so the key must be taken right after
		/// BindToGrid.
		/// </summary>
		private CellHash m_cellHashGenerator = new CellHash();
		/// <summary>
		/// When true, Dispose keeps the cells and the grid state, and RedimCellMatrix treats every
		/// position as empty so trimmed cells are neither removed nor disposed.
		/// </summary>
		private bool m_bSuppressDispose = false;
		internal Cursor m_OldCursor;
		internal string m_OldToolTipText;

		/// <summary>
		/// Editor currently attached to a cell, set through SetActiveEditor; EditedCell and
		/// EditedCellPosition both return null or NullPosition while this is null.
		/// </summary>
		protected ActiveEditorBase m_ActiveEditor;
		/// <summary>
		/// Position of the focused cell, or NullPosition; the Rows.Count and Columns.Count setters
		/// reset it directly when a shrink leaves it outside the grid.
		/// </summary>
		protected Point m_ptFocusCell = CellHash.NullPosition;
		/// <summary>
		/// Snapshot of the focus position taken by SetPreMouseDownFocusCell, so callers can compare
		/// the focus before and after a mouse-down.
		/// </summary>
		protected Point m_ptPreMouseDownFocusCell = CellHash.NullPosition;
		/// <summary>
		/// Selection object shared by keyboard, mouse and context menu handling; mouse and
		/// Shift+Arrow paths feed it corner rectangles through OnMouseSelectionChange.
		/// </summary>
		protected Selection m_Selection;
		//-- Selection
		private GridSelectionMode m_SelMode = GridSelectionMode.Cell;
		private bool m_bEnableMultiSelection = true;
		//-- Mouse
		protected Point m_ptCellUnderMouse = CellHash.NullPosition;
		/// <summary>
		/// Anchor and moving corners of a rectangular selection; both are NullPosition outside a
		/// drag or Shift selection, and MouseSelectionFinish resets them.
		/// </summary>
		protected Point m_ptStartMouseSelection = CellHash.NullPosition;
		protected Point m_ptEndMouseSelection = CellHash.NullPosition;
		/// <summary>
		/// Cell that received the last mouse-down; later move, click, double-click and up events
		/// are routed to this same cell even when the pointer has left it.
		/// </summary>
		protected Point m_ptMouseDownCell = CellHash.NullPosition;
		private bool m_bPlainRectSelection = false;
		/// <summary>
		/// Static, so setting ContextMenuType on one grid changes the value seen by every grid
		/// instance in the process.
		/// </summary>
		private static MenuType m_nMenuType;

		//-- Menu
		private MenuImage m_MenuImage;
		/// <summary>
		/// Flags deciding which sizing items OnContextMenuPopup appends; by default column resize,
		/// row resize and auto-size items are all offered.
		/// </summary>
		private GridContextMenu m_GridContextMenu = GridContextMenu.AllowColumnResize | GridContextMenu.AllowRowResize | GridContextMenu.AllowAutoSize;
		/// <summary>
		/// Menu assigned through the overridden ContextMenu property; it never becomes the
		/// control's real menu and is merged at the end of each generated popup instead.
		/// </summary>
		private ContextMenu m_OriginalContextMenu;

		//-- Mouse drag
		[Browsable(false)]
		internal bool m_bIsHorzResizing = false;
		[Browsable(false)]
		internal int m_iInitialHorzPos = 0;
		[Browsable(false)]
		internal bool m_bIsVertResizing = false;
		[Browsable(false)]
		internal int m_iInitialVertPos = 0;
		/// <summary>
		/// Cursor to show while a cell drag is possible or under way; CursorBusy reports it as
		/// non-null, and OnMouseMove clears it when the pointer is over no resizable edge.
		/// </summary>
		[Browsable(false)]
		internal Cursor m_crMouseDrag = null;
		/// <summary>
		/// Position of the cell being dragged; while it is not NullPosition, mouse move, up and
		/// leave go to that cell's DoDrag_ methods and skip selection handling entirely.
		/// </summary>
		[Browsable(false)]
		protected Point m_ptMouseDragCell = CellHash.NullPosition;

		/// <summary>
		/// Extra space, beyond the fixed header bands, that MinimumVisibleBodySize adds to the
		/// minimum visible area.
		/// </summary>
		private Size m_MinimumBodySize = new Size(50, 50);

		/// <summary>
		/// Constructor. Performs the initial setup for the control.
		/// </summary>
		public GridAbstract()
		{
			// Owner-drawn, with all painting in WM_PAINT and double buffering, so background erase
			// and paint happen in one pass without flicker.
			SetStyle(ControlStyles.UserPaint |
				ControlStyles.AllPaintingInWmPaint |
				ControlStyles.DoubleBuffer, true);
			// Both collections must exist before InitializeComponent, whose Size assignment can
			// reach OnSizeChanged and DoCellsInRectangle, which read them.
			m_RowsInfo = new RowInfoCollection(this);
			m_ColsInfo = new ColInfoCollection(this);

			InitializeComponent();

			// Runs after InitializeComponent because the setter goes through the tooltip created
			// there.
			CellsContainerToolTipText = "";
			m_Selection = new Selection(this);
			// The base property holds the grid's own menu, used only as a popup trigger; the
			// overridden ContextMenu property stores user menus separately, and ContextMenu_Popup
			// rebuilds the contents each time.
			base.ContextMenu = new ContextMenu();
			base.ContextMenu.Popup += new EventHandler(ContextMenu_Popup);
			// Connects the menu image component to the shared image list now that both exist;
			// InitializeComponent leaves it null.
			m_MenuImage.ImageList = imageListCommon;

			// The same focus handlers are attached to every cell control by RegisterCellControl,
			// so focus moving between the grid and its cell controls is handled in one place.
			this.GotFocus += new EventHandler(Control_GotFocus);
			this.LostFocus += new EventHandler(Control_LostFocus);

			// Process-wide Trace setting, so each trace line written when EnableTrace is on is
			// flushed at once.
			Trace.AutoFlush = true;
		}

		/// <summary>
		/// Dispose the resources.
		/// </summary>
		/// <param name="disposing"/>
		protected override void Dispose(bool disposing)
		{
			// Only the managed teardown happens when disposing; the base class is still called in
			// either case.
			if (disposing)
			{
				// With SuppressDispose set, cells, editor and state survive and only the designer
				// components below are released.
				if (!SuppressDispose)
				{
					// Any edit is ended before the editor and the cells are disposed, so the
					// editor is not torn down with an edit still open.
					if (EditedCell != null)
						EditedCell.EndEdit(true);

					if (m_ActiveEditor != null)
						m_ActiveEditor.Dispose();

					// Every stored cell is disposed, including cells whose controls were
					// registered as child controls of the grid.
					foreach (CellAbstract c in m_hashCells.Values)
						c.Dispose();
					m_hashCells.Clear();
					// References and positions are dropped so later calls on a disposed grid see
					// null and NullPosition rather than disposed objects.
					m_RowsInfo = null;
					m_ColsInfo = null;
					imageListCommon = null;
					toolTip = null;
					m_OldCursor = null;
					m_OldToolTipText = null;
					m_ActiveEditor = null;
					m_Selection = null;
					m_MenuImage = null;
					m_OriginalContextMenu = null;
					m_crMouseDrag = null;
					m_ptPreMouseDownFocusCell = CellHash.NullPosition;

					m_ptCellUnderMouse = CellHash.NullPosition;
					m_ptStartMouseSelection = CellHash.NullPosition;
					m_ptEndMouseSelection = CellHash.NullPosition;
					m_ptMouseDownCell = CellHash.NullPosition;
					m_ptMouseDragCell = CellHash.NullPosition;
					m_ptFocusCell = CellHash.NullPosition;
					// Finalization is suppressed only on this full-teardown branch.
					GC.SuppressFinalize(this);
				}

				// Designer components (image list, menu image component, tooltip) are released
				// even when SuppressDispose is set.
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// Initialization.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.imageListCommon = new System.Windows.Forms.ImageList(this.components);
			this.m_MenuImage = new Jalrano.Telnetia.MenuImageLib.MenuImage(this.components);
			this.SuspendLayout();
			this.imageListCommon.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.imageListCommon.ImageSize = new System.Drawing.Size(16, 16);
			this.imageListCommon.TransparentColor = System.Drawing.Color.Transparent;
			this.m_MenuImage.ImageList = null;
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.BackColor = System.Drawing.Color.White;
			this.Name = "Grid";
			this.Size = new System.Drawing.Size(200, 200);
			this.ResumeLayout(false);
		}
		#endregion

		#region Easy access and maintenance of cells

		#region Commons (basic functions, properties)
		/// <summary>
		/// If its true, some traces will be generated by debug methods.
		/// </summary>
		public bool EnableTrace
		{
			set { m_bEnableTrace = value; }
			get { return m_bEnableTrace; }
		}

		/// <summary>
		/// If its true, the Dispose method will not free the resources.
		/// </summary>
		public bool SuppressDispose
		{
			get { return m_bSuppressDispose; }
			set { m_bSuppressDispose = value; }
		}

		/// <summary>
		/// An easy way to get or change a cell on the grid.
		/// </summary>
		/// <param name="row">The zero based row of the cell.</param>
		/// <param name="col">The zero based column of the cell.</param>
		public CellAbstract this[int row, int col]
		{
			// Row comes first here, unlike the Point indexer below, which reads the column from X.
			get { return GetCell(row, col); }
			set { SetCell(row, col, value); }
		}

		/// <summary>
		/// An easy way to get or change a cell on the grid.
		/// </summary>
		/// <param name="ptCell"><see cref="System.Drawing.Point"/> with the zero based indices to the cell.</param>
		public CellAbstract this[Point ptCell]
		{
			// Point(3, 1) addresses row 1, column 3: Y is the row and X the column throughout the
			// grid.
			get { return GetCell(ptCell.Y, ptCell.X); }
			set { SetCell(ptCell.Y, ptCell.X, value); }
		}

		/// <summary>
		/// Clear all cells.
		/// </summary>
		public void ClearCells()
		{
			// Only drops the entries: the cells are neither disposed nor unbound, and the focus,
			// selection and mouse positions keep their values.
			m_hashCells.Clear();
		}

		/// <summary>
		/// Returns true if a mouse behavior is being done.
		/// </summary>
		public bool CursorBusy
		{
			// True from the moment OnMouseMove or a cell sets a drag cursor until it is cleared
			// again.
			get { return m_crMouseDrag != null; }
		}
		#endregion

		#region Simple access/maintence cells
		/// <summary>
		/// An easy way to get or change a cell on the grid.
		/// It is unsafe, and will not validate row and col.
		/// </summary>
		/// <param name="row">The zero based row of the cell.</param>
		/// <param name="col">The zero based column of the cell.</param>
		protected virtual CellAbstract GetCell(int row, int col)
		{
			// Returns the cell stored under this exact position; a position covered by a merged
			// cell but not its origin returns null, which is what CellThatSpansLocation exists to
			// resolve.
			return (CellAbstract)(m_hashCells[m_cellHashGenerator.BindToGrid(this, row, col).GetCellHashCode()]);
		}

		/// <summary>
		/// An easy way to get or change a cell on the grid.
		/// It is unsafe, and will not validate row and col.
		/// </summary>
		/// <param name="row">The zero based row of the cell.</param>
		/// <param name="col">The zero based column of the cell.</param>
		/// <param name="cell">Cell to be set</param>
		protected virtual void SetCell(int row, int col, CellAbstract cell)
		{
			// Any occupant is detached first, so a position never holds two cells and no grid
			// state keeps pointing at a removed cell.
			CellAbstract existentCell = (CellAbstract)(m_hashCells[m_cellHashGenerator.BindToGrid(this, row, col).GetCellHashCode()]);
			if (existentCell != null)
			{
				// The outgoing cell loses its selection and focus marks before it is unbound.
				existentCell.Select = false;
				existentCell.Unfocus();
				// Mouse-selection corners, the mouse-down cell and the drag cell that refer to
				// this position are reset so later mouse events do not reach a detached cell.
				if (existentCell.Position == m_ptStartMouseSelection ||
					existentCell.Position == m_ptEndMouseSelection)
				{
					m_ptStartMouseSelection = m_ptEndMouseSelection = CellHash.NullPosition;
				}
				if (existentCell.Position == m_ptMouseDownCell)
					m_ptMouseDownCell = CellHash.NullPosition;
				if (existentCell.Position == m_ptMouseDragCell)
					m_ptMouseDragCell = CellHash.NullPosition;
				// An edit open on this position is ended before the cell leaves the grid.
				if (existentCell.Position == EditedCellPosition)
					ActiveEditor.EndEdit(true);
				// The key is recomputed because the shared generator may have been rebound by
				// calls made in between.
				m_hashCells.Remove(m_cellHashGenerator.BindToGrid(this, row, col).GetCellHashCode());
				existentCell.UnBindToGrid();
			}
			// A null cell just leaves the position empty. A non-null cell must not already belong
			// to a grid, this one included, so callers moving a cell clear its old position first,
			// as SortRangeRows and the row and column shifts do.
			if (cell != null)
			{
				m_hashCells[m_cellHashGenerator.BindToGrid(this, row, col).GetCellHashCode()] = cell;
				if (cell.Grid != null)
					throw new ArgumentException("This cell already has a linked grid " + cell, "cell");
				cell.BindToGrid(this, row, col);
				// A newly placed cell always starts unselected and is repainted at its new
				// location.
				cell.Select = false;
				cell.Invalidate();
			}
		}

		/// <summary>
		/// Adds the control of a cell to the grid and hooks its focus events.
		/// </summary>
		/// <param name="cell">The cell that owns the control.</param>
		/// <param name="ctrlCell">The control to be added.</param>
		protected internal void RegisterCellControl(CellAbstract cell, Control ctrlCell)
		{
			// TabStop is turned off so Tab never lands inside a cell control; ProcessCmdKey
			// handles Tab and Shift+Tab itself and moves between cells.
			ctrlCell.TabStop = false;
			this.Controls.Add(ctrlCell);
			ctrlCell.GotFocus += new EventHandler(Control_GotFocus);
			ctrlCell.LostFocus += new EventHandler(Control_LostFocus);
		}

		/// <summary>
		/// Removes the control of a cell from the grid.
		/// </summary>
		/// <param name="ctrlCell">The control to be removed.</param>
		protected internal void UnregisterCellControl(Control ctrlCell)
		{
			this.Controls.Remove(ctrlCell);
		}
		#endregion

		#region Col/Row table maintnance methods
		/// <summary>
		/// Redim the cell matrix. Cells that don't fit inside rows and cols will be disposed.
		/// </summary>
		/// <param name="rows">Number of new rows (after redim).</param>
		/// <param name="cols">Number of new cols (after redim).</param>
		protected virtual void RedimCellMatrix(int rows, int cols)
		{
			// Called by the Count setters before the new count is stored, so Rows.Count and
			// Columns.Count still hold the old size. For 6 rows by 4 columns shrunk to 3 rows, the
			// first loop empties rows 5, 4 and 3 in every column.
			for (int r = Rows.Count - 1; r >= rows; --r)
			{
				for (int c = Columns.Count - 1; c >= 0; --c)
				{
					// With SuppressDispose set the lookup is skipped, so trimmed cells stay in the
					// hash and are not disposed.
					CellAbstract cell = (SuppressDispose) ? null : (CellAbstract)m_hashCells[m_cellHashGenerator.BindToGrid(this, r, c).GetCellHashCode()];
					if (cell != null)
					{
						m_hashCells.Remove(m_cellHashGenerator.BindToGrid(this, r, c).GetCellHashCode());
						cell.Dispose();
					}
				}
			}
			// The second loop trims columns at or beyond the new column count in every old row;
			// rows already emptied by the first loop simply find nothing.
			for (int r = Rows.Count - 1; r >= 0; --r)
			{
				for (int c = Columns.Count - 1; c >= cols; --c)
				{
					CellAbstract cell = (SuppressDispose) ? null : (CellAbstract)m_hashCells[m_cellHashGenerator.BindToGrid(this, r, c).GetCellHashCode()];
					if (cell != null)
					{
						m_hashCells.Remove(m_cellHashGenerator.BindToGrid(this, r, c).GetCellHashCode());
						cell.Dispose();
					}
				}
			}
		}

		/// <summary>
		/// Sort a range rows by a simple collumn value, using the <see cref="CellComparer"/> class.
		/// </summary>
		/// <param name="p_RangeToSort">The Range to be sorted</param>
		/// <param name="p_AbsoluteColKeys">The absolute column index to be used as Key in the sort algortithm (must be between <b>p_StartCol</b> and <b>p_EndCol</b>)</param>
		/// <param name="p_bAsc">Sort Ascending or Descending</param>
		/// <param name="p_CellComparer">The <see cref="IComparer"/> used to compare between cells. If null, <see cref="CellComparer"/> will be used</param>
		/// <exception cref="ArgumentException">The P_RangeToSort argument is not a valid range</exception>
		public virtual void SortRangeRows(IRange p_RangeToSort, int p_AbsoluteColKeys, bool p_bAsc, IComparer p_CellComparer)
		{
			// The range is resolved against this grid, and the overload below does the work.
			GridRange range = p_RangeToSort.GetRange(this);
			SortRangeRows(range.StartRow, range.StartCol, range.EndRow, range.EndCol, p_AbsoluteColKeys, p_bAsc, p_CellComparer);
		}

		/// <summary>
		/// Sort rows by a simple collumn value, using the <see cref="CellComparer"/> class.
		/// </summary>
		/// <param name="p_StartRow">The Start row index</param>
		/// <param name="p_StartCol">The Start column index</param>
		/// <param name="p_EndRow">The end row index</param>
		/// <param name="p_EndCol">The end column index</param>
		/// <param name="p_AbsoluteColKeys">The absolute column index to be used as Key in the sort algortithm (must be between <b>p_StartCol</b> and <b>p_EndCol</b>)</param>
		/// <param name="p_bAsc">Sort Ascending or Descending</param>
		/// <param name="p_CellComparer">The <see cref="IComparer"/> used to compare between cells. If null, <see cref="CellComparer"/> will be used</param>
		public virtual void SortRangeRows(int p_StartRow, int p_StartCol, int p_EndRow, int p_EndCol, int p_AbsoluteColKeys, bool p_bAsc, IComparer p_CellComparer)
		{
			// Start must not exceed end in either direction; a single-row range is allowed and
			// sorts nothing.
			if (p_EndRow < p_StartRow)
				throw new ArgumentException("Invalid range", "p_StartRow");
			if (p_EndCol < p_StartCol)
				throw new ArgumentException("Invalid range", "p_StartCol");
			if (p_AbsoluteColKeys > p_EndCol && p_AbsoluteColKeys < p_StartCol)
				throw new ArgumentException("Invalid range", "p_AbsoluteColKeys");

			// One array of cells per row in the range, plus a parallel array of key cells;
			// Array.Sort(keys, items) reorders each row together with its key.
			CellAbstract[][] cellArray = new CellAbstract[p_EndRow - p_StartRow + 1][];
			CellAbstract[] cellKeyColumn = new CellAbstract[p_EndRow - p_StartRow + 1];
			int rowC = 0;
			for (int row = p_StartRow; row <= p_EndRow; row++)
			{
				// The key may be null when the key column has no cell at that row; the comparer
				// then receives null.
				cellKeyColumn[rowC] = this.GetCell(row, p_AbsoluteColKeys);
				int colC = 0;
				cellArray[rowC] = new CellAbstract[p_EndCol - p_StartCol + 1];
				for (int col = p_StartCol; col <= p_EndCol; col++)
				{
					cellArray[rowC][colC] = this.GetCell(row, col);
					colC++;
				}
				rowC++;
			}

			IComparer comparer = p_CellComparer;
			// Without a caller comparer, CellComparer decides the order.
			if (comparer == null) comparer = new CellComparer();

			// Sorts the key array and applies the same permutation to the row arrays, so rows stay
			// intact.
			Array.Sort(cellKeyColumn, cellArray, comparer);

			// Ascending writes the first sorted row to the top of the range; descending writes it
			// to the bottom. For sorted keys A, B, C in rows 2 to 4, ascending gives 2=A, 3=B, 4=C
			// and descending gives 4=A, 3=B, 2=C.
			rowC = 0;
			if (p_bAsc)
			{
				for (int row = p_StartRow; row <= p_EndRow; row++)
				{
					int colC = 0;
					for (int col = p_StartCol; col <= p_EndCol; col++)
					{
						// The target is cleared first, which unbinds its occupant. If the incoming
						// cell is still bound at a position not yet rewritten, that position is
						// cleared too, because SetCell rejects a cell that already has a grid.
						this.SetCell(row, col, null);
						CellAbstract existentCell = cellArray[rowC][colC];
						if (existentCell != null && existentCell.Grid != null && existentCell.Row >= 0 && existentCell.Col >= 0)
						{
							this.SetCell(existentCell.Row, existentCell.Col, null);
						}
						this.SetCell(row, col, cellArray[rowC][colC]);
						colC++;
					}
					rowC++;
				}
			}
			else
			{
				for (int row = p_EndRow; row >= p_StartRow; row--)
				{
					int colC = 0;
					for (int col = p_StartCol; col <= p_EndCol; col++)
					{
						this.SetCell(row, col, null);
						CellAbstract existentCell = cellArray[rowC][colC];
						if (existentCell != null && existentCell.Grid != null && existentCell.Row >= 0 && existentCell.Col >= 0)
						{
							this.SetCell(existentCell.Row, existentCell.Col, null);
						}
						this.SetCell(row, col, cellArray[rowC][colC]);
						colC++;
					}
					rowC++;
				}
			}
		}
		#endregion

		#endregion

		#region Cell matrix methods
		/// <summary>
		/// Retrieves a <see cref="CellAbstract"/> at a specific position (table index).
		/// </summary>
		/// <param name="nRow">The zero-based row.</param>
		/// <param name="nCol">The zero-based column.</param>
		/// <returns></returns>
		public CellAbstract CellThatSpansLocation(int nRow, int nCol)
		{
			// Positions outside the grid return null at once.
			if ((Rows.Count <= nRow) || (nRow < 0) || (Columns.Count <= nCol) || (nCol < 0))
				return null;
			// Searches up and to the left from the target, since a covering cell's origin can only
			// lie there. In each row the first cell found either covers the target or raises
			// limitC to its right edge, so rows above never look left of a cell that sits in the
			// way. The loop stops once limitC passes the target column.
			for (int r = nRow, limitC = 0; r >= 0 && nCol >= limitC; r--)
			{
				for (int c = nCol; c >= limitC; c--)
				{
					CellAbstract ret = GetCell(r, c);
					if (ret != null)
					{
						// The cell covers the target when its last column reaches nCol and its
						// last row reaches nRow. For target row 2, column 3: a cell at (2, 1)
						// spanning 2 columns ends at column 2, so limitC becomes 3; in row 1 a
						// cell at column 3 with RowSpan 2 ends at row 2 and is returned.
						if ((ret.ColSpan - 1 + c >= nCol) && (ret.RowSpan - 1 + r >= nRow))
							return ret;
						limitC = ret.Col + ret.ColSpan;
						break;
					}
				}
			}
			return null;
		}
		#endregion

		#region Rows and Columns info
		/// <summary>
		/// Columns(ColumnInfo) info like width. Similar to <see cref="RowInfoCollection"/>
		/// </summary>
		public ColInfoCollection Columns
		{
			set { m_ColsInfo = value; }
			get { return m_ColsInfo; }
		}

		/// <summary>
		/// Rows(RowInfo) info like height. Similar to <see cref="ColInfoCollection"/>
		/// </summary>
		public RowInfoCollection Rows
		{
			set { m_RowsInfo = value; }
			get { return m_RowsInfo; }
		}
		#endregion

		#region Column and Row operations (insert, remove, move and set)
		private bool _bAllowPasteCells = true;

		/// <summary>
		/// Specifies whether Paste Cells actions will work on this grid.<para></para>
		/// <b>Virtual property with default Value = true (paste allowed).</b>
		/// </summary>
		public virtual bool AllowPasteCells
		{
			get { return _bAllowPasteCells; }
			set { _bAllowPasteCells = value; }
		}

		private bool _bAllowClearCells = true;

		/// <summary>
		/// Specifies whether Clear Cells actions will work on this grid.
		///<para></para>
		/// <b>Virtual property with default Value = true (clear allowed).</b>
		/// </summary>
		public virtual bool AllowClearCells
		{
			get { return _bAllowClearCells; }
			set { _bAllowClearCells = value; }
		}

		/// <summary>
		/// Hook called when inserts a row in a specific position.
		/// </summary>
		/// <param name="nRow">Zero-based row position.</param>
		/// <param name="nCount">Number of rows inserted.</param>
		protected virtual void OnInsertRows(int nRow, int nCount)
		{
			// Called after the count has grown, so Rows.Count already includes the new rows. Cells
			// move down by nCount starting from the bottom, so none is overwritten before it has
			// moved. Inserting 2 rows at row 1 with 6 rows now moves rows 3, 2 and 1 to 5, 4 and
			// 3, leaving rows 1 and 2 empty.
			for (int row = Rows.Count - 1; row > nRow + nCount - 1; row--)
			{
				for (int col = 0; col < Columns.Count; col++)
				{
					// The cell is read before its position is cleared, since clearing unbinds it;
					// once unbound, SetCell accepts it at the new row.
					CellAbstract cell = (CellAbstract)m_hashCells[m_cellHashGenerator.BindToGrid(this, row - nCount, col).GetCellHashCode()];
					SetCell(row - nCount, col, null);
					SetCell(row, col, cell);
				}
			}
		}
		/// <summary>
		/// Hook called when a row is removed in a specific position.
		/// </summary>
		/// <param name="nRow">Zero-based row position.</param>
		/// <param name="nCount">Number of rows removed.</param>
		protected virtual void OnRemoveRows(int nRow, int nCount)
		{
			// Called before the count shrinks, so Rows.Count is still the old value. Cells move up
			// by nCount from the top down. Removing 2 rows at row 1 out of 6 moves rows 3, 4 and 5
			// to 1, 2 and 3; occupants of the removed rows are unbound by SetCell when
			// overwritten, not disposed.
			for (int row = nRow + nCount; row < Rows.Count; row++)
			{
				for (int col = 0; col < Columns.Count; col++)
				{
					CellAbstract cell = (CellAbstract)m_hashCells[m_cellHashGenerator.BindToGrid(this, row, col).GetCellHashCode()];
					SetCell(row, col, null);
					SetCell(row - nCount, col, cell);
				}
			}
		}

		/// <summary>
		/// Move a specific row to another.
		/// </summary>
		/// <param name="nFrom">Original zero-based position.</param>
		/// <param name="nTo">Target zero-based position.</param>
		/// <param name="nCount">Count of rows to be moved.</param>
		protected virtual void MoveRows(int nFrom, int nTo, int nCount)
		{
			// The block is lifted out, its rows closed up with OnRemoveRows, a gap opened at nTo
			// with OnInsertRows, and the block dropped into it. The count never changes, so nTo is
			// read after the removal. Moving row 0 to 2 in 5 rows gives the order 1, 2, 0, 3, 4.
			// Only cells move; custom row heights stay with their indices.
			if (nFrom == nTo) return;

			CellAbstract[,] cells = new CellAbstract[nCount, Columns.Count];
			for (int r2 = 0, r1 = nFrom; r2 < nCount; ++r1, ++r2)
			{
				for (int c = 0; c < Columns.Count; ++c)
				{
					cells[r2, c] = (CellAbstract)m_hashCells[m_cellHashGenerator.BindToGrid(this, r1, c).GetCellHashCode()];
					SetCell(r1, c, null);
				}
			}
			// Both shifts run with Rows.Count unchanged, which is what keeps the block's row count
			// constant across the move.
			OnRemoveRows(nFrom, nCount);
			OnInsertRows(nTo, nCount);
			for (int r2 = 0, r1 = nTo; r2 < nCount; ++r1, ++r2)
			{
				for (int c = 0; c < Columns.Count; ++c)
				{
					// Clears whatever OnInsertRows may have left in the gap before placing the
					// saved cell.
					SetCell(r1, c, null);
					SetCell(r1, c, cells[r2, c]);
				}
			}
		}

		/// <summary>
		/// An easy way to set all cells of a specific row at once.
		/// </summary>
		/// <param name="nRow">Zero-based row.</param>
		/// <param name="arrCells">Array of <see cref="CellAbstract"/> to be set in <paramref name="nRow"/>.</param>
		protected virtual void SetRow(int nRow, CellAbstract[] arrCells)
		{
			// Cells beyond Columns.Count are ignored, and columns beyond the array's length keep
			// their current cells.
			int nMax = Math.Min(Columns.Count, arrCells.Length);
			for (int c = 0; c < nMax; c++)
			{
				SetCell(nRow, c, null);
				SetCell(nRow, c, arrCells[c]);
			}
		}

		/// <summary>
		/// Hook called when inserts a column in a specific position.
		/// </summary>
		/// <param name="nColumn">Zero-based column position.</param>
		/// <param name="nCount">Number of columns inserted.</param>
		protected virtual void OnInsertColumns(int nColumn, int nCount)
		{
			// Column counterpart of OnInsertRows: called after the count has grown and shifts
			// right to left, so inserting 1 column at 0 in a 4-column grid moves columns 2, 1 and
			// 0 to 3, 2 and 1.
			for (int col = Columns.Count - 1; col > nColumn + nCount - 1; col--)
			{
				for (int row = 0; row < Rows.Count; row++)
				{
					CellAbstract cell = (CellAbstract)m_hashCells[m_cellHashGenerator.BindToGrid(this, row, col - nCount).GetCellHashCode()];
					SetCell(row, col - nCount, null);
					SetCell(row, col, cell);
				}
			}
		}
		/// <summary>
		/// Hook called when a columns is removed in a specific position.
		/// </summary>
		/// <param name="nColumn">Zero-based column position.</param>
		/// <param name="nCount">Number of columns removed.</param>
		protected virtual void OnRemoveColumns(int nColumn, int nCount)
		{
			// Column counterpart of OnRemoveRows: runs before the count shrinks and shifts left,
			// so removed columns' cells are unbound as they are overwritten.
			for (int col = nColumn + nCount; col < Columns.Count; col++)
			{
				for (int row = 0; row < Rows.Count; row++)
				{
					CellAbstract cell = (CellAbstract)m_hashCells[m_cellHashGenerator.BindToGrid(this, row, col).GetCellHashCode()];
					SetCell(row, col, null);
					SetCell(row, col - nCount, cell);
				}
			}
		}
		/// <summary>
		/// Move a specific column to another.
		/// </summary>
		/// <param name="nFrom">Original zero-based position.</param>
		/// <param name="nTo">Target zero-based position.</param>
		/// <param name="nCount">Count of column to be moved.</param>
		protected virtual void MoveColumns(int nFrom, int nTo, int nCount)
		{
			// Same lift, close, open and place sequence as MoveRows, applied to columns; custom
			// widths stay with their indices.
			if (nFrom == nTo) return;

			CellAbstract[,] cells = new CellAbstract[Rows.Count, nCount];
			for (int c2 = 0, c1 = nFrom; c2 < nCount; ++c1, ++c2)
			{
				for (int r = 0; r < Rows.Count; ++r)
				{
					cells[r, c2] = (CellAbstract)m_hashCells[m_cellHashGenerator.BindToGrid(this, r, c1).GetCellHashCode()];
					SetCell(r, c1, null);
				}
			}
			OnRemoveColumns(nFrom, nCount);
			OnInsertColumns(nTo, nCount);
			for (int c2 = 0, c1 = nTo; c2 < nCount; ++c1, ++c2)
			{
				for (int r = 0; r < Rows.Count; ++r)
				{
					SetCell(r, c1, null);
					SetCell(r, c1, cells[r, c2]);
				}
			}
		}

		/// <summary>
		/// An easy way to set all cells of a specific column at once.
		/// </summary>
		/// <param name="nColumn">Zero-based column.</param>
		/// <param name="arrCells">Array of <see cref="CellAbstract"/> to be set in <paramref name="nColumn"/>.</param>
		protected virtual void SetColumn(int nColumn, CellAbstract[] arrCells)
		{
			int nMax = Math.Min(Rows.Count, arrCells.Length);
			for (int r = 0; r < nMax; r++)
			{
				// SetCell itself unbinds whatever already occupies each row of the column before
				// placing the new cell.
				SetCell(r, nColumn, arrCells[r]);
			}
		}
		#endregion

		#region Rectangles (cells, bounds)
		/// <summary>
		/// Retrieves the rectangle that represents a Display surface of a <see cref="CellAbstract"/>.
		/// </summary>
		/// <param name="nRow">Cell row position.</param>
		/// <param name="nCol">Cell col position.</param>
		/// <param name="nRowSpan">Cell row span.</param>
		/// <param name="nColSpan">Cell col span.</param>
		/// <returns>The retrieved client rectangle.</returns>
		protected internal virtual Rectangle GetCellDisplayRectangle(int nRow, int nCol, int nRowSpan, int nColSpan)
		{
			// Fixed rows and columns never scroll, so they keep the absolute coordinate; scrolling
			// parts take the converted client coordinate. Either way RealOffset is added last.
			// Thus a cell in fixed row 0 keeps its top edge however far the body has scrolled.
			Rectangle rtAbsRect = GetCellAbsoluteRectangle(nRow, nCol, nRowSpan, nColSpan);
			Point ptClient = AbsoluteToClient(rtAbsRect.Location);
			if (nRow >= Rows.FixedRows)
				rtAbsRect.Y = ptClient.Y;
			if (nCol >= Columns.FixedColumns)
				rtAbsRect.X = ptClient.X;
			rtAbsRect.Y += RealOffset.Y;
			rtAbsRect.X += RealOffset.X;
			return rtAbsRect;
		}
		/// <summary>
		/// Retrieves the rectangle that represents a Display surface of a <see cref="CellAbstract"/> in the absolute positions.
		/// </summary>
		/// <param name="nRow">Cell row position.</param>
		/// <param name="nCol">Cell col position.</param>
		/// <param name="nRowSpan">Cell row span.</param>
		/// <param name="nColSpan">Cell col span.</param>
		/// <returns>The retrieved absolute rectangle.</returns>
		protected internal virtual Rectangle GetCellAbsoluteRectangle(int nRow, int nCol, int nRowSpan, int nColSpan)
		{
			// Out-of-range positions get an empty rectangle at the origin. Spans are clipped at
			// the grid edge: with 4 rows of height 20, row 2 with RowSpan 3 is 40 high, not 60.
			if (nRow >= 0 && nRow < Rows.Count && nCol >= 0 && nCol < Columns.Count)
			{
				int nWidth = m_ColsInfo[nCol].Width;
				int nHeight = m_RowsInfo[nRow].Height;
				if (nRowSpan > 1)
				{
					for (int nR = nRow + 1; nR < nRow + nRowSpan && nR < Rows.Count; nR++)
						nHeight += m_RowsInfo[nR].Height;
				}
				if (nColSpan > 1)
				{
					for (int nC = nCol + 1; nC < nCol + nColSpan && nC < Columns.Count; nC++)
						nWidth += m_ColsInfo[nC].Width;
				}
				// Left and Top are summed from the collections each time, so the cost grows with
				// the number of custom sizes.
				return new Rectangle(Columns[nCol].Left, Rows[nRow].Top, nWidth, nHeight);
			}
			else
			{
				return new Rectangle(0, 0, 0, 0);
			}
		}

		/// <summary>
		/// Tests whether the current cell is visible or not.
		/// </summary>
		/// <param name="cell">Zero-based cell position.</param>
		private bool IsCellVisible(CellAbstract cell)
		{
			return IsRectVisible(GetCellAbsoluteRectangle(cell.Row, cell.Col, cell.RowSpan, cell.ColSpan), true);
		}

		/// <summary>
		/// Scroll a specific cell to top and left of the grid.
		/// </summary>
		/// <param name="ptCellToShow">Position of cell (column-row index).</param>
		public void ShowCell(Point ptCellToShow)
		{
			// Uses the stored cell's rectangle, so a merged cell is scrolled into view whole; an
			// empty position is treated as a 1x1 cell.
			if (ptCellToShow == CellHash.NullPosition) return;
			CellAbstract cell = this[ptCellToShow];
			Rectangle rtCell = (cell != null) ? cell.DisplayRectangle :
				GetCellDisplayRectangle(ptCellToShow.Y, ptCellToShow.X, 1, 1);
			// A scrolling cell that lies partly under the fixed header band has its target shifted
			// up by the header height before conversion and MakeRectVisible.
			if ((rtCell.Y < TopHeaderHeight && ptCellToShow.Y >= Rows.FixedRows))
			{
				rtCell.Y -= TopHeaderHeight;
			}
			if ((rtCell.X < LeftHeaderWidth && ptCellToShow.X >= Columns.FixedColumns))
			{
				rtCell.X -= LeftHeaderWidth;
			}
			rtCell.Location = ClientToAbsolute(rtCell.Location);
			MakeRectVisible(rtCell);
		}

		/// <summary>
		/// An easy and unsafe way to invalidate cells (similar to <see cref="Control.Invalidate()"/>).
		/// </summary>
		public void InvalidateCells()
		{
			// Passing true also invalidates child controls, so cell controls repaint too.
			Invalidate(true);
		}
		/// <summary>
		/// An easy and unsafe way to invalidate cells (similar to <see cref="Control.Invalidate(Rectangle)"/>).
		/// </summary>
		internal void InvalidateCell(object sender, InvalidateEventArgs e)
		{
			// Handler wired to cells' invalidate notifications; it repaints only the reported
			// rectangle, without children.
			Invalidate(e.InvalidRect, false);
		}
		#endregion

		#region Hit test
		/// <summary>
		/// Convert a point position, in relation of the grid to table reference (First cell position is 0,0).
		/// </summary>
		/// <param name="ptDisplayView">Position to convert</param>
		public virtual Point PointToCell(Point ptDisplayView)
		{
			// Fixed bands do not scroll, so they are looked up with client coordinates and the
			// scrolling parts with absolute ones. Checks run in order: corner (fixed row and fixed
			// column), fixed rows over a scrolled column, fixed columns over a scrolled row, then
			// the body. Each returns the origin of the covering cell or NullPosition.
			Point ptAbs = ClientToAbsolute(ptDisplayView);
			// Client-coordinate lookups are only trusted when they land in a fixed band; otherwise
			// the absolute lookups below decide.
			int rowTopBottomClientPos = m_RowsInfo.FindRowTopBottom(ptDisplayView.Y);
			int colLeftRightClientPos = m_ColsInfo.FindColumnLeftRight(ptDisplayView.X);
			if (rowTopBottomClientPos >= 0 && rowTopBottomClientPos < Rows.FixedRows &&
				colLeftRightClientPos >= 0 && colLeftRightClientPos < Columns.FixedColumns)
			{
				CellAbstract ca = CellThatSpansLocation(rowTopBottomClientPos, colLeftRightClientPos);
				if (ca != null)
					return ca.Position;
				else
					return CellHash.NullPosition;
			}
			int colLeftRightAbsPos = m_ColsInfo.FindColumnLeftRight(ptAbs.X);
			if (rowTopBottomClientPos >= 0 && rowTopBottomClientPos < Rows.FixedRows &&
				colLeftRightAbsPos >= 0)
			{
				CellAbstract ca = CellThatSpansLocation(rowTopBottomClientPos, colLeftRightAbsPos);
				if (ca != null)
					return ca.Position;
				else
					return CellHash.NullPosition;
			}
			int rowTopBottomAbsPos = m_RowsInfo.FindRowTopBottom(ptAbs.Y);
			if (colLeftRightClientPos >= 0 && colLeftRightClientPos < Columns.FixedColumns &&
				rowTopBottomAbsPos >= 0)
			{
				CellAbstract ca = CellThatSpansLocation(rowTopBottomAbsPos, colLeftRightClientPos);
				if (ca != null)
					return ca.Position;
				else
					return CellHash.NullPosition;
			}
			// Body: both indices come from absolute coordinates.
			if (rowTopBottomAbsPos >= 0 && colLeftRightAbsPos >= 0)
			{
				CellAbstract ca = CellThatSpansLocation(rowTopBottomAbsPos, colLeftRightAbsPos);
				if (ca != null)
					return ca.Position;
				else
					return CellHash.NullPosition;
			}
			return CellHash.NullPosition;
		}

		/// <summary>
		/// Retrieves a cell when is hit over a point position in the grid view.
		/// </summary>
		/// <param name="ptDisplayView">Position in the grid view.</param>
		public virtual CellAbstract CellAtPoint(Point ptDisplayView)
		{
			// Null both for points outside any cell and for empty positions.
			Point ptCell = PointToCell(ptDisplayView);
			if (ptCell == CellHash.NullPosition) return null;
			return this[ptCell];
		}
		#endregion

		#region Auto size functions
		/// <summary>
		/// Auto Size a simple Column in the grid
		/// </summary>
		/// <param name="p_Col">The index of the column to be autosized</param>
		/// <param name="p_MinWidth">The minimum column width</param>
		public virtual void AutoSizeColumn(int p_Col, int p_MinWidth)
		{
			// One Graphics object serves all measurements. The width is the largest required width
			// among cells whose origin lies in the column, never below p_MinWidth: with a minimum
			// of 20 and cells needing 35 and 60, the column becomes 60. A merged cell's whole
			// width counts against this one column.
			int maxWidth = p_MinWidth;
			using (Graphics e = this.CreateGraphics())
			{
				for (int Row = 0; Row < this.Rows.Count; Row++)
				{
					CellAbstract cell = GetCell(Row, p_Col);
					if (cell != null)
					{
						Size sz = cell.GetRequiredSize(e);
						if (sz.Width > maxWidth)
						{
							maxWidth = sz.Width;
						}
					}
				}
			}
			// The Width setter ignores an unchanged value; otherwise it relayouts the grid and
			// raises ColWidthChanged.
			Columns[p_Col].Width = maxWidth;
		}

		/// <summary>
		/// Auto Size a simple row in the grid
		/// </summary>
		/// <param name="p_Row">The index of the Row to be autosized</param>
		/// <param name="p_MinHeight">The Minimum Row Height</param>
		public virtual void AutoSizeRow(int p_Row, int p_MinHeight)
		{
			// Row counterpart of AutoSizeColumn: the tallest required height among cells with
			// their origin in the row, never below p_MinHeight.
			int maxHeight = p_MinHeight;
			using (Graphics e = this.CreateGraphics())
			{
				for (int Col = 0; Col < this.Columns.Count; Col++)
				{
					CellAbstract cell = GetCell(p_Row, Col);
					if (cell != null)
					{
						Size sz = cell.GetRequiredSize(e);
						if (sz.Height > maxHeight)
						{
							maxHeight = sz.Height;
						}
					}
				}
			}
			Rows[p_Row].Height = maxHeight;
		}

		/// <summary>
		/// Auto Size all cells in the grid
		/// </summary>
		/// <param name="p_MinHeight">The Minimum Row Height</param>
		/// <param name="p_MinWidth">The minimum column width</param>
		public virtual void AutoSizeAll(int p_MinHeight, int p_MinWidth)
		{
			// Columns are sized first and rows second; each changed size triggers its own relayout
			// and repaint.
			for (int Col = 0; Col < this.Columns.Count; Col++)
			{
				this.AutoSizeColumn(Col, p_MinWidth);
			}
			for (int Row = 0; Row < this.Rows.Count; Row++)
			{
				this.AutoSizeRow(Row, p_MinHeight);
			}
		}

		/// <summary>
		/// Auto Size all cells in the grid keeping the minimum settings in <b>this.Columns.AutoSizeMinWidth</b> and <b>this.Rows.AutoSizeMinHeight</b>
		/// </summary>
		public virtual void AutoSizeAll()
		{
			AutoSizeAll(Rows.AutoSizeMinHeight, Columns.AutoSizeMinWidth);
		}
		#endregion

		#region Cursor and tooltip items
		/// <summary>
		/// Specifies which mouse cursor is shown over the grid (surface and all cells).
		/// </summary>
		public Cursor CellsContainerCursor
		{
			set { Cursor = value; }
			get { return Cursor; }
		}
		/// <summary>
		/// Specifies the tool tip active over the grid.
		/// </summary>
		public string CellsContainerToolTipText
		{
			// The text is stored on the tooltip against the grid control itself, not against cell
			// controls.
			set { toolTip.SetToolTip(this, value); }
			get { return toolTip.GetToolTip(this); }
		}

		/// <summary>
		/// Specifies whether the ToolTip is currently active.
		/// </summary>
		public bool ToolTipActive
		{
			set { toolTip.Active = value; }
			get { return toolTip.Active; }
		}
		#endregion

		#region Painting items
		/// <summary>
		/// Flags used to specify which items must be painted.
		/// </summary>
		[Flags()]
		protected enum PaintItem
		{
			/// <summary>
			/// Paints the visible area of the cells.
			/// </summary>
			PaintClippedCells = 0x0001,
			/// <summary>
			/// Paints the border arrow of the cell that is focused.
			/// </summary>
			PaintFocusBorder = 0x0002,

			/// <summary>
			/// Paints the area framed by intersection between <see cref="GridAbstract.TopHeaderHeight"/> and <see cref="GridAbstract.LeftHeaderWidth"/> dimensions.
			/// </summary>
			PaintLeftTopRemainder = 0x0004,

			/// <summary>
			/// Constant that means all items above: <see cref="GridAbstract.PaintItem.PaintClippedCells"/>, <see cref="GridAbstract.PaintItem.PaintFocusBorder"/>, <see cref="GridAbstract.PaintItem.PaintLeftTopRemainder"/> .
			/// </summary>
			PaintAll = 0xFFFF
		}

		/// <summary>
		/// Virtual method that Retrieves the items that must be painted.
		/// </summary>
		/// <returns>Flags specifyig the items that must be painted.</returns>
		protected virtual PaintItem GetItemsToBePainted()
		{
			// Derived grids override this to skip some paint items; the base paints everything.
			return PaintItem.PaintAll;
		}

		/// <summary>
		/// Hook that captures the event that paints extra details in the grid's control.
		/// </summary>
		/// <param name="e">Parameters passed to OnPaintEx.</param>
		protected override void OnPaintEx(PaintEventArgsEx e)
		{
			if (EnableTrace) Trace.WriteLine("> OnPaintEx " + this + e.ClipRectangle.ToString());
			// Every cell in the clip rectangle paints itself, with the paint arguments passed
			// through DoCellsInRectangle.
			if ((GetItemsToBePainted() & PaintItem.PaintClippedCells) != 0)
				DoCellsInRectangle(e.ClipRectangle, CellActionToBeDone.actionPaint, e);
			if ((GetItemsToBePainted() & PaintItem.PaintFocusBorder) != 0)
			{
				// The focus border is never drawn while printing.
				if (FocusCell != null && !e.InPrinting)
				{
					Rectangle rtCell = FocusCell.DisplayRectangle;
					// For scrolling cells the rectangle is pushed past the header band so the
					// border never paints over fixed rows or columns: with LeftHeaderWidth 60, a
					// cell at X 40 starts at 60.
					if (m_ptFocusCell.X >= Columns.FixedColumns)
						rtCell.X = Math.Max(LeftHeaderWidth, rtCell.X);
					if (m_ptFocusCell.Y >= Rows.FixedRows)
						rtCell.Y = Math.Max(TopHeaderHeight, rtCell.Y);

					// The clip is limited to the visible part of the cell, but the border is drawn
					// for the full DisplayRectangle, so a partly scrolled-out cell shows only its
					// visible border segments.
					rtCell = Rectangle.Intersect(
						Rectangle.Intersect(rtCell, this.ClientRectangle),
						e.ClipRectangle);
					if (!rtCell.IsEmpty)
					{
						Region rg = new Region(rtCell);
						Region old = e.Graphics.Clip;
						e.Graphics.Clip = rg;
						// The active border is used while focus is inside the grid or one of its
						// child controls, the inactive one otherwise.
						CellVisualProperties.PaintFocusBorder(e,
							(this.ContainsFocus) ? FocusCell.VisualProperties.FocusBorder :
							FocusCell.VisualProperties.FocusBorderInactive, FocusCell.DisplayRectangle);
						// The previous clip is restored before the temporary region is disposed.
						e.Graphics.Clip = old;
						rg.Dispose();
					}
				}
			}
			// Positions in the fixed corner that no cell covers are filled with the background
			// color, so nothing stale shows through there.
			if ((GetItemsToBePainted() & PaintItem.PaintLeftTopRemainder) != 0)
			{
				for (int r = 0; r < Rows.FixedRows; r++)
					for (int c = 0; c < Columns.FixedColumns; c++)
					{
						if (CellThatSpansLocation(r, c) == null)
							using (SolidBrush b = new SolidBrush(this.BackColor))
								e.Graphics.FillRectangle(b, GetCellDisplayRectangle(r, c, 1, 1));
					}
			}
			if (EnableTrace) Trace.WriteLine("< OnPaint " + this + e);
		}

		/// <summary>
		/// Hook for receiving notification when a resizing operation is done.
		/// </summary>
		/// <param name="e"/>
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			// Cells whose visible-alignment flags include either axis are invalidated so their
			// text is repositioned for the new client size.
			DoCellsInRectangle(ClientRectangle, CellActionToBeDone.actionDrawRepositionedText, CellVisualProperties.VisibleAlignmentFlags.VABoth);
		}
		#endregion

		#region Focus Cell, Pre, Edited, etc
		/// <summary>
		/// Retrieves the current focused cell.
		/// </summary>
		[Browsable(false)]
		public CellAbstract FocusCell
		{
			get
			{
				// Null both when nothing is focused and when no cell is stored at the focus
				// position.
				return (m_ptFocusCell == CellHash.NullPosition) ? null : this[m_ptFocusCell];
			}
		}

		/// <summary>
		/// Test if the cells is focused.
		/// </summary>
		/// <param name="cell">Cell to be tested.</param>
		/// <returns>true if the cell is the <see cref="FocusCell">focused</see>.</returns>
		public bool IsFocused(CellAbstract cell)
		{
			// Compares origins, so a merged cell is focused only through its origin position.
			return cell.Position == m_ptFocusCell;
		}

		/// <summary>
		/// Retrieves the focused cell before the grid be focused (<see cref="Control.Focus"/>).
		/// </summary>
		[Browsable(false)]
		public CellAbstract PreMouseDownFocusCell
		{
			get
			{
				return (m_ptPreMouseDownFocusCell == CellHash.NullPosition) ? null : this[m_ptPreMouseDownFocusCell];
			}
		}

		/// <summary>
		/// Retrieves the focused cell before the grid be focused (<see cref="Control.Focus"/>), but the <see cref="System.Drawing.Point"/> of this cell.
		/// </summary>
		[Browsable(false)]
		public Point PreMouseDownFocusCellPos
		{
			get { return m_ptPreMouseDownFocusCell; }
		}

		/// <summary>
		/// The current editor activated by the cell.
		/// </summary>
		public ActiveEditorBase ActiveEditor
		{
			get { return m_ActiveEditor; }
		}

		/// <summary>
		/// Retrieves the editor position, if the cell is in edit mode.
		/// </summary>
		public Point EditedCellPosition
		{
			get
			{
				// NullPosition when no editor is attached, which never equals a real cell
				// position.
				if (ActiveEditor == null) return CellHash.NullPosition;
				return ActiveEditor.CellPosition;
			}
		}

		/// <summary>
		/// Retrieves the editor cell, if the cell is in edit mode.
		/// </summary>
		public CellAbstract EditedCell
		{
			get
			{
				if (ActiveEditor == null) return null;
				return ActiveEditor.Cell;
			}
		}

		/// <summary>
		/// Sets the active editor
		/// </summary>
		/// <param name="ActiveEditor">The <see cref="BrireVel.ActiveEditors.ActiveEditorBase">ActiveEditor</see> to be set on this grid.</param>
		[Browsable(false)]
		internal void SetActiveEditor(ActiveEditorBase ActiveEditor)
		{
			m_ActiveEditor = ActiveEditor;
		}

		/// <summary>
		/// Stores the Cell with the focus before the cell receives the focus.
		/// </summary>
		[Browsable(false)]
		internal void SetPreMouseDownFocusCell()
		{
			m_ptPreMouseDownFocusCell = m_ptFocusCell;
		}

		/// <summary>
		/// Define which cell owns focus.<para></para>
		/// Note that is a new term used for focusing cells.
		/// </summary>
		/// <param name="ptNewFocusCell">Cell to be focused <see cref="System.Drawing.Point"/>.</param>
		/// <returns>true if succeed.</returns>
		public bool SetFocusCell(Point ptNewFocusCell)
		{
			// Expects a cell stored at ptNewFocusCell. Three steps can refuse the change and
			// return false with the focus unchanged: the old cell's InnerLeaveFocus, keyboard
			// focus moving to the grid when the new cell has no control, and the new cell's
			// InnerEnterFocus.
			if (ptNewFocusCell != m_ptFocusCell)
			{
				// test if cells allows focus change
				if (FocusCell != null && !FocusCell.InnerLeaveFocus(false, ptNewFocusCell))
				{
					return false;
				}
				if ((ptNewFocusCell != CellHash.NullPosition) &&
					(this[ptNewFocusCell].CellControl == null) &&
					(!SetFocusOnCellsContainer()))
				{
					return false;
				}
				if (ptNewFocusCell != CellHash.NullPosition && !this[ptNewFocusCell].InnerEnterFocus(m_ptFocusCell, true))
				{
					return false;
				}
			}
			// Re-focusing the current cell without Ctrl resets the selection through Clear,
			// passing the focus position.
			if (ptNewFocusCell == m_ptFocusCell)
			{
				if ((Control.ModifierKeys & Keys.Control) == 0)
					m_Selection.Clear(m_ptFocusCell);
			}
			else
			{
				// Without Ctrl, or with multi-selection off, the selection is reset; with Ctrl and
				// multi-selection, the old selection stays and the new cell is added to it.
				if ((Control.ModifierKeys & Keys.Control) == 0 || !m_bEnableMultiSelection)
					m_Selection.Clear(ptNewFocusCell);
				if (ptNewFocusCell != CellHash.NullPosition)
					this[ptNewFocusCell].Select = true;
			}
			// The position is stored only after every veto has passed, then scrolled into view.
			m_ptFocusCell = ptNewFocusCell;
			if (m_ptFocusCell != CellHash.NullPosition)
				ShowCell(m_ptFocusCell);
			return true;
		}


		/// <summary>
		/// Gives control to the <see cref="CellsContainer">main container</see>.
		/// </summary>
		/// <returns>true if succeeds; otherwise false.</returns>
		public bool SetFocusOnCellsContainer()
		{
			//--- tests a straightforward approach
			if (this.Focus()) return true;

			//--- if it fails (public architecture can disable), we need to force focus doing recursion of focus by disabling active control
			Control activeControl = this.ActiveControl;
			// Focus can fail while a child control holds it; with no active child there is nothing
			// to disable, so the attempt fails.
			if (activeControl == null)
			{
				return false;
			}
			// Disabling the active child pushes focus away from it so the grid can take it; the
			// child is re-enabled whatever the outcome.
			activeControl.Enabled = false;
			bool success = this.Focus();
			activeControl.Enabled = true;
			return success;
		}
		#endregion

		#region Cell events
		/// <summary>
		/// The event that is fired when a cell is entered in (focus arrives to it).
		/// </summary>
		public event CellEventHandler CellEnter;

		/// <summary>
		/// Hook method that is called when a cell is entered in (focus arrives to it).
		/// </summary>
		/// <param name="cell">The cell to be entered in.</param>
		/// <param name="ev">The empty event arguments, ignored.</param>
		protected internal virtual void OnCellEnter(CellAbstract cell, EventArgs ev)
		{
			if (CellEnter != null)
				CellEnter(this, new CellEventArgs(cell));
		}

		/// <summary>
		/// The event that is fired when a cell is left out (focus leaves it).
		/// </summary>
		public event CellEventHandler CellLeave;

		/// <summary>
		/// Hook method that is called when a cell is left out (focus leaves it).
		/// </summary>
		/// <param name="cell">The cell to be left out.</param>
		/// <param name="ev">The empty event arguments, ignored.</param>
		protected internal virtual void OnCellLeave(CellAbstract cell, EventArgs ev)
		{
			if (CellLeave != null)
				CellLeave(this, new CellEventArgs(cell));
		}

		/// <summary>
		/// Hook receiving notification that the control gets focused.
		/// </summary>
		/// <param name="sender">Unused.</param>
		/// <param name="ea">Unused.</param>
		private void Control_GotFocus(object sender, EventArgs ea)
		{
			if (EnableTrace) Trace.WriteLine("> Control_GotFocus " + sender);
			// Shared with cell controls: ContainsFocus is true whether the grid or one of its cell
			// controls received focus. An edited focus cell re-enters focus; any other focus cell
			// is just repainted so OnPaintEx switches it to the active border.
			if (FocusCell != null && ContainsFocus)
			{
				if (m_ptFocusCell == EditedCellPosition)
				{
					FocusCell.InnerEnterFocus(CellHash.NullPosition, false);
				}
				else
				{
					FocusCell.Invalidate();
				}
			}
			if (EnableTrace) Trace.WriteLine("< Control_GotFocus " + sender);
		}
		/// <summary>
		/// Hook receiving notification that the control loses focus.
		/// </summary>
		/// <param name="sender">Unused.</param>
		/// <param name="ea">Unused.</param>
		private void Control_LostFocus(object sender, EventArgs ea)
		{
			if (EnableTrace) Trace.WriteLine("> Control_LostFocus " + sender);
			// Acts only when focus has left the grid and all its cell controls; moving focus
			// between them does nothing here. An edited focus cell is asked to leave according to
			// its KeepEditorOnLeave setting.
			if (FocusCell != null && !ContainsFocus)
			{
				if (m_ptFocusCell == EditedCellPosition)
				{
					FocusCell.InnerLeaveFocus(FocusCell.VisualProperties.KeepEditorOnLeave, CellHash.NullPosition);
				}
				else if (FocusCell != null)
				{
					FocusCell.Invalidate();
				}
			}
			if (EnableTrace) Trace.WriteLine("< Control_LostFocus " + sender);
		}
		#endregion

		#region Selection events
		/// <summary>
		/// Returns the <see cref="BrireVel.Selection">Selection of items</see>.
		/// </summary>
		[Browsable(false)]
		public Selection Selection
		{
			get { return m_Selection; }
		}

		internal void Cell_SelectionChange(object sender, EventArgs e)
		{
			// Raised by cells whose selection state changes; the sender is the cell itself.
			OnCellSelectionChange(new CellEventArgs((CellAbstract)sender));
		}
		/// <summary>
		/// Hook that captures the cell selection change event.<para></para>
		/// Fires the <see cref="GridAbstract.CellSelectionChange"/> event if not in <see cref="CellAbstract.EndInit"/> method.
		/// </summary>
		/// <param name="e">Parameters passed to event subscribers.</param>
		protected virtual void OnCellSelectionChange(CellEventArgs e)
		{
			// Subscribers are notified first. Then, in Row or Col mode, a selected cell pulls in
			// every cell of its row or column: in Row mode, selecting row 3, column 1 sets Select
			// on each cell stored in row 3. Cell mode adds nothing.
			Point cellPosition = e.Cell.Position;
			if (m_CellSelectionChange != null)
				m_CellSelectionChange(this, e);
			if (cellPosition != CellHash.NullPosition && this[cellPosition].Select)
			{
				switch (m_SelMode)
				{
					case GridSelectionMode.Row:
						for (int c = 0; c < Columns.Count; c++)
						{
							CellAbstract cell = this[cellPosition.Y, c];
							if (cell != null)
								cell.Select = true;
						}
						break;
					case GridSelectionMode.Col:
						for (int r = 0; r < Rows.Count; r++)
						{
							CellAbstract cell = this[r, cellPosition.X];
							if (cell != null)
								cell.Select = true;
						}
						break;
				}
			}

		}
		/// <summary>
		/// The event that notifies that cell was changed.
		/// </summary>
		protected event CellEventHandler m_CellSelectionChange;

		/// <summary>
		/// The event that notifies that cell is being changed (recommended handling for cell change).
		/// </summary>
		public event CellEventHandler CellSelectionChange
		{
			// Public wrapper over the protected event so derived classes can raise it while
			// outside code only subscribes.
			add { m_CellSelectionChange += value; }
			remove { m_CellSelectionChange -= value; }
		}

		/// <summary>
		/// Specifies whether the Grid will sellect multiples rows/cells/cols.
		/// </summary>
		public GridSelectionMode SelectionMode
		{
			set { m_SelMode = value; }
			get { return m_SelMode; }
		}

		/// <summary>
		/// Specifies whether the Grid will sellect multiples rows/cells/cols.
		/// </summary>
		public bool EnableMultiSelection
		{
			set { m_bEnableMultiSelection = value; }
			get { return m_bEnableMultiSelection; }
		}
		#endregion

		#region Mouse selection events
		/// <summary>
		/// Cell that is under the mouse cursor.
		/// </summary>
		[Browsable(false)]
		public CellAbstract CellUnderMouse
		{
			get { return (m_ptCellUnderMouse == CellHash.NullPosition) ? null : this[m_ptCellUnderMouse]; }
		}

		/// <summary>
		/// Change the <see cref="CellUnderMouse"/> and throws appropriate events.
		/// </summary>
		/// <param name="ptCell">The new <see cref="Point"/> with the new <see cref="CellUnderMouse"/>.</param>
		protected void ChangeCellUnderMouse(Point ptCell)
		{
			// Nothing fires if the position is unchanged; otherwise the old cell gets MouseLeave
			// before the new one gets MouseEnter, and empty positions fire nothing.
			if (m_ptCellUnderMouse != ptCell)
			{
				if (m_ptCellUnderMouse != CellHash.NullPosition && CellUnderMouse != null)
					CellUnderMouse.InvokeMouseLeave(EventArgs.Empty);
				m_ptCellUnderMouse = ptCell;
				if (m_ptCellUnderMouse != CellHash.NullPosition && CellUnderMouse != null)
					CellUnderMouse.InvokeMouseEnter(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Set it to true to use the Excel-style mouse selection, which extends the range over merged cells.
		/// </summary>
		public bool PlainRectSelection
		{
			get { return m_bPlainRectSelection; }
			set { m_bPlainRectSelection = value; }
		}

		/// <summary>
		/// Retrieves the list of cells that are selected in the grid, but not considers merged cells as one.<para></para>
		/// Uses a simple rectangle from <see cref="GridAbstract.m_ptStartMouseSelection"/> and <see cref="GridAbstract.m_ptEndMouseSelection"/>.<para></para>
		/// <see cref="GridAbstract.MouseSelectionExcel">Excel-style algorithm</see> is used if <see cref="PlainRectSelection"/> is set to true.
		/// </summary>
		[Browsable(false)]
		private Point[] MouseSelectionSimple
		{
			get
			{
				// Two passes over the normalized rectangle: the first counts stored cells and the
				// second fills the array. Corners (column 3, row 1) and (column 1, row 4) give
				// rows 1 to 4 and columns 1 to 3. Only cells whose origin lies inside are
				// returned, and a merged cell inside is included even when it extends outside.
				// With either corner unset the array is empty.
				int nCount = 0;
				int nStartRow = 0, nStartCol = 0, nEndRow = -1, nEndCol = -1;
				if (m_ptStartMouseSelection != CellHash.NullPosition &&
					m_ptEndMouseSelection != CellHash.NullPosition)
				{
					nStartRow = Math.Min(m_ptStartMouseSelection.Y, m_ptEndMouseSelection.Y);
					nStartCol = Math.Min(m_ptStartMouseSelection.X, m_ptEndMouseSelection.X);
					nEndRow = Math.Max(m_ptStartMouseSelection.Y, m_ptEndMouseSelection.Y);
					nEndCol = Math.Max(m_ptStartMouseSelection.X, m_ptEndMouseSelection.X);
					for (int r = nStartRow; r <= nEndRow; r++)
						for (int c = nStartCol; c <= nEndCol; c++)
							if (this[r, c] != null)
								nCount++;
				}
				Point[] ret = new Point[nCount];
				// With unset corners the bounds stay at 0 to -1, so these loops would not run
				// anyway.
				if (m_ptStartMouseSelection.X >= 0 && m_ptEndMouseSelection.X >= 0)
				{
					int nI = 0;
					for (int r = nStartRow; r <= nEndRow; r++)
						for (int c = nStartCol; c <= nEndCol; c++)
						{
							CellAbstract cell = this[r, c];
							if (cell != null)
							{
								ret[nI++] = cell.Position;
							}
						}
				}
				return ret;
			}
		}

		/// <summary>
		/// Retrieves the list of cells that are selected in the grid by using the Excel style algorithm.
		/// </summary>
		[Browsable(false)]
		private Point[] MouseSelectionExcel
		{
			get
			{
				// Returns null, rather than an empty array, when either corner is unset.
				if (m_ptStartMouseSelection == CellHash.NullPosition ||
					m_ptEndMouseSelection == CellHash.NullPosition)
					return null;

				int nStartRow = Math.Min(m_ptStartMouseSelection.Y, m_ptEndMouseSelection.Y);
				int nStartCol = Math.Min(m_ptStartMouseSelection.X, m_ptEndMouseSelection.X);
				int nEndRow = Math.Max(m_ptStartMouseSelection.Y, m_ptEndMouseSelection.Y);
				int nEndCol = Math.Max(m_ptStartMouseSelection.X, m_ptEndMouseSelection.X);

				Hashtable hashRet = new Hashtable();
				bool reCalcRange = true;
				// Each pass resolves every position to its covering cell. When such a cell starts
				// left of or above the rectangle, or ends beyond it inside the grid, the rectangle
				// grows to enclose it and the scan restarts. For rows 1 to 2 and columns 1 to 2, a
				// cell at row 0, column 2 with RowSpan 2 covers (1, 2), so the start row becomes 0
				// and rows 0 to 2 are rescanned.
				while (reCalcRange)
				{
					reCalcRange = false;
					hashRet.Clear();
					for (int r = nStartRow; r <= nEndRow && !reCalcRange; r++)
						for (int c = nStartCol; c <= nEndCol && !reCalcRange; c++)
						{
							CellAbstract cell = CellThatSpansLocation(r, c);
							if (cell != null)
							{
								if ((cell.Col < nStartCol || cell.Row < nStartRow) ||
									(((cell.Col + cell.ColSpan - 1 > nEndCol) &&
									  (cell.Col + cell.ColSpan - 1 < Columns.Count)) ||
									 ((cell.Row + cell.RowSpan - 1 > nEndRow) &&
									  (cell.Row + cell.RowSpan - 1 < Rows.Count))))
								{
									nStartCol = Math.Min(nStartCol, cell.Col);
									nStartRow = Math.Min(nStartRow, cell.Row);
									nEndRow = Math.Max(nEndRow, cell.Row + cell.RowSpan - 1);
									nEndCol = Math.Max(nEndCol, cell.Col + cell.ColSpan - 1);
									reCalcRange = true;
									// With reCalcRange set, both loop conditions end the current
									// pass at once and the outer loop begins a new one.
									continue;
								}
								// The hashtable keys collapse a merged cell seen from several
								// positions into one entry.
								hashRet[cell.Position] = null;
							}
						}
				}
				// Hashtable key order is unspecified, so callers must not rely on the order of the
				// returned positions.
				Point[] ret = new Point[hashRet.Keys.Count];
				hashRet.Keys.CopyTo(ret, 0);
				return ret;
			}
		}

		/// <summary>
		/// Retrieves the list of cells that are selected in the grid.
		/// </summary>
		[Browsable(false)]
		protected virtual Point[] MouseSelection
		{
			get
			{
				// False selects the plain rectangle; true selects the expanding algorithm.
				if (!PlainRectSelection)
					return MouseSelectionSimple;
				return MouseSelectionExcel;
			}
		}

		/// <summary>
		/// Hook for notification of changes in the mouse selection.<para></para>
		/// The action marks the cells and notifies for the selection change.
		/// </summary>
		/// <param name="e">Invariant empty event arguments.</param>
		protected virtual void OnMouseSelectionChange(EventArgs e)
		{
			// fires selection on all cells altered
			m_Selection.ApplySelection(MouseSelection);
		}

		/// <summary>Completes the mouse selection (by mouse up). </summary>
		protected void MouseSelectionFinish()
		{
			// Ends the rectangle only; the cells already selected keep their state.
			m_ptEndMouseSelection = m_ptStartMouseSelection = CellHash.NullPosition;
		}

		/// <summary>
		/// Change the mouse selection (cells between a range <see cref="CellAbstract.Select">will be marked as selected</see>.)
		/// </summary>
		/// <param name="ptCell">New point to be changed after the selection (mouse up or move).</param>
		protected virtual void ChangeMouseSelectionCorner(Point ptCell)
		{
			// A negative X marks the anchor as unset, so the first call of a drag anchors at the
			// focus cell. The selection is reapplied only when the anchor was just set or the
			// moving corner changed.
			bool fire = false;
			if (m_ptStartMouseSelection.X < 0)
			{
				m_ptStartMouseSelection = m_ptFocusCell;
				fire = true;
			}
			if (m_ptEndMouseSelection != ptCell)
			{
				m_ptEndMouseSelection = ptCell;
				fire = true;
			}
			if (fire)
			{
				OnMouseSelectionChange(EventArgs.Empty);
			}
		}
		#endregion

		#region Mouse methods and events
		/// <summary>
		/// Retrieves the down cell that the mouse as operated.
		/// </summary>
		public CellAbstract MouseDownCell
		{
			get { return (m_ptMouseDownCell == CellHash.NullPosition) ?
									 null : this[m_ptMouseDownCell]; }
		}

		/// <summary>
		/// Hook that receives the notification that a button from the mouse was pressed down.
		/// </summary>
		/// <param name="e">Parameters passed to <see cref="GridAbstract.OnMouseDown"/>.</param>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Order matters: the mouse-down cell is reset, then resize edges are checked, because
			// a cell accepting the drag takes the whole gesture and no selection or cell
			// mouse-down happens. Only UserException is caught and shown; other exceptions
			// propagate.
			base.OnMouseDown(e);
			if (EnableTrace) Trace.WriteLine("\n> OnMouseDown " + this + e);
			try
			{
				m_ptMouseDownCell = CellHash.NullPosition;
				Point ptClick = new Point(e.X, e.Y);
				m_ptMouseDragCell = CellMouseDragResize(ptClick);
				// The else belongs to the inner if: a drag candidate that refuses the drag is
				// cleared along with the cursor, and the click then proceeds as a normal click.
				if (m_ptMouseDragCell != CellHash.NullPosition)
					if (MouseDragCell.DoDrag_MouseDown(e))
					{
						OnMouseDragCellStart(this[m_ptMouseDragCell]);
						CellsContainerCursor = m_crMouseDrag;
						return;
					}
					else
					{
						m_ptMouseDragCell = CellHash.NullPosition;
						CellsContainerCursor = null;
					}
				Point ptClickCell = PointToCell(ptClick);
				if (ptClickCell != CellHash.NullPosition)
				{
					// Shift-click with multi-selection and an existing focus selects the rectangle
					// from the focus to the clicked cell in one step, and no cell receives the
					// mouse-down.
					if ((Control.ModifierKeys & Keys.Shift) != 0 &&
						m_bEnableMultiSelection && m_ptFocusCell != CellHash.NullPosition)
					{
						m_ptStartMouseSelection = m_ptFocusCell;
						m_ptEndMouseSelection = ptClickCell;
						OnMouseSelectionChange(new EventArgs());
						MouseSelectionFinish();
					}
					else
					{
						// The clicked position is remembered so click, double-click, move and up
						// go to this cell.
						m_ptMouseDownCell = ptClickCell;
						if (m_ptMouseDownCell != CellHash.NullPosition)
							MouseDownCell.InvokeMouseDown(e);
					}
				}
			}
			catch (UserException exc)
			{
				MessageBox.Show(exc.Message, "User Error", MessageBoxButtons.OK,
					MessageBoxIcon.Error);
			}
			if (EnableTrace) Trace.WriteLine("< OnMouseDown " + this + e);
		}

		/// <summary>
		/// Hook that receives the notification that a button from the mouse was released.
		/// </summary>
		/// <param name="e">Parameters passed to <see cref="GridAbstract.OnMouseUp"/>.</param>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			// An active drag ends here: the cell gets its mouse-up, the position is cleared before
			// MouseDragCellFinished fires so handlers see no drag in progress, and selection
			// handling is skipped.
			base.OnMouseUp(e);
			if (EnableTrace) Trace.WriteLine("> OnMouseUp " + this + e);
			try
			{
				if (m_ptMouseDragCell != CellHash.NullPosition)
				{
					MouseDragCell.DoDrag_MouseUp(e);
					CellsContainerCursor = m_crMouseDrag;
					// The cell is fetched before the position is cleared, since MouseDragCell
					// reads that position.
					CellAbstract cell = this[m_ptMouseDragCell];
					m_ptMouseDragCell = CellHash.NullPosition;
					OnMouseDragCellFinished(cell);
					return;
				}
				// Any drag selection ends, then the mouse-down cell gets MouseUp and is forgotten.
				MouseSelectionFinish();
				if (m_ptMouseDownCell != CellHash.NullPosition && MouseDownCell != null)
					MouseDownCell.InvokeMouseUp(e);
				m_ptMouseDownCell = CellHash.NullPosition;
			}
			catch (UserException exc)
			{
				MessageBox.Show(exc.Message, "User Error", MessageBoxButtons.OK,
					MessageBoxIcon.Error);
			}
			if (EnableTrace) Trace.WriteLine("< OnMouseUp " + this + e);
		}

		/// <summary>
		/// Hook that receives the notification that mouse moved out of the grid's control.
		/// </summary>
		/// <param name="e">Invariant (unused) parameter.</param>
		protected override void OnMouseLeave(EventArgs e)
		{
			if (EnableTrace) Trace.WriteLine("OnMouseLeave " + this + e);
			base.OnMouseLeave(e);
			try
			{
				// Leaving during a drag lets the cell cancel through DoDrag_MouseLeave;
				// MouseDragCellFinished is not raised on this path.
				if (m_ptMouseDragCell.X >= 0)
				{
					MouseDragCell.DoDrag_MouseLeave(e);
					CellsContainerCursor = m_crMouseDrag;
					m_ptMouseDragCell = CellHash.NullPosition;
					return;
				}
				// Hover, selection rectangle and mouse-down cell are all reset, since the mouse is
				// no longer over any cell.
				ChangeCellUnderMouse(CellHash.NullPosition);
				MouseSelectionFinish();
				m_ptMouseDownCell = CellHash.NullPosition;
			}
			catch (UserException exc)
			{
				MessageBox.Show(exc.Message, "User Error", MessageBoxButtons.OK,
					MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Hook that receives the click event over some cell.
		/// </summary>
		/// <param name="e">Empty event arguments.</param>
		protected override void OnClick(EventArgs e)
		{
			if (EnableTrace) Trace.WriteLine("> OnClick " + this + e);
			base.OnClick(e);
			try
			{
				// Windows Forms raises Click before MouseUp, so the mouse-down cell is still set
				// when this runs.
				if (MouseDownCell != null)
				{
					MouseDownCell.InvokeClick(e);
				}
			}
			catch (UserException exc)
			{
				MessageBox.Show(exc.Message, "User Error", MessageBoxButtons.OK,
					MessageBoxIcon.Error);
			}
			if (EnableTrace) Trace.WriteLine("< OnClick " + this + e);
		}

		/// <summary>
		/// Hook that receives the click event over some cell.
		/// </summary>
		/// <param name="e">Empty event arguments.</param>
		protected override void OnDoubleClick(EventArgs e)
		{
			if (EnableTrace) Trace.WriteLine("> OnDoubleClick " + this + e);
			base.OnDoubleClick(e);
			try
			{
				if (m_ptMouseDownCell.X >= 0)
				{
					MouseDownCell.InvokeDoubleClick(e);
				}
			}
			catch (UserException exc)
			{
				MessageBox.Show(exc.Message, "User Error", MessageBoxButtons.OK,
					MessageBoxIcon.Error);
			}
			if (EnableTrace) Trace.WriteLine("< OnDoubleClick " + this + e);
		}

		/// <summary>
		/// Hook that receives the notification that the mouse was moved over the grid's control.
		/// </summary>
		/// <param name="e">Parameters for the current mouse event.</param>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			// Three modes: during a drag the move goes to the dragged cell only; with no button
			// pressed, a resizable edge under the pointer sets the drag cursor and ends
			// processing; otherwise hover, cursor and selection are updated.
			base.OnMouseMove(e);
			try
			{
				Point ptMouse = new Point(e.X, e.Y);
				if (m_ptMouseDragCell != CellHash.NullPosition)
				{
					MouseDragCell.DoDrag_MouseMove(e);
					CellsContainerCursor = m_crMouseDrag;
					return;
				}
				else if (Control.MouseButtons == MouseButtons.None)
				{
					// Hover test only, with no button pressed; it never starts a drag.
					Point ptDrag = CellMouseDragResize(ptMouse);
					if (ptDrag != CellHash.NullPosition)
					{
						if (this[ptDrag].DoDrag_SetCursor(e))
						{
							CellsContainerCursor = m_crMouseDrag;
							return;
						}
					}
					else
					{
						// Not over a resizable edge, so the drag cursor no longer applies and
						// CursorBusy turns false.
						m_crMouseDrag = null;
					}
				}
				// The mouse-down cell receives every move, and the cell under the pointer receives
				// it as well when different.
				if (MouseDownCell != null)
					MouseDownCell.InvokeMouseMove(e);
				Point ptInDisplay = PointToCell(ptMouse);
				if (ptInDisplay != CellHash.NullPosition)
				{
					// Ctrl with the left button adds cells one at a time as the pointer passes
					// over them, instead of stretching a rectangle.
					if ((Control.ModifierKeys & Keys.Control) != 0)
					{
						if (m_bEnableMultiSelection && e.Button == MouseButtons.Left &&
							!this[ptInDisplay].Select)
						{
							this[ptInDisplay].Select = true;
							ShowCell(ptInDisplay);
						}
					}
					else if (m_ptMouseDownCell != ptInDisplay)
					{
						// With no button pressed the cursor follows the hovered cell's visual
						// properties.
						if (e.Button == MouseButtons.None)
							CellsContainerCursor = this[ptInDisplay].VisualProperties.Cursor;
						this[ptInDisplay].InvokeMouseMove(e);
						// Dragging is not treated as selection while the focus cell is being
						// edited, so moving the mouse inside an editor selects nothing.
						if (m_ptFocusCell != CellHash.NullPosition &&
							EditedCellPosition != m_ptFocusCell)
						{
							if (e.Button == MouseButtons.Left)
							{
								if (m_bEnableMultiSelection)
								{
									ChangeMouseSelectionCorner(ptInDisplay);
									ShowCell(ptInDisplay);
								}
							}
							else
							{
								// Any button other than the left ends the current rectangle.
								MouseSelectionFinish();
							}
						}
					}
				}
				else
				{
					// Outside every cell the default cursor returns.
					CellsContainerCursor = null;
				}
				// Hover changes are reported last, after selection and cursor handling for this
				// move.
				ChangeCellUnderMouse(ptInDisplay);
			}
			catch (UserException exc)
			{
				MessageBox.Show(exc.Message, "User Error", MessageBoxButtons.OK,
					MessageBoxIcon.Error);
			}
		}
		#endregion

		#region Keys (Focusing + INIT/END, PageUp/PageDown)
		/// <summary>
		/// Retrieves the next cell to the right of the argument.
		/// </summary>
		/// <param name="ptCell">Cell position.</param>
		/// <returns></returns>
		protected Point GetRightCell(Point ptCell)
		{

			// The first pass jumps to the last column of the cell covering the start, then scans
			// right, resolving each position to its covering cell. If nothing is found but the
			// start was covered, a second pass restarts from that cell's origin column and scans
			// origins only. The origin of the first cell found is returned, or NullPosition at the
			// right edge.
			CellAbstract cell = null;
			bool isDone = true;
			while (true)
			{
				CellAbstract foundCell = CellThatSpansLocation(ptCell.Y, ptCell.X);
				// For a start at column 1 covered by a cell at column 0 spanning 3, the first pass
				// scans from column 3.
				if (foundCell != null) ptCell.X = (isDone) ? foundCell.Col + foundCell.ColSpan - 1 : foundCell.Col;
				for (int c = ptCell.X + 1; c < Columns.Count && cell == null;
					 cell = (isDone) ? CellThatSpansLocation(ptCell.Y, c++) :
						 GetCell(ptCell.Y, c++))
				{ ;}
				if (isDone && cell == null && foundCell != null)
				{
					isDone = false;
					continue;
				}
				break;

			}
			if (cell == null) return CellHash.NullPosition;
			return cell.Position;
		}

		/// <summary>
		/// Retrieves the next cell to the left of the argument.
		/// </summary>
		/// <param name="ptCell">Cell position.</param>
		/// <returns></returns>
		protected Point GetLeftCell(Point ptCell)
		{
			// Starts from the origin column of the covering cell and scans left. A merged cell is
			// returned by its origin, which may sit on a row above the start row.
			CellAbstract cell = CellThatSpansLocation(ptCell.Y, ptCell.X);
			if (cell != null) ptCell.X = cell.Col;
			cell = null;
			for (int c = ptCell.X - 1; c >= 0 && cell == null;
				cell = CellThatSpansLocation(ptCell.Y, c--))
			{ ;}
			if (cell == null) return CellHash.NullPosition;
			return cell.Position;
		}

		/// <summary>
		/// Retrieves the next cell below the argument.
		/// </summary>
		/// <param name="ptCell">Cell position.</param>
		/// <returns></returns>
		protected Point GetLowerCell(Point ptCell)
		{
			// Jumps to the last row of the covering cell and scans down the column. If that column
			// has nothing below, the scan repeats in each column to the left down to column 0;
			// from column 3 with nothing below, column 2 is tried next.
			CellAbstract cell = CellThatSpansLocation(ptCell.Y, ptCell.X);
			CellAbstract nextCell = null;
			if (cell != null) ptCell.Y = cell.Row + cell.RowSpan - 1;
			for (; ptCell.X >= 0 && nextCell == null; ptCell.X--)
				for (int r = ptCell.Y + 1; r < Rows.Count && nextCell == null;
					nextCell = CellThatSpansLocation(r++, ptCell.X))
				{ ;}
			if (nextCell == null) return CellHash.NullPosition;
			return nextCell.Position;
		}

		/// <summary>
		/// Retrieves the next cell to the above of the argument.
		/// </summary>
		/// <param name="ptCell">Cell position.</param>
		/// <returns></returns>
		protected Point GetUpperCell(Point ptCell)
		{
			// Mirror of GetLowerCell: starts above the covering cell's first row, scans up, and
			// falls back to columns further left.
			CellAbstract cell = CellThatSpansLocation(ptCell.Y, ptCell.X);
			CellAbstract nextCell = null;
			if (cell != null) ptCell.Y = cell.Row;
			for (; ptCell.X >= 0 && nextCell == null; ptCell.X--)
				for (int r = ptCell.Y - 1; r >= 0 && nextCell == null;
					nextCell = CellThatSpansLocation(r--, ptCell.X))
				{ ;}
			if (nextCell == null) return CellHash.NullPosition;
			return nextCell.Position;
		}
		#region padrao
		/// <summary>
		/// Hook that captures the process that forwards key command to another applications.
		/// </summary>
		/// <param name="msg">Message received.</param>
		/// <param name="keyData">Keyboard pressed.</param>
		/// <returns>Flag indicating if was handled.</returns>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Runs before OnKeyDown, so keys that drive editing are consumed here. Returning true
			// stops the key; anything unhandled goes to the base class. Only UserException is
			// caught; it is shown and the key consumed.
			if (EnableTrace) Trace.WriteLine("ProcessCmdKey " + this + msg.ToString() + keyData.ToString());
			try
			{
				if (FocusCell != null)
				{
					// Escape ends the edit and gives keyboard focus back to the grid.
					if (keyData == Keys.Escape && FocusCell.IsEditing)
					{
						FocusCell.EndEdit(true);
						SetFocusOnCellsContainer();
						return true;
					}
					if (FocusCell.IsEditing)
					{
						// Alt and Control are masked out, so Enter, Alt+Enter, Ctrl+Enter and
						// Ctrl+Alt+Enter all reach this branch, while Shift+Enter does not.
						if ((keyData & ~Keys.Alt & ~Keys.Control) == Keys.Enter)
						{
							// Each return-key variant inserts a new line in the editor only when
							// its AcceptsReturn flags allow that modifier combination.
							if ((ActiveEditor.AcceptsReturn & AcceptsReturnFlags.AltEnter) != 0 &&
								(keyData & Keys.Alt) != 0)
							{
								ActiveEditor.NewLine();
								return true;
							}
							if ((ActiveEditor.AcceptsReturn & AcceptsReturnFlags.ControlEnter) != 0 &&
								(keyData & Keys.Control) != 0)
							{
								ActiveEditor.NewLine();
								return true;
							}
							if ((ActiveEditor.AcceptsReturn & AcceptsReturnFlags.Enter) != 0 &&
								(keyData & Keys.Control) == 0 && (keyData & Keys.Alt) == 0)
							{
								ActiveEditor.NewLine();
								return true;
							}

							// if cell can end the editing
							if (FocusCell.EndEdit(false))
							{
								Point ptBelowCell = GetLowerCell(FocusCell.Position);
								if (ptBelowCell != CellHash.NullPosition)
								{
									// With Ctrl held, the cell just left is deselected.
									if (Control.ModifierKeys == Keys.Control)
										FocusCell.Select = false;
									this[ptBelowCell].Focus();
									this[ptBelowCell].StartEdit();
								}
								return true;
							}
						}
						else if (keyData == Keys.Tab)
						{
							// Tab moves right and Shift+Tab left, continuing the edit in the next
							// cell; the target is computed while the current edit is still open.
							Point ptBelowCell = GetRightCell(FocusCell.Position);
							FocusCell.EndEdit(false);
							if (ptBelowCell != CellHash.NullPosition)
							{
								this[ptBelowCell].Focus();
								this[ptBelowCell].StartEdit();
							}
							return true;
						}
						else if (keyData == (Keys.Shift | Keys.Tab))
						{
							Point ptBelowCell = GetLeftCell(FocusCell.Position);
							FocusCell.EndEdit(false);
							if (ptBelowCell != CellHash.NullPosition)
							{
								this[ptBelowCell].Focus();
								this[ptBelowCell].StartEdit();
							}
							return true;
						}
					}
					else
					{
						// A focused cell with its own control but no open edit lets Tab and
						// Shift+Tab move focus between cells; every other key goes to the base
						// handling so the control receives it.
						if (FocusCell.CellControl != null)
						{
							Point ptBelowCell;
							if (keyData == Keys.Tab)
							{
								ptBelowCell = GetRightCell(FocusCell.Position);
							}
							else if (keyData == (Keys.Shift | Keys.Tab))
							{
								ptBelowCell = GetLeftCell(FocusCell.Position);
							}
							else
							{
								return base.ProcessCmdKey(ref msg, keyData);
							}
							if (ptBelowCell != CellHash.NullPosition)
								this[ptBelowCell].Focus();
							return true;
						}
						else if ((Selection.Count != 0) &&
							(FocusCell != null) &&
							EnableMultiSelection)
						{
							Point ptBelowCell = CellHash.NullPosition;
							if (keyData == (Keys.Shift | Keys.Left))
							{
								// With single-column cells, a selection of columns 2 to 4 and
								// focus at column 2, Shift+Left finds column 3 and shrinks the
								// selection to columns 2 to 3. With the focus at column 4 the test
								// fails and the selection grows left to columns 1 to 4.
								ptBelowCell = GetLeftCell(new Point(Selection.MinColumnInColumn(Selection.MaxColumn), Selection.MaxRow));
								if (ptBelowCell != CellHash.NullPosition && m_ptFocusCell.X < (ptBelowCell.X + this[ptBelowCell].ColSpan))
								{
									m_ptStartMouseSelection = Selection.LeftTopCell;
									m_ptEndMouseSelection = ptBelowCell;
								}
								else
								{
									ptBelowCell = GetLeftCell(new Point(Selection.MinColumnInColumn(Selection.MinColumn), Selection.MinRow));
									if (ptBelowCell != CellHash.NullPosition)
									{
										m_ptEndMouseSelection = Selection.RightBottomCell;
										m_ptStartMouseSelection = ptBelowCell;
									}
								}
							}
							else if (keyData == (Keys.Shift | Keys.Right))
							{
								// Mirror of Shift+Left: shrink from the left when the focus is at
								// or beyond the found cell, otherwise grow the right edge.
								ptBelowCell = GetRightCell(new Point(Selection.MaxColumnInColumn(Selection.MinColumn), Selection.MinRow));
								if (ptBelowCell != CellHash.NullPosition && m_ptFocusCell.X >= ptBelowCell.X)
								{
									m_ptEndMouseSelection = Selection.RightBottomCell;
									m_ptStartMouseSelection = ptBelowCell;
								}
								else
								{
									m_ptStartMouseSelection = Selection.LeftTopCell;
									ptBelowCell = GetRightCell(new Point(Selection.MaxColumnInColumn(Selection.MaxColumn), Selection.MaxRow));
									if (ptBelowCell != CellHash.NullPosition)
									{
										m_ptEndMouseSelection = ptBelowCell;
									}
								}
							}
							else if (keyData == (Keys.Shift | Keys.Up))
							{
								// Vertical counterpart of Shift+Left, comparing the focus row
								// against the found cell's last row.
								ptBelowCell = GetUpperCell(new Point(Selection.MaxColumn, Selection.MinRowInRow(Selection.MaxRow)));
								if (ptBelowCell != CellHash.NullPosition && m_ptFocusCell.Y < (ptBelowCell.Y + this[ptBelowCell].RowSpan))
								{
									m_ptStartMouseSelection = Selection.LeftTopCell;
									m_ptEndMouseSelection = ptBelowCell;
								}
								else
								{
									ptBelowCell = GetUpperCell(new Point(Selection.MinColumn, Selection.MinRowInRow(Selection.MinRow)));
									m_ptEndMouseSelection = Selection.RightBottomCell;
									if (ptBelowCell != CellHash.NullPosition)
									{
										m_ptStartMouseSelection = ptBelowCell;
									}
								}
							}
							else if (keyData == (Keys.Shift | Keys.Down))
							{
								// Vertical counterpart of Shift+Right.
								ptBelowCell = GetLowerCell(new Point(Selection.MinColumn, Selection.MaxRowInRow(Selection.MinRow)));
								if (ptBelowCell != CellHash.NullPosition && m_ptFocusCell.Y >= ptBelowCell.Y)
								{
									m_ptEndMouseSelection = Selection.RightBottomCell;
									m_ptStartMouseSelection = ptBelowCell;
								}
								else
								{
									ptBelowCell = GetLowerCell(new Point(Selection.MaxColumn, Selection.MaxRowInRow(Selection.MaxRow)));
									m_ptStartMouseSelection = Selection.LeftTopCell;
									if (ptBelowCell != CellHash.NullPosition)
									{
										m_ptEndMouseSelection = ptBelowCell;
									}
								}
							}
							else
							{
								return base.ProcessCmdKey(ref msg, keyData);
							}
							// Applies only when both corners are set, through the same path mouse
							// selection uses; the corners are reset afterwards so later mouse
							// moves start fresh. The key is consumed even when nothing changed.
							if (m_ptStartMouseSelection != CellHash.NullPosition && m_ptEndMouseSelection != CellHash.NullPosition)
							{
								OnMouseSelectionChange(new EventArgs());
								if (ptBelowCell != CellHash.NullPosition)
									ShowCell(ptBelowCell);
								m_ptEndMouseSelection = m_ptStartMouseSelection = CellHash.NullPosition;
							}
							return true;
						}
					}
				}
				return base.ProcessCmdKey(ref msg, keyData);
			}
			catch (UserException exc)
			{
				MessageBox.Show(exc.Message, "User Error", MessageBoxButtons.OK,
					MessageBoxIcon.Error);
				// The key counts as handled once the error has been shown.
				return true;
			}
		}

		/// <summary>
		/// Hook that called when a key was pressed down.
		/// </summary>
		/// <param name="e">Parameters passed to event handlers.</param>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Subscribers of KeyDown run first and can stop the grid's own handling by setting
			// Handled.
			if (EnableTrace) Trace.WriteLine("OnKeyDown " + this + e.KeyCode.ToString() + e.Shift.ToString());
			base.OnKeyDown(e);
			if (e.Handled) return;
			OnKeyDown(this, e);
		}

		/// <summary>
		/// Hook that called when a special key was pressed down.
		/// </summary>
		/// <param name="keyData">Key pressed.</param>
		/// <returns></returns>
		protected override bool IsInputKey(Keys keyData)
		{
			if (EnableTrace) Trace.WriteLine("IsInputKey " + this + keyData.ToString());
			// Keys.Left to Keys.Down is the contiguous range Left, Up, Right, Down, so all four
			// arrows plus Tab and Shift+Tab reach OnKeyDown instead of being used for dialog
			// navigation.
			if (keyData == Keys.Tab || (keyData >= Keys.Left && keyData <= Keys.Down)
				|| keyData == (Keys.Shift | Keys.Tab)
				)
			{
				return true;
			}
			return base.IsInputKey(keyData);
		}
		#endregion

		/// <summary>
		/// Hook that captures the event that processes the grid on operations such as on delete out-content, or redirect to cells controls (focused).
		/// </summary>
		/// <param name="sender">Unused.</param>
		/// <param name="ev">Parameters passed to OnKeyDown event receivers.</param>
		protected virtual void OnKeyDown(object sender, KeyEventArgs ev)
		{
			try
			{
				// The focused cell sees the key first; if it sets Handled, no navigation or
				// clipboard action happens.
				if (FocusCell != null)
				{
					FocusCell.InvokeKeyDown(ev);
					if (ev.Handled) return;
				}
				if (FocusCell != null)
				{
					// Enter acts as a click on the focused cell, and arrows and Tab move focus to
					// the neighbouring cell found by the Get...Cell helpers.
					if (ev.KeyData == Keys.Enter)
						FocusCell.InvokeClick(EventArgs.Empty);
					Point ptTo = CellHash.NullPosition;
					if (ev.KeyData == Keys.Down)
						ptTo = GetLowerCell(m_ptFocusCell);
					else if (ev.KeyData == Keys.Up)
						ptTo = GetUpperCell(m_ptFocusCell);
					else if (ev.KeyData == Keys.Right || ev.KeyData == Keys.Tab)
						ptTo = GetRightCell(m_ptFocusCell);
					else if (ev.KeyData == Keys.Left || ev.KeyData == (Keys.Shift | Keys.Tab))
						ptTo = GetLeftCell(m_ptFocusCell);
					else if (ev.KeyData == Keys.PageDown)
						PageDown();
					else if (ev.KeyData == Keys.PageUp)
						PageUp();
					if (ptTo != CellHash.NullPosition)
						this[ptTo].Focus();
				}

				// Delete and the clipboard keys apply to the selection and are checked even when
				// no cell is focused.
				if (ev.KeyData == Keys.Delete)
				{
					m_Selection.ClearCells();
				}
				else if ((ev.KeyData == (Keys.Control | Keys.C)) ||
					(ev.KeyData == (Keys.Control | Keys.Insert)))
				{
					if (m_Selection.Count > 0)
						m_Selection.ClipboardCopy();
				}
				else if ((ev.KeyData == (Keys.Control | Keys.V)) ||
					(ev.KeyData == (Keys.Shift | Keys.Insert)))
				{
					if (m_Selection.Count > 0)
						m_Selection.ClipboardPaste();
				}
			}
			catch (UserException exc)
			{
				// Marked handled so the key does not propagate after the error is shown.
				ev.Handled = true;
				MessageBox.Show(exc.Message);
			}
		}

		/// <summary>
		/// Hook that called when a key was released after presses.
		/// </summary>
		/// <param name="e">Parameters passed to event handlers.</param>
		protected override void OnKeyUp(KeyEventArgs e)
		{
			if (EnableTrace) Trace.WriteLine("OnKeyUp " + this + e);
			base.OnKeyUp(e);
			if (e.Handled) return;
			OnKeyUp(this, e);
		}

		/// <summary>
		/// Hook that captures the event that forwards key command to the current focused cell.
		/// </summary>
		/// <param name="sender">Unused.</param>
		/// <param name="ev">Parameters passed to OnKeyUp event receivers.</param>
		protected virtual void OnKeyUp(object sender, KeyEventArgs ev)
		{
			if (FocusCell != null)
				FocusCell.InvokeKeyUp(ev);
		}

		/// <summary>
		/// Hook that called when a key is pressed.
		/// </summary>
		/// <param name="e">Parameters passed to event handlers.</param>
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			if (EnableTrace) Trace.WriteLine("OnKeyPress " + this + e.KeyChar.ToString());
			base.OnKeyPress(e);
			if (e.Handled) return;
			OnKeyPress(this, e);
		}

		/// <summary>
		/// Hook that captures the event that forwards key command to the current focused cell.
		/// </summary>
		/// <param name="sender">Unused.</param>
		/// <param name="ev">Parameters passed to OnKeyUp event receivers.</param>
		protected virtual void OnKeyPress(object sender, KeyPressEventArgs ev)
		{
			// Checks the cell itself, so a focus position with no cell stored at it is skipped.
			if (FocusCell != null)
				FocusCell.InvokeKeyPress(ev);
		}
		#endregion

		#region Context Menu (Menus on selected cell and additional system)
		/// <summary>
		/// Type of menu used by this view.
		/// </summary>
		public MenuType ContextMenuType
		{
			// Backed by a static field shared by every grid instance.
			get
			{
				return m_nMenuType;
			}
			set
			{
				m_nMenuType = value;
			}
		}

		/// <summary>
		/// Add another image on the menu image list.
		/// </summary>
		/// <param name="p_Image">The image to be added</param>
		/// <returns>The index of the image to be used (in RegisterMenuItem)</returns>
		public int AddMenuImage(System.Drawing.Image p_Image)
		{
			imageListCommon.Images.Add(p_Image);
			// The new image's index is the last one in the shared list.
			return imageListCommon.Images.Count - 1;
		}

		/// <summary>
		/// Set the icon used for a menu
		/// </summary>
		/// <param name="p_Menu">Original menu</param>
		/// <param name="p_imageIndex">The index of the menu in the image list. this image list is used for all menus in the component</param>
		/// <returns>Returns back the menu (for all fluent chaining uses).</returns>
		public MenuItem RegisterMenuItem(MenuItem p_Menu, int p_imageIndex)
		{
			// The menu image component takes the image index as text; the parameterless overload
			// passes -1 to register an item with no image.
			m_MenuImage.SetMenuImage(ContextMenuType, p_Menu, p_imageIndex.ToString());
			return p_Menu;
		}

		/// <summary>
		/// Set the icon used for a menu
		/// </summary>
		/// <param name="p_Menu">Original menu</param>
		/// <param name="p_image">An image to be added, and set to the icon of the menu (see <see cref="GridAbstract.AddMenuImage">AddMenuImage</see>() function).
		/// </param>
		/// <returns>Returns back the menu (for all fluent chaining uses).</returns>
		public MenuItem RegisterMenuItem(MenuItem p_Menu, System.Drawing.Image p_image)
		{
			m_MenuImage.SetMenuImage(ContextMenuType, p_Menu, AddMenuImage(p_image).ToString());
			return p_Menu;
		}

		/// <summary>
		/// A simple RegisterMenuItem function without icon (used when separators are used
		/// </summary>
		/// <param name="p_Menu">Original menu</param>
		/// <returns>Returns back the menu (for all fluent chaining uses).</returns>
		public MenuItem RegisterMenuItem(MenuItem p_Menu)
		{
			m_MenuImage.SetMenuImage(ContextMenuType, p_Menu, "-1");
			return p_Menu;
		}

		/// <summary>
		/// Hooking that called on ContextMenu popup menu is solicitated by user.
		/// </summary>
		/// <param name="sender">Unused.</param>
		/// <param name="e">The standard empty event arguments.</param>
		private void ContextMenu_Popup(object sender, EventArgs e)
		{
			if (EnableTrace) Trace.WriteLine("ContextMenu_Popup " + this + sender + e);
			try
			{
				// Only UserException is caught; the message is shown and the popup abandoned.
				OnContextMenuPopup(e);
			}
			catch (UserException exc)
			{
				MessageBox.Show(exc.Message);
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="Control.ContextMenu">context menu</see> from control.
		/// </summary>
		public override ContextMenu ContextMenu
		{
			// Stores the user's menu without touching the base property, so the grid's trigger
			// menu stays in place and this menu is merged into each popup.
			set
			{ m_OriginalContextMenu = value; }
			get
			{ return m_OriginalContextMenu; }
		}

		/// <summary>
		/// Hook called when popsup menu is being sent to show to user.
		/// </summary>
		/// <param name="e">Invariant empty event arguments.</param>
		protected virtual void OnContextMenuPopup(EventArgs e)
		{
			// The menu that raised Popup is emptied, and a fresh menu is built in its place and
			// shown explicitly; the trigger menu is restored at the end so the next right-click
			// raises Popup again.
			ContextMenu c = base.ContextMenu;
			c.MenuItems.Clear();
			base.ContextMenu = new ContextMenu();
			// The selection contributes its items first.
			m_Selection.ContextMenuPopup(e);
			if (m_Selection.ContextMenuItems != null)
				base.ContextMenu.MenuItems.AddRange(m_Selection.ContextMenuItems);

			if (FocusCell != null)
			{
				FocusCell.RaiseContextMenuPopUp(e);
				if (FocusCell.ContextMenuItems != null &&
					FocusCell.ContextMenuItems.Count > 0)
				{
					// A separator goes between the selection items and the focus cell items only
					// when both are present.
					if (base.ContextMenu.MenuItems.Count != 0)
						base.ContextMenu.MenuItems.Add(RegisterMenuItem(new MenuItem("-")));
					foreach (MenuItem m in FocusCell.ContextMenuItems)
						base.ContextMenu.MenuItems.Add(m);
				}
			}
			// Each flag is tested alone against the GridContextMenu value.
			bool allowRowResize = false;
			if ((m_GridContextMenu & GridContextMenu.AllowRowResize) ==
				GridContextMenu.AllowRowResize)
				allowRowResize = true;

			bool allowColumnResize = false;
			if ((m_GridContextMenu & GridContextMenu.AllowColumnResize) ==
				GridContextMenu.AllowColumnResize)
				allowColumnResize = true;

			bool allowAutoSize = false;
			if ((m_GridContextMenu & GridContextMenu.AllowAutoSize) ==
				GridContextMenu.AllowAutoSize)
				allowAutoSize = true;

			if (allowRowResize || allowColumnResize)
			{
				// Sizing items are offered only when the grid has rows or columns.
				if (Rows.Count > 0 || Columns.Count > 0)
				{
					base.ContextMenu.MenuItems.Add(RegisterMenuItem(new MenuItem("-")));
					if (allowColumnResize)
						base.ContextMenu.MenuItems.Add(RegisterMenuItem(new MenuItem("Column Width ...",
							new EventHandler(Menu_ColumnWidth))));
					if (allowRowResize)
						base.ContextMenu.MenuItems.Add(RegisterMenuItem(new MenuItem("Row Height ...",
							new EventHandler(Menu_RowHeight))));
					base.ContextMenu.MenuItems.Add(RegisterMenuItem(new MenuItem("-")));
					// Auto-size items for the focused column and row need a focus cell, since
					// their handlers size the focus cell's column or row.
					if (allowRowResize && FocusCell != null && allowAutoSize)
						base.ContextMenu.MenuItems.Add(RegisterMenuItem(new MenuItem("AutoSize Column Width ...",
							new EventHandler(Menu_AutoSizeColumnWidth))));
					if (allowRowResize && FocusCell != null && allowAutoSize)
						base.ContextMenu.MenuItems.Add(RegisterMenuItem(new MenuItem("AutoSize Row Height ...",
							new EventHandler(Menu_AutoSizeRowHeight))));
					if (allowAutoSize)
						base.ContextMenu.MenuItems.Add(RegisterMenuItem(new MenuItem("AutoSize All ...",
							new EventHandler(Menu_AutoSizeAll))));
				}

			}
			// The user's menu comes last, behind a separator; MergeMenu copies its items into the
			// built menu.
			if (m_OriginalContextMenu != null)
			{
				base.ContextMenu.MenuItems.Add(RegisterMenuItem(new MenuItem("-")));
				base.ContextMenu.MergeMenu(m_OriginalContextMenu);
			}

			// The menu opens at the mouse unless that point lies outside the selection rectangle,
			// as when it is opened from the keyboard; then it opens 10 pixels below the
			// selection's lower-left corner. With Left 60 and Bottom 80 that point is (60, 90).
			Point ptShowMenu = PointToClient(Control.MousePosition);
			if (m_ptFocusCell != CellHash.NullPosition)
			{
				ShowCell(m_ptFocusCell);
				Rectangle rc = this.Selection.SelectionRectangle;
				if (ptShowMenu.X < rc.Left || ptShowMenu.X > rc.Right ||
					ptShowMenu.Y < rc.Top || ptShowMenu.Y > rc.Bottom)
				{
					ptShowMenu.X = rc.Left;
					ptShowMenu.Y = rc.Bottom + 10;
				}
			}
			// An empty menu is not shown at all.
			if (base.ContextMenu.MenuItems.Count != 0)
				base.ContextMenu.Show(this, ptShowMenu);

			// The trigger menu goes back; the built menu is not kept after Show returns.
			base.ContextMenu = c;
		}

		/// <summary>
		/// Auto size the column of the focused cell.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Menu_AutoSizeColumnWidth(object sender, EventArgs e)
		{
			if (EnableTrace) Trace.WriteLine("Menu_AutoSizeColumnWidth " + this + sender + e);
			if (FocusCell != null)
			{
				// Sizes the focus position's column, which is the origin column of a merged focus
				// cell.
				AutoSizeColumn(m_ptFocusCell.X, Columns.AutoSizeMinWidth);
			}
		}
		/// <summary>
		/// Auto size the row of the focused cell.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Menu_AutoSizeRowHeight(object sender, EventArgs e)
		{
			if (FocusCell != null)
			{
				AutoSizeRow(m_ptFocusCell.Y, Rows.AutoSizeMinHeight);
			}
		}
		/// <summary>
		/// Auto size all the itens of the grid.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Menu_AutoSizeAll(object sender, EventArgs e)
		{
			AutoSizeAll(Rows.AutoSizeMinHeight, Columns.AutoSizeMinWidth);
		}

		/// <summary>
		/// Hook called to popup a modal dialog to configure the width of the focused column.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Menu_ColumnWidth(object sender, EventArgs e)
		{
			if (FocusCell != null)
			{
				// With no focus cell, column 0 is offered.
				ShowColumnWidthSettings(m_ptFocusCell.X);
			}
			else
			{
				ShowColumnWidthSettings(0);
			}
		}

		/// <summary>
		/// Hook called to popup a modal dialog to configure the height of the focused row.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Menu_RowHeight(object sender, EventArgs e)
		{
			if (FocusCell != null)
			{
				ShowRowHeightSettings(m_ptFocusCell.Y);
			}
			else
			{
				ShowRowHeightSettings(0);
			}
		}

		/// <summary>
		/// Popup a Modal dialog to configure grid's column width.
		/// </summary>
		/// <param name="p_col">Cell column index.</param>
		public virtual void ShowColumnWidthSettings(int p_col)
		{
			// Out-of-range indices show nothing. The dialog is loaded for one axis, with -1 passed
			// for the other index, and shown modally.
			if (Columns.Count > 0 && p_col >= 0 && p_col < Columns.Count)
			{
				frmCellSize frmCellre = new frmCellSize();
				frmCellre.LoadSetting(this, p_col, -1, CellSizeMode.Col);
				frmCellre.ShowDialog();
			}
		}

		/// <summary>
		/// Popup a Modal dialog to configure grid's row height.
		/// </summary>
		/// <param name="p_row">Cell Row index.</param>
		public virtual void ShowRowHeightSettings(int p_row)
		{
			if (Rows.Count > 0 && p_row >= 0 && p_row < Rows.Count)
			{
				frmCellSize frmCellre = new frmCellSize();
				frmCellre.LoadSetting(this, -1, p_row, CellSizeMode.Row);
				frmCellre.ShowDialog();
			}
		}
		/// <summary>
		/// Sets/Gets the <see cref="GridContextMenu">The flags to build context menu</see>. for this grid.
		/// </summary>
		public GridContextMenu GridContextMenu
		{
			set { m_GridContextMenu = value; }
			get { return m_GridContextMenu; }
		}

		/// <summary>
		/// Returns a <see langword="string"/> containing name of <see cref="Control"/>.
		/// </summary>
		/// <returns>A <see langword="string"/> containing a fully qualified type name.</returns>
		public override string ToString()
		{
			// Used by the trace messages to identify the grid.
			return "{Grid " + this.Name + "}";
		}
		#endregion

		#region Handling cells by callback functions
		/// <summary>
		/// Generic enum to notify which action must be done on OnCellFoundHook callback.
		/// </summary>
		protected enum CellActionToBeDone
		{
			/// <summary>
			/// Paint the cell.
			/// </summary>
			actionPaint,
			/// <summary>
			/// Notify the cell of a TouchVisibleCell event.
			/// </summary>
			actionTouch,
			/// <summary>
			/// Tells to cells to check if the text must be redrawn (<see cref="CellVisualProperties.VisibleAlignment"/> property).
			/// </summary>
			actionDrawRepositionedText
		}
		/// <summary>
		/// Generic callback that handles cell-actions.
		/// </summary>
		/// <param name="nColLeft">Left index column.</param>
		/// <param name="nRowTop">Top index row.</param>
		/// <param name="nColRight">Right index column.</param>
		/// <param name="nRowBottom">Bottom index row.</param>
		/// <param name="actionToBeDone">Action to be done on the this cells.</param>
		/// <param name="cellActionInputParam">Parameter passed to each cell handling.</param>
		private void DoActionOnCellsRange(int nColLeft, int nRowTop, int nColRight, int nRowBottom,
										CellActionToBeDone actionToBeDone, Object cellActionInputParam)
		{
			// Bounds are inclusive. PosSize is used in cell units: its Location is the cell's
			// origin (column as X, row as Y) and Right - 1 its last column. Stepping c to that
			// column acts on a merged cell once per row, and cells taller than one row are
			// recorded in passedCells so lower rows skip them.
			if (nRowTop >= Rows.Count || nColLeft >= Columns.Count) return;

			Hashtable passedCells = new Hashtable();
			for (int r = nRowTop; r <= nRowBottom; r++)
			{
				for (int c = nColLeft; c <= nColRight; c++)
				{
					CellAbstract saidCell = CellThatSpansLocation(r, c);
					if (saidCell == null) continue;
					Rectangle rtCell = saidCell.PosSize;
					// Set before the duplicate check, so the column still jumps past a cell that
					// was already handled.
					c = rtCell.Right - 1;
					if (rtCell.Height > 1)
					{
						if (passedCells.ContainsKey(saidCell.Position))
							continue;
						passedCells[rtCell.Location] = null;
					}
					if (actionToBeDone == CellActionToBeDone.actionPaint)
					{
						// The input parameter is cast according to the action, so each caller must
						// pass the matching argument type: paint arguments, touch arguments or
						// alignment flags.
						this[rtCell.Location].Cell_Paint((PaintEventArgsEx)cellActionInputParam);
					}
					else if (actionToBeDone == CellActionToBeDone.actionTouch)
					{
						this[rtCell.Location].InvokeTouchVisibleCell((CellTouchEventArgs)cellActionInputParam);
					}
					else if (actionToBeDone == CellActionToBeDone.actionDrawRepositionedText)
					{
						if ((this[rtCell.Location].VisualProperties.DoVisibleAlignment &
							 (CellVisualProperties.VisibleAlignmentFlags)cellActionInputParam) != 0)
							this[rtCell.Location].Invalidate();
					}
				}

			}
		}

		/// <summary>
		/// Generic callback that handles cell-actions by rectangle.
		/// </summary>
		/// <param name="rcScanRect">Rectangle which is used to search cells visible on the grid surface.</param>
		/// <param name="actionToBeDone">Action to be done on the found cell (<see cref="GridAbstract.CellActionToBeDone"/> enumeration).</param>
		/// <param name="cellActionInputParam">Parameter passed to each cell handling. This parameter also calls founded cell methods.</param>
		protected void DoCellsInRectangle(Rectangle rcScanRect,
												CellActionToBeDone actionToBeDone, Object cellActionInputParam)
		{
			// The scan rectangle is converted to absolute coordinates and mapped to row and column
			// ranges; a -1 at the top or left counts as 0, and at the bottom or right as the last
			// index.
			Rectangle rc = rcScanRect;
			rc.Location = ClientToAbsolute(rc.Location);
			int rowTopAbsolute = m_RowsInfo.FindRowTopBottom(rc.Top);
			int rowBottomAbsolute = m_RowsInfo.FindRowTopBottom(rc.Bottom);
			if (rowTopAbsolute < 0)
				rowTopAbsolute = 0;
			if (rowBottomAbsolute < 0)
				rowBottomAbsolute = m_RowsInfo.Count - 1;
			int colLeftAbsolute = m_ColsInfo.FindColumnLeftRight(rc.Left);
			int colRightAbsolute = m_ColsInfo.FindColumnLeftRight(rc.Right);
			if (colLeftAbsolute < 0)
				colLeftAbsolute = 0;
			if (colRightAbsolute < 0)
				colRightAbsolute = m_ColsInfo.Count - 1;
			// Four passes cover the four regions. With 1 fixed row and column and a rectangle over
			// rows 5 to 9 and columns 3 to 6: the body pass takes rows 5 to 9 and columns 3 to 6,
			// the fixed row pass takes row 0 and columns 3 to 6, the fixed column pass takes rows
			// 5 to 9 and column 0, and the corner pass takes (0, 0).
			DoActionOnCellsRange(Math.Max(Columns.FixedColumns, colLeftAbsolute),
				Math.Max(Rows.FixedRows, rowTopAbsolute),
				colRightAbsolute, rowBottomAbsolute,
				actionToBeDone, cellActionInputParam);

			int rowTopClient = 0;
			if (Rows.FixedRows != 0)
			{
				int rowBottomClient = Rows.FixedRows - 1;
				DoActionOnCellsRange(Math.Max(colLeftAbsolute, Columns.FixedColumns),
					rowTopClient, colRightAbsolute,
					rowBottomClient, actionToBeDone, cellActionInputParam);
			}
			int colLeftClient = 0;
			if (Columns.FixedColumns != 0)
			{
				int colRightClient = Columns.FixedColumns - 1;
				DoActionOnCellsRange(colLeftClient, Math.Max(rowTopAbsolute, Rows.FixedRows),
					colRightClient, rowBottomAbsolute,
					actionToBeDone, cellActionInputParam);
			}
			if (Rows.FixedRows != 0 && Columns.FixedColumns != 0)
			{
				DoActionOnCellsRange(colLeftClient, rowTopClient,
					Columns.FixedColumns - 1, Rows.FixedRows - 1,
					actionToBeDone, cellActionInputParam);
			}
		}
		/// <summary>
		/// Touch the visible cells (the cells that can be displayed on it).
		/// </summary>
		/// <param name="e">Parameters that will be passed to the method <see cref="CellAbstract.OnTouchVisibleCell">OnTouchVisibleCell</see></param>
		public void TouchVisibleCells(CellTouchEventArgs e)
		{
			// Lets every cell in the client area react to a touch event with the given arguments.
			DoCellsInRectangle(ClientRectangle, CellActionToBeDone.actionTouch, e);
		}

		#endregion

		#region Mouse drag (cells)
		/// <summary>
		/// Retrieves the cell that mouse is dragging.<para></para>
		/// </summary>
		public CellAbstract MouseDragCell
		{
			get { return (m_ptMouseDragCell == CellHash.NullPosition) ?
										 null : this[m_ptMouseDragCell]; }
		}

		/// <summary>
		/// True if the grid is resizing horizontally any cell.
		/// </summary>
		[Browsable(false)]
		public bool IsVertResizing
		{
			get { return m_bIsVertResizing; }
		}

		/// <summary>
		/// True if the grid is resizing vertically any cell.
		/// </summary>
		[Browsable(false)]
		public bool IsHorzResizing
		{
			get { return m_bIsHorzResizing; }
		}

		/// <summary>
		/// Retrieves the cell(<see cref="System.Drawing.Point"/>) over the <paramref name="point"/> clicked.
		/// </summary>
		/// <param name="point">Point that is been clicked.</param>
		/// <returns>Position (<see cref="System.Drawing.Point"/>) of the cell.</returns>
		[Browsable(false)]
		protected Point CellMouseDragResize(Point point)
		{
			// to calc if could sizing over a cell. ASSUMES that DRAG row doesnt
			// overlaps their colspans.
			Point ptAbs = ClientToAbsolute(point);
			// Finds the row and column under the point, using client coordinates inside the fixed
			// bands and absolute ones elsewhere. The covering cell is asked first whether the
			// point lies on one of its resize edges; then the cells in the row above and in the
			// column to the left are asked, so a shared boundary can be grabbed from either side.
			Point ptRet = point;
			int nColLeft = m_ColsInfo.FindColumnLeftRight(point.X);
			if (nColLeft < 0 || nColLeft >= Columns.FixedColumns)
			{
				nColLeft = m_ColsInfo.FindColumnLeftRight(ptAbs.X);
			}
			int nRowTop = m_RowsInfo.FindRowTopBottom(point.Y);
			if (nRowTop < 0 || nRowTop >= Rows.FixedRows)
			{
				nRowTop = m_RowsInfo.FindRowTopBottom(ptAbs.Y);
			}
			// Outside the grid there is nothing to resize.
			if (nColLeft < 0 || nRowTop < 0) return CellHash.NullPosition;
			CellAbstract cell = CellThatSpansLocation(nRowTop, nColLeft);
			if (cell != null && cell.CanResizeAtPoint(ptRet))
				return cell.Position;

			Rectangle rtAbs = GetCellAbsoluteRectangle(nRowTop, nColLeft, 1, 1);
			// The 1x1 rectangle's right edge falls in the next column, so the cells above both
			// columns adjoining it are tested.
			if (nRowTop > 0)
			{
				int nColLeft2 = m_ColsInfo.FindColumnLeftRight(rtAbs.Left);
				int nColRight2 = m_ColsInfo.FindColumnLeftRight(rtAbs.Right);
				if (nColLeft2 >= 0 && nColRight2 >= 0)
				{
					for (int nCol = nColLeft2; nCol <= nColRight2; nCol++)
					{
						CellAbstract cellSize = CellThatSpansLocation(nRowTop - 1, nCol);
						if (cellSize != null && cellSize.CanResizeAtPoint(ptRet))
							return cellSize.Position;
					}
				}
			}
			// Likewise the cells to the left over the rows adjoining this row's top and bottom
			// edges.
			if (nColLeft > 0)
			{
				int nRowTop2 = m_RowsInfo.FindRowTopBottom(rtAbs.Top);
				int nRowBottom2 = m_RowsInfo.FindRowTopBottom(rtAbs.Bottom);
				if (nRowTop2 >= 0 && nRowBottom2 >= 0)
				{
					for (int nRow = nRowTop2; nRow <= nRowBottom2; nRow++)
					{
						CellAbstract cellSize = CellThatSpansLocation(nRow, nColLeft - 1);
						if (cellSize != null && cellSize.CanResizeAtPoint(point))
							return cellSize.Position;
					}
				}
			}
			return CellHash.NullPosition;
		}

		/// <summary>
		/// Virtual event that notifies that a cell Dragging operation has completoed (e.g. on resize a cell).
		/// </summary>
		public event MouseDragCellStartFinished MouseDragCellFinished;

		/// <summary>
		/// Fires the <see cref="GridAbstract.MouseDragCellFinished"/> virtual event.
		/// </summary>
		/// <param name="cellDrag">The cell that was resized/moved by mouse.</param>
		protected virtual void OnMouseDragCellFinished(CellAbstract cellDrag)
		{
			if (MouseDragCellFinished != null)
				MouseDragCellFinished(cellDrag);
		}

		/// <summary>
		/// Virtual event that notifies that a cell Dragging operation has started (e.g. on resize a cell).
		/// </summary>
		public event MouseDragCellStartFinished MouseDragCellStart;

		/// <summary>
		/// Fires the <see cref="GridAbstract.MouseDragCellStart"/> virtual event.
		/// </summary>
		/// <param name="cellDrag">The cell that was resized/moved by mouse.</param>
		protected virtual void OnMouseDragCellStart(CellAbstract cellDrag)
		{
			if (MouseDragCellStart != null)
				MouseDragCellStart(cellDrag);
		}
		#endregion

		#region Headers
		/// <summary>
		/// Retrieves the real size of the grid.
		/// </summary>
		/// <returns>Real absolute area of this view.</returns>
		public override Size GetRealSize()
		{
			// Content size is the right edge of the last column by the bottom edge of the last
			// row; an empty dimension counts as 0.
			return new Size(Columns.Count == 0 ? 0 : m_ColsInfo[Columns.Count - 1].Right,
				Rows.Count == 0 ? 0 : m_RowsInfo[Rows.Count - 1].Bottom);
		}

		/// <summary>
		/// Defines the height of the header (fixed) rows of the grid.
		/// </summary>
		public override int TopHeaderHeight
		{
			get
			{
				// Uses the last fixed row that exists: with 2 fixed rows of height 20, row 1 ends
				// at 40 and the header is 41 high; with no fixed rows or no rows it is 0.
				int nRow = Math.Min(Rows.FixedRows - 1, Rows.Count - 1);
				if (nRow < 0) return 0;
				return m_RowsInfo[nRow].Bottom + 1;
			}
		}

		/// <summary>
		/// Defines the height of the header (fixed) columns of the grid.
		/// </summary>
		public override int LeftHeaderWidth
		{
			get
			{
				// Same rule for fixed columns: the right edge of the last existing fixed column
				// plus one.
				int nCol = Math.Min(Columns.FixedColumns - 1, Columns.Count - 1);
				if (nCol < 0) return 0;
				return m_ColsInfo[nCol].Right + 1;
			}
		}
		#endregion

		#region Size of grid
		/// <summary>
		/// Cosnsiders the <see cref="GridAbstract.MinimumBodySize"/> value when it desires to comput the minimum visible rectangle of the grid.
		/// </summary>
		public override Size MinimumVisibleBodySize
		{
			// The header band sizes are added so the minimum always leaves MinimumBodySize for the
			// scrolling body.
			get { return new Size(LeftHeaderWidth + m_MinimumBodySize.Width,
									  TopHeaderHeight + m_MinimumBodySize.Height); }
		}

		/// <summary>
		/// Sets/Gets the minimum body size (<see cref="System.Drawing.Size"/>).
		/// </summary>
		public Size MinimumBodySize
		{
			set
			{
				// A repaint is requested only when the size actually changes.
				if (m_MinimumBodySize == value) return;
				m_MinimumBodySize = value;
				Invalidate();
			}
			get
			{ return m_MinimumBodySize; }
		}
		#endregion

		#region Scroll-events
		/// <summary>
		/// Hook called when a scroll operation been done.
		/// </summary>
		/// <param name="nScrollType"></param>
		protected internal override void OnControlScrolled(ScrollType nScrollType)
		{
			// The scroll direction selects which visible-alignment flags are affected, and cells
			// with matching flags are invalidated only when the scrolled container's unmanaged
			// optimization is on.
			CellVisualProperties.VisibleAlignmentFlags dvaScroll =
				CellVisualProperties.VisibleAlignmentFlags.VANone;
			if ((nScrollType & ScrollType.Horizontal) != 0)
				dvaScroll |= CellVisualProperties.VisibleAlignmentFlags.VAHorizontal;
			if ((nScrollType & LargeHeaderScrolled.ScrollType.Vertical) != 0)
				dvaScroll |= CellVisualProperties.VisibleAlignmentFlags.VAVertical;
			if (ScrolledContainer.EnableUnmanagedScrollOptimization)
				DoCellsInRectangle(ClientRectangle, CellActionToBeDone.actionDrawRepositionedText, dvaScroll);
		}
		#endregion

		#region Row collection
		/// <summary>
		/// Collection containing row information.
		/// </summary>
		public class RowInfoCollection : ICollection
		{
			private GridAbstract m_Grid;
			private int m_nCount; // number of rows in grid
			private int m_nFixedRows; // How many of the rows are non-scrolling
			/// <summary>
			/// Only rows whose height differs from DefaultRowHeight have an entry, keyed by row
			/// index. Every other row follows the default, so changing the default moves all of
			/// them.
			/// </summary>
			private Hashtable m_rowsHeight = new Hashtable();
			private int m_nDefaultRowHeight = 20;
			private int m_AutoSizeMinHeight = 20;

			/// <summary>
			/// Creates a new instance of row info collection.
			/// </summary>
			/// <param name="grid">Parameter passed to each row-info created.</param>
			public RowInfoCollection(GridAbstract grid)
			{
				m_Grid = grid;
			}
			/// <summary>
			/// Specifies the default row height used on creation of each row (default value is 20 pixels).
			/// </summary>
			public int DefaultRowHeight
			{
				get { return m_nDefaultRowHeight; }
				set
				{
					// An unchanged value neither relayouts nor repaints.
					if (m_nDefaultRowHeight == value) return;
					m_nDefaultRowHeight = value;
					UpdateView();
				}
			}

			/// <summary>
			/// Gets or sets the default value of row height to be used in autosize action.
			/// </summary>
			public int AutoSizeMinHeight
			{
				get { return m_AutoSizeMinHeight; }
				set { m_AutoSizeMinHeight = value; }
			}

			/// <summary>
			/// Returns 0 when Y lies in [Top, Bottom), 1 when Y is above the row and -1 when it is
			/// at or below the bottom.
			/// </summary>
			private class RowInfoTopBottomComparer : IComparer
			{
				public int Compare(object row, object Y)
				{
					if ((int)Y < ((RowInfo)row).Top) return 1;
					if ((int)Y >= ((RowInfo)row).Bottom) return -1;
					return 0;
				}
			}

			/// <summary>
			/// Find the row info by using the specified parameter (this parameter represents a valid y axis in the grid).
			/// </summary>
			/// <param name="Y"></param>
			/// <returns></returns>
			public int FindRowTopBottom(int Y)
			{
				// Starts at the last row and steps toward Y with a step that halves each round; an
				// odd step is bumped by one, and after the step reaches 1 only one more bump
				// happens. With 4 rows of 20 and Y = 25: row 3 is below, so step 2 moves to row 1,
				// whose range 20 to 40 contains Y. Returns -1 when no row contains Y, and always
				// -1 for an empty collection.
				RowInfoTopBottomComparer comparer = new RowInfoTopBottomComparer();
				int range = Count - 1;
				bool isDone = false;
				for (int step = Count / 2; step != 0; step /= 2)
				{
					int nCompare = comparer.Compare(this[range], Y);
					if (nCompare == 0)
					{
						return range;
					}
					if (nCompare > 0)
						range -= step;
					else
						range += step;
					range = Math.Min(range, Count - 1);
					range = Math.Max(0, range);
					if (step % 2 != 0 && !isDone)
					{
						isDone = step == 1;
						step++;
					}
				}

				// Counts of 0 or 1 give a starting step of 0, so only this final check runs.
				if (range >= 0 && range < Count && comparer.Compare(this[range], Y) == 0)
					return range;

				return -1;
			}


			/// <summary>
			/// Represents a row information at a specific position.
			/// </summary>
			public class RowInfo
			{
				/// <summary>
				/// RowInfo is a light view created anew on each indexer access; it holds only the
				/// index, so it follows the index, not a row, across inserts and removals.
				/// </summary>
				private RowInfoCollection m_Parent;
				internal int m_nRow;

				/// <summary>
				/// Creates a new instance of RowInfoCollection.
				/// </summary>
				public RowInfo(RowInfoCollection parent)
				{
					m_Parent = parent;
				}

				/// <summary>
				/// Retrieves the bottom end of this row.
				/// </summary>
				public int Bottom
				{
					get { return Top + Height; }
				}

				/// <summary>
				/// The RowCollection parent of this row.
				/// </summary>
				public RowInfoCollection Parent
				{
					get { return m_Parent; }
				}

				/// <summary>
				/// The grid that holds this row info.
				/// </summary>
				public GridAbstract Grid
				{
					get
					{
						if (Parent == null) return null;
						else return Parent.Grid;
					}
				}

				/// <summary>
				/// Sets or gets the Height of this row.
				/// </summary>
				public int Height
				{
					get
					{
						// A row without an entry reports the current default height.
						if (Parent.m_rowsHeight.ContainsKey(m_nRow))
							return (int)m_Parent.m_rowsHeight[m_nRow];
						return Parent.DefaultRowHeight;
					}
					set
					{
						// Setting the default height removes the entry rather than storing it:
						// with default 20, setting 35 stores it, and setting 20 again deletes it.
						// Any change relayouts and raises RowHeightChanged.
						if (Height == value) return;
						Parent.m_rowsHeight.Remove(m_nRow);
						if (value != m_Parent.DefaultRowHeight)
							m_Parent.m_rowsHeight[m_nRow] = value;
						Parent.UpdateView();
						Parent.OnRowHeightChanged(this);
					}
				}

				/// <summary>
				/// Retrieves the Top end of this row.
				/// </summary>
				public int Top
				{
					get
					{
						// Starts from row × default and, for every custom row above, swaps the
						// default for the custom height. With default 20 and row 1 at 35, row 3's
						// top is 60 - 20 + 35 = 75. The cost grows with the number of custom
						// heights.
						int m_nTop = m_nRow * m_Parent.DefaultRowHeight;
						foreach (int m in m_Parent.m_rowsHeight.Keys)
						{
							if (m < m_nRow)
							{
								m_nTop -= Parent.DefaultRowHeight;
								m_nTop += (int)Parent.m_rowsHeight[m];
							}
						}
						return m_nTop;
					}
				}

				/// <summary>
				/// The position of this row.
				/// </summary>
				public int Row
				{
					get { return m_nRow; }
				}
			}

			/// <summary>
			/// Current is valid only after MoveNext has returned true; each call builds a new
			/// RowInfo.
			/// </summary>
			private class RowInfoEnumerator : IEnumerator
			{
				private RowInfoCollection m_Parent;
				private int m_nPos = -1;
				public RowInfoEnumerator(RowInfoCollection parent) { m_Parent = parent; }
				public void Reset() { m_nPos = -1; }
				public Object Current { get { return m_Parent[m_nPos]; } }
				public bool MoveNext() { m_nPos++; return m_nPos < m_Parent.Count; }
			}

			/// <summary>
			/// Retrieves a <see cref="RowInfoCollection.RowInfo">RowInfo</see> at a specific index position.
			/// </summary>
			public RowInfo this[int nIndex]
			{
				get
				{
					// Only the upper bound is checked here.
					if (nIndex >= Count)
						throw new ApplicationException("Out of bounds.");
					return new RowInfo(this) { m_nRow = nIndex };
				}
			}

			/// <summary>
			/// Not supported.
			/// </summary>
			public virtual void CopyTo(Array array, int index)
			{
				throw new ApplicationException("Not Supported.");
			}

			/// <summary>
			/// Sets/Gets the number of rows on the grid.
			/// </summary>
			public int Count
			{
				get { return m_nCount; }
				set
				{
					// Order matters: the focus position is dropped first if it falls outside;
					// custom heights beyond the new count are removed; RedimCellMatrix trims cells
					// while the old count is still stored; only then does the count change,
					// followed by added or removed events and Cleared when the result is 0.
					if (value == m_nCount) return;

					int nOldCount = m_nCount;
					Point focusedCell = m_Grid.m_ptFocusCell;
					// The focus field is reset directly, without leave-focus notifications.
					if (focusedCell != CellHash.NullPosition && focusedCell.Y >= value)
						m_Grid.m_ptFocusCell = CellHash.NullPosition;

					if (value == 0)
						OnClearing(new EventArgs());

					if (nOldCount > value)        // removing rows
					{
						for (int x = value; x < nOldCount; ++x)
							OnRowRemoving(new RowEventArgs(x));
						ArrayList removeRows = new ArrayList();
						foreach (int x in m_rowsHeight.Keys)
						{
							if (x >= value)
								removeRows.Add(x);
						}
						foreach (int x in removeRows)
						{
							m_rowsHeight.Remove(x);
						}
					}
					else if (nOldCount < value)                      // adding rows
					{
						for (int x = nOldCount; x < value; ++x)
							OnRowAdding(new RowEventArgs(x));
					}
					// Must run before m_nCount changes, because RedimCellMatrix walks Rows.Count
					// as the old size.
					m_Grid.RedimCellMatrix(value, m_Grid.Columns.Count);
					m_nCount = value;

					for (int x = nOldCount; x < value; ++x)
						OnRowAdded(new RowEventArgs(x));
					for (int x = value; x < nOldCount; ++x)
						OnRowRemoved(new RowEventArgs(x));

					if (value == 0)
						OnCleared(new EventArgs());
					UpdateView();
				}
			}

			/// <summary>
			/// Retrieves whether this collection is synchronized or not.
			/// </summary>
			public bool IsSynchronized
			{
				get { return false; }
			}
			/// <summary>
			/// Unused.
			/// </summary>
			public Object SyncRoot
			{
				get { return null; }
			}
			/// <summary>
			/// Clone this enumerator interface on first level creation.
			/// </summary>
			public virtual IEnumerator GetEnumerator()
			{
				return new RowInfoEnumerator(this);
			}

			/// <summary>
			/// Sets or gets the number of rows that won't resize when the content of the grid changes.
			/// </summary>
			public int FixedRows
			{
				// Fixed rows stay in the header band, which TopHeaderHeight and the hit test,
				// paint and scan code treat separately from the scrolling body.
				get { return m_nFixedRows; }
				set
				{
					if (m_nFixedRows == value) return;
					m_nFixedRows = value;
					UpdateView();
				}
			}

			/// <summary>
			/// The grid that holds this Collection.
			/// </summary>
			public GridAbstract Grid
			{
				get { return m_Grid; }
			}


			/// <summary>
			/// Removes all rows.
			/// </summary>
			public void Clear()
			{
				// Clearing raises Clearing and Cleared around the removal through the Count
				// setter.
				Count = 0;
			}
			/// <summary>
			/// Adds a new row.
			/// </summary>
			public int Add()
			{
				return Add(DefaultRowHeight, 1);
			}
			/// <summary>
			/// Adds a new row with the specified height.
			/// </summary>
			/// <param name="nHeight">Height of the row.</param>
			public int Add(int nHeight)
			{
				return Add(nHeight, 1);
			}
			/// <summary>
			/// Adds multiple rows with the specified height.
			/// </summary>
			/// <param name="nHeight">Height of the rows.</param>
			/// <param name="nCount">Count of rows.</param>
			public int Add(int nHeight, int nCount)
			{
				// Appends nCount rows and returns the index of the first one: with 3 rows, Add(30,
				// 2) creates rows 3 and 4 of height 30 and returns 3. Heights equal to the default
				// are not stored, and no cells need moving.
				int oldCount = m_nCount;
				for (int c = 0; c < nCount; c++)
				{
					OnRowAdding(new RowEventArgs(oldCount + c));
				}
				if (nHeight != DefaultRowHeight)
				{
					for (int c = 0; c < nCount; c++)
					{
						m_rowsHeight[oldCount + c] = nHeight;
					}
				}
				m_nCount += nCount;
				for (int c = 0; c < nCount; c++)
				{
					OnRowAdded(new RowEventArgs(oldCount + c));
				}
				UpdateView();
				return oldCount;
			}

			/// <summary>
			/// Use this method to add a row and set it contents.
			/// </summary>
			public void Add(params CellAbstract[] arrCells)
			{
				// The new row is filled through SetRow, so extra cells beyond the column count are
				// ignored.
				int nRow = Add();
				Grid.SetRow(nRow, arrCells);
			}

			/// <summary>
			/// Inserts a new row at a specified position.
			/// </summary>
			/// <param name="nRowIndex">Zero-based row.</param>
			/// <param name="nHeight">The height of row.</param>
			public void Insert(int nRowIndex, int nHeight)
			{
				Insert(nRowIndex, nHeight, 1);
			}

			/// <summary>
			/// Insert multiple rows at a specified position.
			/// </summary>
			/// <param name="nRowIndex">Zero-based row.</param>
			/// <param name="nHeight">The height of rows.</param>
			/// <param name="nCount">The number of rows.</param>
			public void Insert(int nRowIndex, int nHeight, int nCount)
			{
				// The index must be an existing row, so this cannot append; Add does that. Custom
				// heights at or after the index shift up by nCount: inserting 2 at row 2 moves a
				// custom height at row 4 to row 6.
				if (nRowIndex < 0 || nRowIndex >= Count) throw new ApplicationException("Outside of bounds");
				for (int c = 0; c < nCount; c++)
				{
					OnRowAdding(new RowEventArgs(nRowIndex + c));
				}
				// Keys are collected first, because a Hashtable cannot be modified while its keys
				// are being enumerated.
				if (m_rowsHeight.Count != 0)
				{
					ArrayList keys = new ArrayList();
					ArrayList vals = new ArrayList();
					foreach (int key in m_rowsHeight.Keys)
					{
						if (key >= nRowIndex)
						{
							keys.Add(key);
							vals.Add(m_rowsHeight[key]);
						}
					}
					foreach (int key in keys)
						m_rowsHeight.Remove(key);
					for (int i = 0; i < keys.Count; i++)
					{
						m_rowsHeight[(int)keys[i] + nCount] = vals[i];
					}
				}
				if (nHeight != DefaultRowHeight)
				{
					for (int c = 0; c < nCount; c++)
					{
						m_rowsHeight[nRowIndex + c] = nHeight;
					}
				}
				// The count grows before OnInsertRows, which needs the new count to know how far
				// down to shift cells.
				m_nCount += nCount;
				Grid.OnInsertRows(nRowIndex, nCount);
				for (int c = 0; c < nCount; c++)
				{
					OnRowAdded(new RowEventArgs(nRowIndex + c));
				}
				UpdateView();
			}

			/// <summary>
			/// Inserts a new row and set it contents at a determinated position.
			/// </summary>
			public void Insert(int nRow, params CellAbstract[] arrCells)
			{
				Insert(nRow, DefaultRowHeight);
				Grid.SetRow(nRow, arrCells);
			}

			/// <summary>
			/// Removes a row at a specified position.
			/// </summary>
			/// <param name="nRowIndex">Zero-based row.</param>
			public void Remove(int nRowIndex)
			{
				Remove(nRowIndex, 1);
			}
			/// <summary>
			/// Removes a specified number of rows at a specified position.
			/// </summary>
			/// <param name="nRowIndex">Zero-based row.</param>
			/// <param name="nCount">The number of rows to be removed.</param>
			public void Remove(int nRowIndex, int nCount)
			{
				// Custom heights inside the removed block are dropped and those after it shift
				// down by nCount: removing 2 rows at row 1 moves a custom height at row 5 to row
				// 3.
				if (nRowIndex < 0 || nRowIndex + nCount > Count)
					throw new ApplicationException("Outside of bounds");
				for (int c = 0; c < nCount; c++)
				{
					OnRowRemoving(new RowEventArgs(nRowIndex + c));
				}
				if (m_rowsHeight.Count != 0)
				{
					ArrayList keys = new ArrayList();
					ArrayList vals = new ArrayList();
					foreach (int key in m_rowsHeight.Keys)
					{
						if (key >= nRowIndex)
						{
							keys.Add(key);
							vals.Add(m_rowsHeight[key]);
						}
					}
					foreach (int key in keys)
						m_rowsHeight.Remove(key);
					for (int i = 0; i < keys.Count; i++)
					{
						if ((int)keys[i] >= nRowIndex + nCount)
							m_rowsHeight[(int)keys[i] - nCount] = vals[i];
					}
				}
				// Cells shift while the count still holds the old value, and the count is reduced
				// only afterwards.
				Grid.OnRemoveRows(nRowIndex, nCount);
				m_nCount -= nCount;
				for (int c = 0; c < nCount; c++)
				{
					OnRowRemoved(new RowEventArgs(nRowIndex + c));
				}
				UpdateView();
			}

			/// <summary>
			/// Moves a row from an specified position to another.
			/// </summary>
			/// <param name="nFrom">Source position (Zero-based) of the row.</param>
			/// <param name="nTo">Destination position (Zero-based) for the row.</param>
			public void Move(int nFrom, int nTo)
			{
				Move(nFrom, nTo, 1);
			}

			/// <summary>
			/// Move multiple rows from an specified position to another.
			/// </summary>
			/// <param name="nFrom">Source position (Zero-based) of the row.</param>
			/// <param name="nTo">Destination position (Zero-based) for the row.</param>
			/// <param name="nCount">Number of rows to be moved.</param>
			public void Move(int nFrom, int nTo, int nCount)
			{
				// Only cells move; custom row heights stay with their indices.
				Grid.MoveRows(nFrom, nTo, nCount);
			}

			/// <summary>
			/// Calls if a change is available in rows.
			/// </summary>
			protected virtual void UpdateView()
			{
				// Layout is recomputed before repainting, so scroll ranges match the new row
				// sizes.
				if (Grid != null)
				{
					Grid.RecalcContainerLayout();
					Grid.Invalidate();
				}
			}

			/// <summary>
			/// Fired when a row is added.
			/// </summary>
			public event RowEventHandler RowAdded;
			/// <summary>
			/// This method fires the RowAdded event.
			/// </summary>
			/// <param name="e">The arguments for the RowAdded event.</param>
			protected virtual void OnRowAdded(RowEventArgs e)
			{
				if (RowAdded != null)
					RowAdded(this, e);
			}
			/// <summary>
			/// Fired when a new row is about to be added.
			/// </summary>
			public event RowEventHandler RowAdding;
			/// <summary>
			/// This method fires the RowAdding event.
			/// </summary>
			/// <param name="e">The arguments for the RowAdding event.</param>
			protected virtual void OnRowAdding(RowEventArgs e)
			{
				if (RowAdding != null)
					RowAdding(this, e);
			}
			/// <summary>
			/// Fired when a row has been removed.
			/// </summary>
			public event RowEventHandler RowRemoved;
			/// <summary>
			/// This method fires the RowRemoved event.
			/// </summary>
			/// <param name="e">The arguments for the RowRemoved event.</param>
			protected virtual void OnRowRemoved(RowEventArgs e)
			{
				if (RowRemoved != null)
					RowRemoved(this, e);
			}
			/// <summary>
			/// Fired when a row is about to be removed.
			/// </summary>
			public event RowEventHandler RowRemoving;
			/// <summary>
			/// This method fires the RowRemoving event.
			/// </summary>
			/// <param name="e">The arguments for the RowRemoving event.</param>
			protected virtual void OnRowRemoving(RowEventArgs e)
			{
				if (RowRemoving != null)
					RowRemoving(this, e);
			}

			/// <summary>
			/// Fired when the entire collection has in some way been changed.
			/// </summary>
			public event EventHandler Cleared;
			/// <summary>
			/// This method fires the Cleared event.
			/// </summary>
			/// <param name="e">The arguments for the Cleared event.</param>
			protected virtual void OnCleared(EventArgs e)
			{
				if (Cleared != null)
					Cleared(this, e);
			}
			/// <summary>
			/// Fired just before the collection is cleared.
			/// </summary>
			public event EventHandler Clearing;
			/// <summary>
			/// This method fires the Clearing event.
			/// </summary>
			/// <param name="e">The arguments for the Clearing event.</param>
			protected virtual void OnClearing(EventArgs e)
			{
				if (Clearing != null)
					Clearing(this, e);
			}
			/// <summary>
			/// Event handler.
			/// </summary>
			public event RowHeightChanged RowHeightChanged;
			/// <summary>
			/// Call on change rows height.
			/// </summary>
			/// <param name="rowInfo"></param>
			protected virtual void OnRowHeightChanged(RowInfo rowInfo)
			{
				if (this.RowHeightChanged != null)
					this.RowHeightChanged(rowInfo);
			}
		}
		#endregion

		#region Col collection
		/// <summary>
		/// Column collection. Stores column information.
		/// </summary>
		public class ColInfoCollection : ICollection
		{
			private GridAbstract m_Grid;
			private int m_nCount; // number of columns in grid
			private int m_nFixedColumns; // How many of the columns are non-scrolling
			/// <summary>
			/// Only columns whose width differs from DefaultColWidth have an entry, keyed by column
			/// index; the rest follow the default.
			/// </summary>
			private Hashtable m_colsWidth = new Hashtable();
			private int m_nDefaultColWidth = 50;
			private int m_AutoSizeMinWidth = 20;

			/// <summary>
			/// Creates a new column collection.
			/// </summary>
			/// <param name="grid">Grid that holds this column info collection.</param>
			public ColInfoCollection(GridAbstract grid)
			{
				m_Grid = grid;
			}

			/// <summary>
			/// Specifies the default column width used on creation of each column (default value is 50 pixels).
			/// </summary>
			public int DefaultColWidth
			{
				get { return m_nDefaultColWidth; }
				set
				{
					// Unlike DefaultRowHeight, this setter relayouts and repaints even when the
					// value is unchanged.
					m_nDefaultColWidth = value;
					UpdateView();
				}
			}

			/// <summary>
			/// Gets or sets the default value of col width to be used in autosize action.
			/// </summary>
			public int AutoSizeMinWidth
			{
				get { return m_AutoSizeMinWidth; }
				set { m_AutoSizeMinWidth = value; }
			}

			/// <summary>
			/// Returns 0 when X lies in [Left, Right), 1 when X is to the left and -1 when it is at
			/// or past the right edge.
			/// </summary>
			private class ColInfoLeftRightComparer : IComparer
			{
				public int Compare(object column, object X)
				{
					if ((int)X < ((ColInfo)column).Left) return 1;
					if ((int)X >= ((ColInfo)column).Right) return -1;
					return 0;
				}
			}

			/// <summary>
			/// Find the column info by using the specified parameter (this parameter represents a valid x axis in the grid).
			/// </summary>
			/// <param name="X"></param>
			/// <returns></returns>
			public int FindColumnLeftRight(int X)
			{
				// Same stepped search as FindRowTopBottom, over columns: with 4 columns of width
				// 50 and X = 120, column 3 is to the right, so step 2 moves to column 1, which
				// holds 50 to 100; the next step reaches column 2, which contains 120.
				ColInfoLeftRightComparer comparer = new ColInfoLeftRightComparer();
				int range = Count - 1;
				bool isDone = false;
				for (int step = Count / 2; step != 0; step /= 2)
				{
					int nCompare = comparer.Compare(this[range], X);
					if (nCompare == 0)
					{
						return range;
					}
					if (nCompare > 0)
						range -= step;
					else
						range += step;
					range = Math.Min(range, Count - 1);
					range = Math.Max(0, range);
					if (step % 2 != 0 && !isDone)
					{
						isDone = step == 1;
						step++;
					}
				}

				if (range >= 0 && range < Count && comparer.Compare(this[range], X) == 0)
					return range;

				return -1;
			}

			/// <summary>
			/// Represents a column information at a specific position.
			/// </summary>
			public class ColInfo
			{
				/// <summary>
				/// Light view holding only the column index, created anew on each indexer access.
				/// </summary>
				private ColInfoCollection m_Parent;
				internal int m_nColumn;

				/// <summary>
				/// Creates a new instance of ColInfoCollection.
				/// </summary>
				public ColInfo(ColInfoCollection parent)
				{
					m_Parent = parent;
				}

				/// <summary>
				/// The ColInfoCollection parent of this column.
				/// </summary>
				public ColInfoCollection Parent
				{
					get { return m_Parent; }
				}

				/// <summary>
				/// The grid that holds this column info.
				/// </summary>
				public GridAbstract Grid
				{
					get
					{
						if (Parent == null) return null;
						return Parent.Grid;
					}
				}

				/// <summary>
				/// Retrieves the right end of this column.
				/// </summary>
				public int Right
				{
					get { return Left + Width; }
				}

				/// <summary>
				/// Sets or gets the Width of this column.
				/// </summary>
				public int Width
				{
					get
					{
						// A column without an entry reports the current default width.
						if (m_Parent.m_colsWidth.ContainsKey(m_nColumn))
							return (int)m_Parent.m_colsWidth[m_nColumn];
						return m_Parent.DefaultColWidth;
					}
					set
					{
						// Setting the default width deletes the entry instead of storing it; any
						// change relayouts and raises ColWidthChanged.
						if (Width == value) return;
						m_Parent.m_colsWidth.Remove(m_nColumn);
						if (value != m_Parent.DefaultColWidth)
							m_Parent.m_colsWidth[m_nColumn] = value;
						m_Parent.UpdateView();
						m_Parent.OnColWidthChanged(this);
					}
				}

				/// <summary>
				/// Retrieves the left end of this column.
				/// </summary>
				public int Left
				{
					get
					{
						// Starts from column × default and swaps in each custom width to the left:
						// with default 50 and column 0 at 80, column 2's left edge is 100 - 50 +
						// 80 = 130.
						int m_nLeft = m_nColumn * m_Parent.DefaultColWidth;
						foreach (int m in m_Parent.m_colsWidth.Keys)
						{
							if (m < m_nColumn)
							{
								m_nLeft -= m_Parent.DefaultColWidth;
								m_nLeft += (int)m_Parent.m_colsWidth[m];
							}
						}
						return m_nLeft;
					}
				}

				/// <summary>
				/// The position of this column.
				/// </summary>
				public int Column
				{
					get { return m_nColumn; }
				}
			}

			private class ColInfoEnumerator : IEnumerator
			{
				private ColInfoCollection m_Parent;
				private int m_nPos = -1;
				public ColInfoEnumerator(ColInfoCollection parent) { m_Parent = parent; }
				public void Reset() { m_nPos = -1; }
				public Object Current { get { return m_Parent[m_nPos]; } }
				public bool MoveNext() { m_nPos++; return m_nPos < m_Parent.Count; }
			}

			/// <summary>
			/// Retrieves a <see cref="ColInfoCollection.ColInfo">ColInfo</see> at a specific index position.
			/// </summary>
			public ColInfo this[int nIndex]
			{
				get
				{
					// Only the upper bound is checked.
					if (nIndex >= Count)
						throw new ApplicationException("Out of bounds.");
					return new ColInfo(this) { m_nColumn = nIndex };
				}
			}

			/// <summary>
			/// Not supported.
			/// </summary>
			public virtual void CopyTo(Array array, int index)
			{
				throw new ApplicationException("Not Supported.");
			}

			/// <summary>
			/// Sets/Gets the number of columns on the grid.
			/// </summary>
			public int Count
			{
				get { return m_nCount; }
				set
				{
					// Same sequence as the row Count setter: drop an out-of-range focus, remove
					// custom widths beyond the new count, trim cells while the old count is
					// stored, then store the count and raise the events.
					if (m_nCount == value) return;

					int nOldCount = m_nCount;
					Point focusCell = m_Grid.m_ptFocusCell;
					if (focusCell != CellHash.NullPosition && focusCell.X >= value)
						m_Grid.m_ptFocusCell = CellHash.NullPosition;

					if (value == 0)
						OnClearing(new EventArgs());

					if (nOldCount > value)        // removing cols
					{
						for (int x = value; x < nOldCount; ++x)
							OnColumnRemoving(new ColumnEventArgs(x));
						ArrayList removeCol = new ArrayList();
						foreach (int x in m_colsWidth.Keys)
						{
							if (x >= value)
								removeCol.Add(x);
						}
						foreach (int x in removeCol)
						{
							m_colsWidth.Remove(x);
						}
					}
					else if (nOldCount < value)                      // adding cols
					{
						for (int x = nOldCount; x < value; ++x)
							OnColumnAdding(new ColumnEventArgs(x));
					}
					// RedimCellMatrix needs Columns.Count to still hold the old size, so this runs
					// before m_nCount is updated.
					m_Grid.RedimCellMatrix(m_Grid.Rows.Count, value);
					m_nCount = value;

					for (int x = nOldCount; x < value; ++x)
						OnColumnAdded(new ColumnEventArgs(x));
					for (int x = value; x < nOldCount; ++x)
						OnColumnRemoved(new ColumnEventArgs(x));

					if (value == 0)
						OnCleared(new EventArgs());

					UpdateView();
				}
			}

			/// <summary>
			/// Retrieves whether this collection is synchronized or not.
			/// </summary>
			public bool IsSynchronized
			{
				get { return false; }
			}

			/// <summary>
			/// Unused.
			/// </summary>
			public Object SyncRoot
			{
				get { return null; }
			}

			/// <summary>
			/// Clone this enumerator interface on first level creation.
			/// </summary>
			public virtual IEnumerator GetEnumerator()
			{
				return new ColInfoEnumerator(this);
			}

			/// <summary>
			/// Sets or gets the number of Columns that won't resize when the content of the grid changes.
			/// </summary>
			public int FixedColumns
			{
				get { return m_nFixedColumns; }
				set
				{
					if (m_nFixedColumns == value) return;
					m_nFixedColumns = value;
					UpdateView();
				}
			}

			/// <summary>
			/// The grid that holds this Collection.
			/// </summary>
			public GridAbstract Grid
			{
				get { return m_Grid; }
			}


			/// <summary>
			/// Removes all columns.
			/// </summary>
			public void Clear()
			{
				Count = 0;
			}
			/// <summary>
			/// Adds a new column.
			/// </summary>
			public int Add()
			{
				return Add(DefaultColWidth, 1);
			}
			/// <summary>
			/// Adds a new column with the specified width.
			/// </summary>
			/// <param name="nWidth">Width of the columns.</param>
			public int Add(int nWidth)
			{
				return Add(nWidth, 1);
			}
			/// <summary>
			/// Adds multiple columns with the specified width.
			/// </summary>
			/// <param name="nWidth">Width of the columns.</param>
			/// <param name="nCount">Number of the columns to be added.</param>
			public int Add(int nWidth, int nCount)
			{
				// Appends nCount columns and returns the index of the first: with 4 columns,
				// Add(80, 2) creates columns 4 and 5 of width 80 and returns 4.
				int oldCount = m_nCount;
				for (int c = 0; c < nCount; c++)
				{
					OnColumnAdding(new ColumnEventArgs(oldCount + c));
				}
				if (nWidth != DefaultColWidth)
				{
					for (int c = 0; c < nCount; c++)
					{
						m_colsWidth[oldCount + c] = nWidth;
					}
				}
				m_nCount += nCount;
				for (int c = 0; c < nCount; c++)
				{
					OnColumnAdded(new ColumnEventArgs(oldCount + c));
				}
				UpdateView();
				return oldCount;
			}

			/// <summary>
			/// Use this method to add a column and set it contents.
			/// </summary>
			public int Add(params CellAbstract[] arrCells)
			{
				// The new column is filled through SetColumn.
				int nCol = Add();
				Grid.SetColumn(nCol, arrCells);
				return nCol;
			}

			/// <summary>
			/// Inserts a new column at a specified position.
			/// </summary>
			/// <param name="nColumnIndex">Zero-based column.</param>
			/// <param name="nWidth">The width of column.</param>
			public void Insert(int nColumnIndex, int nWidth)
			{
				Insert(nColumnIndex, nWidth, 1);
			}
			/// <summary>
			/// Inserts multiple columns at a specified position.
			/// </summary>
			/// <param name="nColumnIndex">Zero-based column.</param>
			/// <param name="nWidth">The width of columns.</param>
			/// <param name="nCount">The number of columns.</param>
			public void Insert(int nColumnIndex, int nWidth, int nCount)
			{
				// An index equal to Count is accepted here, which appends columns at the end.
				// Custom widths at or after the index shift right by nCount.
				if (nColumnIndex < 0 || nColumnIndex > Count) throw new ApplicationException("Outside of bounds");
				for (int c = 0; c < nCount; c++)
				{
					OnColumnAdding(new ColumnEventArgs(nColumnIndex + c));
				}
				if (m_colsWidth.Count != 0)
				{
					ArrayList keys = new ArrayList();
					ArrayList vals = new ArrayList();
					foreach (int key in m_colsWidth.Keys)
					{
						if (key >= nColumnIndex)
						{
							keys.Add(key);
							vals.Add(m_colsWidth[key]);
						}
					}
					foreach (int key in keys)
						m_colsWidth.Remove(key);
					for (int i = 0; i < keys.Count; i++)
					{
						m_colsWidth[(int)keys[i] + nCount] = vals[i];
					}
				}
				if (nWidth != DefaultColWidth)
				{
					for (int c = 0; c < nCount; c++)
					{
						m_colsWidth[nColumnIndex + c] = nWidth;
					}
				}
				// The count grows before OnInsertColumns, which uses the new count to shift cells
				// right.
				m_nCount += nCount;
				Grid.OnInsertColumns(nColumnIndex, nCount);
				for (int c = 0; c < nCount; c++)
				{
					OnColumnAdded(new ColumnEventArgs(nColumnIndex + c));
				}
				UpdateView();
			}

			/// <summary>
			/// Inserts a new column and set it contents at a determinated position.
			/// </summary>
			/// <param name="nColumn">Column Position.</param>
			/// <param name="arrCells">Cell that will be inserted on the column.</param>
			public void Insert(int nColumn, params CellAbstract[] arrCells)
			{
				Insert(nColumn, DefaultColWidth);
				Grid.SetColumn(nColumn, arrCells);
			}

			/// <summary>
			/// Removes a column at a specified position.
			/// </summary>
			/// <param name="nColumnIndex">Zero-based column.</param>
			public void Remove(int nColumnIndex)
			{
				Remove(nColumnIndex, 1);
			}
			/// <summary>
			/// Removes a specified number of columns at a specified position.
			/// </summary>
			/// <param name="nColumnIndex">Zero-based column.</param>
			/// <param name="nCount">The number of columns to be removed.</param>
			public void Remove(int nColumnIndex, int nCount)
			{
				// Custom widths inside the removed block are dropped and later ones shift left by
				// nCount, as in the row version.
				if (nColumnIndex < 0 || nColumnIndex + nCount > Count)
					throw new ApplicationException("Outside of bounds");
				for (int c = 0; c < nCount; c++)
				{
					OnColumnRemoving(new ColumnEventArgs(nColumnIndex + c));
				}
				if (m_colsWidth.Count != 0)
				{
					ArrayList keys = new ArrayList();
					ArrayList vals = new ArrayList();
					foreach (int key in m_colsWidth.Keys)
					{
						if (key >= nColumnIndex)
						{
							keys.Add(key);
							vals.Add(m_colsWidth[key]);
						}
					}
					foreach (int key in keys)
						m_colsWidth.Remove(key);
					for (int i = 0; i < keys.Count; i++)
					{
						if ((int)keys[i] >= nColumnIndex + nCount)
							m_colsWidth[(int)keys[i] - nCount] = vals[i];
					}
				}
				// Cells shift while the old count is still stored; the count is reduced
				// afterwards.
				Grid.OnRemoveColumns(nColumnIndex, nCount);
				m_nCount -= nCount;
				for (int c = 0; c < nCount; c++)
				{
					OnColumnRemoved(new ColumnEventArgs(nColumnIndex + c));
				}
				UpdateView();
			}

			/// <summary>
			/// Moves a column from an specified position to another.
			/// </summary>
			/// <param name="nFrom">Source position (Zero-based) of the column.</param>
			/// <param name="nTo">Destination position (Zero-based) for the column.</param>
			public void Move(int nFrom, int nTo)
			{
				Move(nFrom, nTo, 1);
			}

			/// <summary>
			/// Move multiple columns from an specified position to another.
			/// </summary>
			/// <param name="nFrom">Source position (Zero-based) of the column.</param>
			/// <param name="nTo">Destination position (Zero-based) for the column.</param>
			/// <param name="nCount">Number of columns to be moved.</param>
			public void Move(int nFrom, int nTo, int nCount)
			{
				// Only cells move; custom widths stay with their indices.
				Grid.MoveColumns(nFrom, nTo, nCount);
			}

			/// <summary>
			/// Call method <see cref="LargeHeaderScrolled.RecalcContainerLayout"/> and <see cref="Control.Invalidate()"/>.
			/// </summary>
			protected virtual void UpdateView()
			{
				// Layout is recomputed before repainting, so scroll ranges match the new column
				// sizes.
				if (Grid != null)
				{
					Grid.RecalcContainerLayout();
					Grid.Invalidate();
				}
			}

			/// <summary>
			/// Event fired when a new column is added.
			/// </summary>
			public event ColumnEventHandler ColumnAdded;
			/// <summary>
			/// This method fires the ColumnAdded event.
			/// </summary>
			/// <param name="e">The arguments for the ColumnAdded event.</param>
			protected virtual void OnColumnAdded(ColumnEventArgs e)
			{
				if (ColumnAdded != null)
					ColumnAdded(this, e);
			}
			/// <summary>
			/// Fired when a column is just about to be added.
			/// </summary>
			public event ColumnEventHandler ColumnAdding;
			/// <summary>
			/// This method fires the ColumnAdding event.
			/// </summary>
			/// <param name="e">The arguments for the ColumnAdding event.</param>
			protected virtual void OnColumnAdding(ColumnEventArgs e)
			{
				if (ColumnAdding != null)
					ColumnAdding(this, e);
			}
			/// <summary>
			/// Event fired when a column is removed.
			/// </summary>
			public event ColumnEventHandler ColumnRemoved;
			/// <summary>
			/// This method fires the ColumnRemoved event.
			/// </summary>
			/// <param name="e">The arguments for the ColumnRemoved event.</param>
			protected virtual void OnColumnRemoved(ColumnEventArgs e)
			{
				if (ColumnRemoved != null)
					ColumnRemoved(this, e);
			}
			/// <summary>
			/// Fired when a column is about to be removed.
			/// </summary>
			public event ColumnEventHandler ColumnRemoving;
			/// <summary>
			/// This method fires the ColumnRemoving event.
			/// </summary>
			/// <param name="e">The arguments for the ColumnRemoving event.</param>
			protected virtual void OnColumnRemoving(ColumnEventArgs e)
			{
				if (ColumnRemoving != null)
					ColumnRemoving(this, e);
			}
			/// <summary>
			/// Event fired when the entire collection has in some way been changed.
			/// </summary>
			public event EventHandler Cleared;
			/// <summary>
			/// This method fires the Cleared event.
			/// </summary>
			/// <param name="e">The arguments for the Cleared event.</param>
			protected virtual void OnCleared(EventArgs e)
			{
				if (Cleared != null)
					Cleared(this, e);
			}
			/// <summary>
			/// Event fired just before the collection is cleared.
			/// </summary>
			public event EventHandler Clearing;
			/// <summary>
			/// This method fires the Clearing event.
			/// </summary>
			/// <param name="e">The arguments for the Clearing event.</param>
			protected virtual void OnClearing(EventArgs e)
			{
				if (Clearing != null)
					Clearing(this, e);
			}
			/// <summary>
			/// Event handler.
			/// </summary>
			public event ColWidthChanged ColWidthChanged;
			/// <summary>
			/// Call on change cols width.
			/// </summary>
			/// <param name="colInfo"></param>
			protected virtual void OnColWidthChanged(ColInfo colInfo)
			{
				if (this.ColWidthChanged != null)
					this.ColWidthChanged(colInfo);
			}


		}
		#endregion
	}
}
