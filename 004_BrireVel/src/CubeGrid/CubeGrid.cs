/*
 * Shows a multi-dimensional cube as a pivot grid by splitting the cube's dimensions into an
 * ordered row list and an ordered column list. Every count, span, title and cube address is
 * derived from those two lists by mixed-radix arithmetic, with the last dimension in each list
 * varying fastest. Whenever the lists change (SetDims, PrimaryInit or a finished drag), InitGrid
 * resizes the base grid and clears the cell cache. GetCell then builds header cells lazily and
 * caches them, while data cells come from one shared instance that is rebound for each request.
 * The mouse overrides drive a drag sequence (BeginDrag, DragCell, DropCell) that moves a dimension
 * within an axis or between the two axes.
 */
namespace BrireVel.CubeGrid
{

  ///////////////////////////////////////////
  /// <summary>Implements a grid control for diplaying data from a cube</summary>
  ///

  public class CubeGrid : GridAbstract
  {
    /// <summary>
    /// Starts with an empty FrontCube. The drag cursor is static and is loaded from the embedded
    /// resource only while it is still null. A failed load is swallowed and leaves it null, and the
    /// drag code then skips its cursor changes.
    /// </summary>
    public CubeGrid()
    {
      _Cube = new BrireVel.Cube.FrontCube();
      try
      {
        if (m_crDragDrop == null)
        {
          m_crDragDrop = new System.Windows.Forms.Cursor(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("BrireVel.DragDropCursor.cur"));
        }
      }
      catch{}
    }

    #region Cube

    public BrireVel.Cube.FrontCube Cube
    {
      get { return _Cube; }
      // Assigning a cube discards the previous layout: PrimaryInit with no names splits the new
      // cube's dimensions by the default rule and resets the grid.
      set 
      {
        _Cube = value;
        PrimaryInit();
      }
    }

    /// <summary>
    /// There is one header row per column dimension, plus one more row for the row-dimension
    /// headers when any row dimensions exist. Example: 2 column dimensions and 3 row dimensions
    /// give 3 fixed rows.
    /// </summary>
    public int FixedRowsCount
    {
      get
      {
        return
          (_arrDimRows.Count > 0)
          ? (_arrDimCols.Count + 1)
          : _arrDimCols.Count;
      }
    }

    /// <summary>
    /// There is one fixed column per row dimension. With no row dimensions a single column is still
    /// kept to hold the column-dimension header cells.
    /// </summary>
    public int FixedColumnsCount
    {
      get
      {
        return
          (_arrDimRows.Count > 0)
          ? (_arrDimRows.Count)
          : 1;
      }
    }

    /// <summary>
    /// Returns the product of the member counts of the row dimensions, so counts 2 and 3 give 6
    /// rows. With no row dimensions but some column dimensions it returns 1, so the columns still
    /// get one row of values. With no dimensions at all it returns 0.
    /// </summary>
    public int DataRowsCount
    {
      get
      {
        if (_arrDimRows.Count == 0 && _arrDimCols.Count != 0)
        {
          return 1;
        }
        int nRow = 0;
        for (int i = _arrDimRows.Count - 1; i >= 0; i --)
        {
          BrireVel.Cube.FrontDimension dim = _arrDimRows[i] as BrireVel.Cube.FrontDimension;
          if (nRow == 0)
          {
            nRow = dim.Count;
          }
          else
          {
            nRow *= dim.Count;
          }
        }
        return nRow;
      }
    }

    /// <summary>
    /// Uses the same product over the column dimensions. With no column dimensions but some row
    /// dimensions it returns one data column, so each row still has a value cell.
    /// </summary>
    public int DataColumnsCount
    {
      get
      {
        int nCol = 0;
        for (int i = _arrDimCols.Count - 1; i >= 0; i --)
        {
          BrireVel.Cube.FrontDimension dim = _arrDimCols[i] as BrireVel.Cube.FrontDimension;
          if (nCol == 0)
          {
            nCol = dim.Count;
          }
          else
          {
            nCol *= dim.Count;
          }
        }
        if (nCol == 0 && _arrDimRows.Count > 0)
        {
          return 1;
        }
        return nCol;
      }
    }

    #endregion

    #region methods for create implict data cell
    public event FormatDataValueEvent FormatDataValue;

    public delegate string FormatDataValueEvent(object sender, object value);
    /// <summary>
    /// Returns the handler's string, or null when no handler is attached. With several handlers
    /// attached, the result of the last one invoked is returned, as for any multicast delegate.
    /// </summary>
    public virtual string OnFormatDataValue(object value)
    {
      if (FormatDataValue != null)
        return FormatDataValue(this, value);
      else
        return null;
    }

    /// <summary>
    /// Reloads the cube while keeping the current layout. The dimension names on each axis are
    /// captured first, because PrimaryInit clears both lists. They are reapplied by name
    /// afterwards, so vanished dimensions drop out and new ones are distributed.
    /// </summary>
    public void RefreshData()
    {
      _dictCells.Clear();
      if (_Cube != null)
      {
        // When both axes are empty, both arrays stay null, so the later PrimaryInit falls back to
        // the default split instead of restoring an empty layout.
        string[] strDimRows = 
          (_arrDimRows.Count != 0 || _arrDimCols.Count != 0) ? new string[_arrDimRows.Count] : null;
        string[] strDimCols =
          (_arrDimRows.Count != 0 || _arrDimCols.Count != 0) ? new string[_arrDimCols.Count] : null;
        if (strDimRows != null)
        {
          for (int i = 0; i < strDimRows.Length; i ++)
          {
            strDimRows[i] = (_arrDimRows[i] as BrireVel.Cube.FrontDimension).Name;
          }
        }
        if (strDimCols != null)
        {
          for (int i = 0; i < strDimCols.Length; i ++)
          {
            strDimCols[i] = (_arrDimCols[i] as BrireVel.Cube.FrontDimension).Name;
          }
        }

        // The cube is detached and the grid emptied before Refresh runs, so during Refresh the
        // grid has no rows, columns or dimension lists to read from it.
        BrireVel.Cube.FrontCube cube = _Cube;
        _Cube = null;
        PrimaryInit();
        try
        {
          cube.Refresh();
        }
        catch
        {
          // On failure the control is left with no cube and an empty grid, and the exception
          // propagates to the caller.
          PrimaryInit();
          Invalidate();
          throw;
        }
        _Cube = cube;

        PrimaryInit(strDimRows, strDimCols);
        Invalidate();
      }
    }

    /// <summary>
    /// Converts a grid position into one index per cube dimension, stored at FrontDimension.Index.
    /// The data row offset is decomposed from the last row dimension to the first, and the column
    /// offset the same way. Example: with row dimensions A(2) and B(3), offset 4 gives B 4%3=1 with
    /// remainder 1, then A 1%2=1. A loop stops once its remainder is 0, because the remaining
    /// entries were already zeroed. Dimensions on neither axis stay at index 0. Returns null for
    /// fixed cells or when there is no cube.
    /// </summary>
    protected internal object[] CubeAddressForACell(int nRow, int nCol)
    {
      if (_Cube == null) return null;
      nRow -= this.FixedRowsCount;
      nCol -= this.FixedColumnsCount;
      if (nRow < 0 || nCol < 0) return null;
      // The address array is reused and is only reallocated when the dimension count changes. Each
      // call overwrites the previous result, so callers must use it before asking about another
      // cell.
      if (_cubeAddr == null || _cubeAddr.Length != _Cube.Dimensions.Count)
      {
        _cubeAddr = new object[_Cube.Dimensions.Count];
      }
      for (int i = _cubeAddr.Length - 1; i >= 0; i --)
      {
        _cubeAddr[i] = 0;
      }
      for (int i = _arrDimRows.Count - 1; i >= 0 && nRow != 0; i --)
      {
        BrireVel.Cube.FrontDimension dim = _arrDimRows[i] as BrireVel.Cube.FrontDimension;
        int nIdx = nRow % dim.Count;
        _cubeAddr[dim.Index] = nIdx;
        nRow /= dim.Count;
      }
      for (int i = _arrDimCols.Count - 1; i >= 0 && nCol != 0; i --)
      {
        BrireVel.Cube.FrontDimension dim = _arrDimCols[i] as BrireVel.Cube.FrontDimension;
        int nIdx = nCol % dim.Count;
        _cubeAddr[dim.Index] = nIdx;
        nCol /= dim.Count;
      }
      return _cubeAddr;
    }

    /// <summary>
    /// Returns the cube value at the computed address, or null for header positions or when there
    /// is no cube.
    /// </summary>
    protected internal object CubeValueForACell(int nRow, int nCol)
    {
      object[] addr = CubeAddressForACell(nRow, nCol);
      if (addr == null) return null;
      return Cube.Values[addr];
    }

    /// <summary>
    /// Maps a cell in the fixed top-left area to the dimension whose header it shows. In the last
    /// fixed column above the last fixed row, the row index is the position in the column list. In
    /// the last fixed row, the column index is the position in the row list. With no row
    /// dimensions, every row in that area is a column header. Other positions return null.
    /// </summary>
    protected internal BrireVel.Cube.FrontDimension CubeDimForACell(int nRow, int nCol)
    {
      if (nCol < FixedColumnsCount && nRow < FixedRowsCount)
      {
        if ((nCol == FixedColumnsCount - 1 && nRow < FixedRowsCount - 1) || _arrDimRows.Count == 0)
        {
          if (nRow < _arrDimCols.Count)
          {
            return _arrDimCols[nRow] as BrireVel.Cube.FrontDimension;
          }
        }
        else if (nRow == FixedRowsCount - 1)
        {
          return _arrDimRows[nCol] as BrireVel.Cube.FrontDimension;
        }
      }
      return null;
    }

    /// <summary>
    /// Returns the number of rows one member title covers in left header column nCol: the product
    /// of the counts of all row dimensions after it. Example: with row dimensions A(2) and B(3),
    /// column 0 spans 3 rows and column 1 spans 1. Positions right of the fixed columns give 1.
    /// </summary>
    protected internal int SpanRowsForDim(int nRow, int nCol)
    {
      if (nCol < FixedColumnsCount)
      {
        int nSpan = 1;
        for (int i = _arrDimRows.Count - 1; i > nCol; i --)
        {
          nSpan *= (_arrDimRows[i] as BrireVel.Cube.FrontDimension).Count;
        }
        return nSpan;
      }
      return 1;
    }

    /// <summary>
    /// Returns the number of columns one title covers in header row nRow: the product of the counts
    /// of the column dimensions listed after it.
    /// </summary>
    protected internal int SpanColsForDim(int nRow, int nCol)
    {
      if (nRow < FixedRowsCount)
      {
        int nSpan = 1;
        for (int i = _arrDimCols.Count - 1; i > nRow; i --)
        {
          nSpan *= (_arrDimCols[i] as BrireVel.Cube.FrontDimension).Count;
        }
        return nSpan;
      }
      return 1;
    }

    /// <summary>
    /// Returns the member name shown by a title cell. For a left header the data row offset is
    /// divided by the span and reduced modulo the count. With A(2), B(3) and offset 4, column 0
    /// gives (4/3)%2=1 and column 1 gives (4/1)%3=1, matching CubeAddressForACell. Top headers work
    /// the same way on the column offset. The result is null outside these areas or for a dimension
    /// with no members.
    /// </summary>
    protected internal string GetDimTitleForACell(int nRow, int nCol)
    {
      if (nCol < FixedColumnsCount && nRow >= FixedRowsCount)
      {
        if (nCol < _arrDimRows.Count)
        {
          BrireVel.Cube.FrontDimension dim = _arrDimRows[nCol] as BrireVel.Cube.FrontDimension;
          int nSpan = SpanRowsForDim(nRow, nCol);
          nRow -= this.FixedRowsCount;
          int nIdx = 0;
          if (dim.Count > 0)
          {
            nIdx = (nRow / nSpan) % dim.Count;
          }
          if (dim.Count > nIdx)
            return dim[nIdx];
        }
      }
      else if (nRow < FixedRowsCount && nCol >= FixedColumnsCount && nRow < _arrDimCols.Count)
      {
        BrireVel.Cube.FrontDimension dim = _arrDimCols[nRow] as BrireVel.Cube.FrontDimension;
        int nSpan = SpanColsForDim(nRow, nCol);
        nCol -= this.FixedColumnsCount;
        int nIdx = 0;
        if (dim.Count > 0)
        {
          nIdx = (nCol / nSpan) % dim.Count;
        }
        if (dim.Count > nIdx)
          return dim[nIdx];
      }
      return null;
    }
    #endregion

    #region changing the dims
    /// <summary>
    /// Returns the live internal list, not a copy, so changes to it alter what the count and span
    /// members compute.
    /// </summary>
    public System.Collections.Generic.List<BrireVel.Cube.FrontDimension> DimRows{
      get{ return _arrDimRows; }
    }    
    
    public System.Collections.Generic.List<BrireVel.Cube.FrontDimension> DimColumns{
      get{ return _arrDimCols; }
    }

    /// <summary>
    /// Checks that every entry belongs to the current cube, which must be set, then stores both
    /// lists as given without copying them. The caller's list objects become the grid's own, and a
    /// later PrimaryInit clears them. A dimension in neither list is held at index 0 in every cell
    /// address.
    /// </summary>
    public void SetDims(System.Collections.Generic.List<BrireVel.Cube.FrontDimension> listDimRows, System.Collections.Generic.List<BrireVel.Cube.FrontDimension> listDimCols)
    {
      for (int i = 0; i < listDimRows.Count; i ++)
      {
        if (_Cube.Dimensions.IndexOf(listDimRows[i]) < 0)
          throw new System.ApplicationException("Unknown cube dimesion!");
      }
      for (int i = 0; i < listDimCols.Count; i ++)
      {
        if (_Cube.Dimensions.IndexOf(listDimCols[i]) < 0)
          throw new System.ApplicationException("Unknown cube dimesion!");
      }
      _arrDimRows = listDimRows;
      _arrDimCols = listDimCols;
      InitGrid();
    }

    /// <summary>
    /// Uses the given row list and rebuilds the column list from every other cube dimension, in
    /// cube order.
    /// </summary>
    public void SetDimRows(System.Collections.Generic.List<BrireVel.Cube.FrontDimension> listDimRows)
    {
      for (int i = 0; i < listDimRows.Count; i ++)
      {
        if (_Cube.Dimensions.IndexOf(listDimRows[i]) < 0)
          throw new System.ApplicationException("Unknown cube dimesion!");
      }

      System.Collections.Generic.List<BrireVel.Cube.FrontDimension> listDimCols = new System.Collections.Generic.List<BrireVel.Cube.FrontDimension>();
      for (int i = 0; i < _Cube.Dimensions.Count; i ++)
      {
        if (listDimRows.IndexOf(_Cube.Dimensions[i]) < 0)
          listDimCols.Add(_Cube.Dimensions[i]);
      }
      _arrDimRows = listDimRows;
      _arrDimCols = listDimCols;
      InitGrid();
    }

    /// <summary>
    /// Mirrors SetDimRows: the column list is given, and the row list becomes the remaining cube
    /// dimensions in cube order.
    /// </summary>
    public void SetDimCols(System.Collections.Generic.List<BrireVel.Cube.FrontDimension> listDimCols)
    {
      for (int i = 0; i < listDimCols.Count; i ++)
      {
        if (_Cube.Dimensions.IndexOf(listDimCols[i]) < 0)
          throw new System.ApplicationException("Unknown cube dimesion!");
      }

      System.Collections.Generic.List<BrireVel.Cube.FrontDimension> listDimRows = new System.Collections.Generic.List<BrireVel.Cube.FrontDimension>();
      for (int i = 0; i < _Cube.Dimensions.Count; i ++)
      {
        if (listDimCols.IndexOf(_Cube.Dimensions[i]) < 0)
          listDimRows.Add(_Cube.Dimensions[i]);
      }
      _arrDimCols = listDimCols;
      _arrDimRows = listDimRows;
      InitGrid();
    }

    protected virtual void PrimaryInit()
    {
      PrimaryInit(null, null);
    }

    /// <summary>
    /// Rebuilds both lists. Without names, the first Count/2 cube dimensions become columns and the
    /// rest rows, so 5 dimensions give 2 column and 3 row dimensions, and 1 dimension gives one row
    /// dimension. With names, each name is placed back on its old axis. Leftover dimensions then
    /// fill an empty row axis first, then an empty column axis, and after that alternate between
    /// rows and columns.
    /// </summary>
    protected virtual void PrimaryInit(string[] dimRows, string[] dimCols)
    {
      _dictCells.Clear();
      _arrDimRows.Clear();
      _arrDimCols.Clear();
      if (_Cube != null)
      {
        if (dimRows == null && dimCols == null)
        {
          int nDimCol = _Cube.Dimensions.Count / 2;
          for (int i = 0; i < _Cube.Dimensions.Count; i ++)
          {
            if (i < nDimCol)
            {
              _arrDimCols.Add(_Cube.Dimensions[i]);
            }
            else
            {
              _arrDimRows.Add(_Cube.Dimensions[i]);
            }
          }
        }
        else
        {
          System.Collections.Generic.Dictionary<string, bool> cachedDim = new System.Collections.Generic.Dictionary<string, bool>();
          if (dimRows != null)
          {
            for (int i = 0; i < dimRows.Length; i ++)
            {
              // A name whose lookup throws is skipped, so a dimension no longer in the cube drops
              // out of the layout.
              try
              {
                _arrDimRows.Add(_Cube.Dimensions[dimRows[i]]);
                cachedDim[dimRows[i]] = true;
              }
              catch
              { }
            }
          }
          if (dimCols != null)
          {
            for (int i = 0; i < dimCols.Length; i ++)
            {
              try
              {
                _arrDimCols.Add(_Cube.Dimensions[dimCols[i]]);
                cachedDim[dimCols[i]] = true;
              }
              catch
              { }
            }
          }

          // m counts only the alternating placements, so once both axes are non-empty the
          // alternation starts with rows.
          int m = 0;
          for (int i = 0; i < _Cube.Dimensions.Count; i ++)
          {
            if (!cachedDim.ContainsKey(_Cube.Dimensions[i].Name))
            {
              if (_arrDimRows.Count == 0)
              {
                _arrDimRows.Add(_Cube.Dimensions[i]);
              }
              else if (_arrDimCols.Count == 0)
              {
                _arrDimCols.Add(_Cube.Dimensions[i]);
              }
              else if (m % 2 == 0)
              {
                _arrDimRows.Add(_Cube.Dimensions[i]);
                m ++;
              }
              else
              {
                _arrDimCols.Add(_Cube.Dimensions[i]);
                m ++;
              }
            }
          }
        }
      }
      InitGrid();
    }
    #endregion

    /// <summary>
    /// Resets scrolling and clears the cell cache, because cached header cells hold spans and
    /// titles computed for the old layout. It then sizes the base grid. Example: row dimensions
    /// A(2) and B(3) with column dimension C(4) give 2 fixed rows, 2 fixed columns, 8 rows and 6
    /// columns.
    /// </summary>
    protected virtual void InitGrid()
    {
      ScrolledContainer.ScrollPosition = new System.Drawing.Point(0, 0);
      RealLocation = new System.Drawing.Point(0, 0);
      _dictCells.Clear();
      int nRows = FixedRowsCount, nCols = FixedColumnsCount;
      int nDataRows = DataRowsCount, nataCols = DataColumnsCount;
      Rows.FixedRows = nRows;
      Columns.FixedColumns = nCols;
      Rows.Count = nDataRows + nRows;
      Columns.Count = nataCols + nCols;
      Invalidate();
    }

    #region cell cache and CreateCell override
    // Ulong key for cell hash Dict
    private ulong MakeCellKey(int row, int col)
    {
      // The row goes in the high 32 bits and the column in the low 32, so row 2 and column 5 give
      // 0x0000000200000005. Casting through uint keeps a negative value from sign-extending into
      // the other half.
      return (((ulong)((uint)row) << 32) | (uint)col);
    }

    private CellAbstract GetCellFromCache(int row, int col)
    {
      CellAbstract cell = null;
      if (!_dictCells.TryGetValue(MakeCellKey(row, col), out cell))
        return null;
      return cell;
    }

    /// <summary>
    /// Picks the cell for a position in a fixed order: the shared corner cell, the shared empty
    /// cell, a cached header, a new DimensionCell or CubeTitleCell (cached), the shared data cell,
    /// and finally the shared empty cell. Shared instances are rebound on every call, so such a
    /// result is only valid until the next GetCell. Null is returned for title positions that are
    /// not the first of their span.
    /// </summary>
    protected override CellAbstract GetCell(int row, int col)
    {
      int nFixedRows = Rows.FixedRows;
      int nFixedCols = Columns.FixedColumns;
      if (nFixedRows > 1 && nFixedCols > 1 && row == 0 && col == 0)//创建左上角固定格;
      {
        _cellTopLeft.Bind(this, row, col);
        return _cellTopLeft;
      }
      // With no row dimensions, the first data row still has one fixed column, and that column has
      // no title to show.
      if (_arrDimRows.Count == 0 && row == nFixedRows && col == 0)
      {
        _cellEmpty.Bind(this, row, col);
        return _cellEmpty;
      }
      CellAbstract cell = GetCellFromCache(row, col);
      if (cell != null)
        return cell;

      // The last fixed row holds one header per row dimension, in list order.
      if (row == (nFixedRows - 1) && col < nFixedCols)
      {
        DimensionCell dimcell = new DimensionCell(this, row, col);
        _dictCells[MakeCellKey(row, col)] = dimcell;
        return dimcell;
      }
      // Column-dimension headers sit in the last fixed column, one per header row. With no row
      // dimensions the last fixed row is also a column header.
      if (row < (nFixedRows - 1) 
        || (row == (nFixedRows - 1) && _arrDimRows.Count == 0))
      {
        if (col == (nFixedCols - 1))
        {
          DimensionCell dimcell = new DimensionCell(this, row, col);
          _dictCells[MakeCellKey(row, col)] = dimcell;
          return dimcell;
        }
      }

      // Only the first row of each span gets a title cell. For A(2), B(3), column 0 creates titles
      // at data offsets 0 and 3 only.
      if (col < nFixedCols)//左侧固定列
      {
        int nCurRow = row - this.FixedRowsCount;
        int nSpanRows = SpanRowsForDim(row, col);
        if (nSpanRows == 0) return null;//纬度轴为空
        if ((nCurRow % nSpanRows) == 0)
        {
          CubeTitleCell newcell = new CubeTitleCell(this, row, col);
          _dictCells[MakeCellKey(row, col)] = newcell;
          return newcell;
        }
        return null;
      }
      // Top title cells follow the same first-of-span rule along the columns.
      if (row < (nFixedRows - 1) 
        || (_arrDimRows.Count == 0 && row == (nFixedRows - 1)))//上方固定行
      {
        int nCurCol = col - this.FixedColumnsCount;
        int nSpanCols = SpanColsForDim(row, col);
        if (nSpanCols == 0) return null;//纬度轴为空
        if ((nCurCol % nSpanCols) == 0)
        {
          CubeTitleCell newcell = new CubeTitleCell(this, row, col);
          _dictCells[MakeCellKey(row, col)] = newcell;
          return newcell;
        }
        return null;
      }
      // Data cells are never cached, so the cache only ever holds header cells.
      if (row >= this.Rows.FixedRows && col >= this.Columns.FixedColumns) //可滚动区域
      {
        _cellData.Bind(this, row, col);
        return _cellData;
      }

      _cellEmpty.Bind(this, row, col);
      return _cellEmpty;
    }
    #endregion

    #region Cell drag and drop method
    #region DragDrop member vars and property
    /// <summary>
    /// Holds the header where the current drag started, or CellHash.NullPosition when no drag is in
    /// progress.
    /// </summary>
    public System.Drawing.Point CellDrag
    {
      get { return m_ptCellDrag; }
    }
    public System.Drawing.Point CellDrop
    {
      get { return m_ptCellDrop; }
    }

    /// <summary>
    /// Says which side of the drop header the dragged dimension is inserted on. DragCell chooses it
    /// from which half of the target cell holds the mouse.
    /// </summary>
    public enum DragDropToEnum
    { 
      None      = 0x00,
      Before    = 0x01,
      After     = 0x02,
    }
    public DragDropToEnum DragDropTo
    {
      get { return m_nDragDropTo; }
    }

    public bool IsInDragTitleCell
    {
      get { return m_ptCellDrag != CellHash.NullPosition; }
    }
    #endregion

    void InvalidateDims()
    {
      // Repaints from the control's origin to the bottom-right of the cell covering the last fixed
      // row and column, which is the whole area of dimension headers and titles above and left of
      // the data.
      System.Drawing.Rectangle rc = CellThatSpansLocation
        (Rows.FixedRows - 1, Columns.FixedColumns - 1)
        .DisplayRectangle;
      rc = new System.Drawing.Rectangle(0, 0, rc.Right, rc.Bottom);
      Invalidate(rc);
    }

    //开始拖动判断
    protected bool BeginDrag(System.Windows.Forms.MouseEventArgs e)
    {
      // A drag may begin only on a DimensionCell. OnMouseDown stores the result as
      // m_bDragDropPermit, which gates DragCell.
      System.Drawing.Point pt = new System.Drawing.Point(e.X, e.Y);
      System.Drawing.Point cell = this.PointToCell(pt);
      if (cell == CellHash.NullPosition)
      {
        return false;
      }

      if (this[cell] is DimensionCell)
      {
        return true;
      }
      return false;
    }

    //拖动期间的具体响应
    protected bool DragCell(System.Windows.Forms.MouseEventArgs e)
    {
      // Runs on every left-button move. The first permitted call records the header under the
      // mouse as the drag origin. Later calls track the drop target and side, repaint when either
      // changes, capture the mouse and show the drag cursor. Returning false lets OnMouseMove pass
      // the move to the base grid, but only when no header drag is under way.
      try
      {
        System.Drawing.Point pt = new System.Drawing.Point(e.X, e.Y);
        System.Drawing.Point cell = this.PointToCell(pt);
        if (cell == CellHash.NullPosition)
        {
          if (m_crDragDrop != null)
          {
            this.Cursor = System.Windows.Forms.Cursors.No;
          }
          return false;
        }

        if (!(this[cell] is DimensionCell))
        {
          if (m_crDragDrop != null)
          {
            this.Cursor = System.Windows.Forms.Cursors.No;
          }
          return false;
        }

        bool bExtendCalc = false;

        //unhilite old
        if (m_ptCellDrag != CellHash.NullPosition)
        {
          // Any previous drop target is cleared and repainted on each move over a header. The
          // target is set again below if the mouse is on a different header.
          bool bUnhilite = m_ptCellDrop != CellHash.NullPosition;
          System.Drawing.Point ptOldCellDrop = m_ptCellDrop;
          m_ptCellDrop = CellHash.NullPosition;
          if (bUnhilite && ptOldCellDrop != CellHash.NullPosition)
          {
            this[ptOldCellDrop].Invalidate();
          }
        }

        if (!m_bDragDropPermit)
        { 
          return false;
        }

        //是否正式开始拖
        bExtendCalc = false;
        // On the first tracked move the origin is recorded. The drag is refused when the axis of
        // that header has no rows or columns at all.
        if (m_ptCellDrag == CellHash.NullPosition)
        {
          m_ptCellDrag = cell;
          if ((((this[cell] as DimensionCell).IsRowBased) ? Rows.Count : Columns.Count) < 1)
          {
            m_bDragDropPermit = false;
            return false;
          }
        }
        else if (m_ptCellDrop != cell)
        {
          // Moving onto a different header makes it the drop target and forces a repaint.
          m_ptCellDrop = cell;
          bExtendCalc = true;
        }

        // Hovering back over the origin header means there is no drop target.
        if (m_ptCellDrag == m_ptCellDrop)
        {
          m_ptCellDrop = CellHash.NullPosition;
        }
        //hilite new
        System.Drawing.Rectangle rcDisplay = this[cell].DisplayRectangle;
        // For a cell whose IsRowBased is true the width is halved, otherwise the height, and a
        // point in the first half means Before. Example: in an 80-pixel-wide cell starting at x=0,
        // x=30 gives Before and x=50 gives After.
        if ((this[cell] as DimensionCell).IsRowBased)
        {
          rcDisplay.Width /= 2;
        }
        else
        {
          rcDisplay.Height /= 2;
        }
        DragDropToEnum nDragDropTo = 
          rcDisplay.Contains(pt) ? DragDropToEnum.Before : DragDropToEnum.After;

        //触发底色刷新
        if (!bExtendCalc)
          bExtendCalc = (nDragDropTo != m_nDragDropTo);
        m_nDragDropTo = nDragDropTo;
        if (bExtendCalc)
        {
          InvalidateDims();
        }
        // Capturing the mouse keeps move and up events arriving while the pointer is outside the
        // control.
        this.Capture = true;
        if (m_crDragDrop != null)
        {
          this.Cursor = m_crDragDrop;
        }
        return true;
      }
      catch (System.Exception err)
      {
        // Any failure is shown in a message box, and the move is reported as not handled.
        System.Windows.Forms.MessageBox.Show(this, err.Message, "Exception", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
      }
      return false;
    }

    //拖动索引维
    protected void DropCell(bool bCancel)
    {
      // Completes or cancels a drag. The drag state is copied and reset first, so every exit
      // leaves no capture, the default cursor and no active drag.
      try
      {
        System.Drawing.Point ptDrag = m_ptCellDrag;
        System.Drawing.Point ptDrop = m_ptCellDrop;
        DragDropToEnum nDragDropTo = m_nDragDropTo;

        this.Capture = false;
        this.Cursor = System.Windows.Forms.Cursors.Default;
        m_ptCellDrag = CellHash.NullPosition;
        m_ptCellDrop = CellHash.NullPosition;
        m_nDragDropTo = DragDropToEnum.None;
        m_bDragDropPermit = false;


        // A cancel, a drag that never started, or a release without a drop target only repaints
        // the headers.
        if (bCancel || ptDrag == CellHash.NullPosition || ptDrop == CellHash.NullPosition)
        {
          InvalidateDims();
          return;
        }

        BrireVel.Cube.FrontDimension dimDrag = (this[ptDrag] as DimensionCell).Dimension;
        BrireVel.Cube.FrontDimension dimDrop = (this[ptDrop] as DimensionCell).Dimension;
        if (dimDrag == dimDrop)
        {
          InvalidateDims();
          return;
        }

        // The dragged dimension leaves whichever axis holds it and is inserted before or after the
        // drop dimension on the drop dimension's axis. This lets a dimension move between axes.
        if (_arrDimRows.IndexOf(dimDrag) >= 0)
        {
          _arrDimRows.Remove(dimDrag);
        }
        else
        {
          _arrDimCols.Remove(dimDrag);
        }

        int nIndex = _arrDimRows.IndexOf(dimDrop);
        if (nIndex >= 0)
        {
          _arrDimRows.Insert((nDragDropTo == DragDropToEnum.After) ? nIndex + 1 : nIndex, dimDrag);
        }
        else
        {
          nIndex = _arrDimCols.IndexOf(dimDrop);
          if (nIndex >= 0)
          {
            _arrDimCols.Insert((nDragDropTo == DragDropToEnum.After) ? nIndex + 1 : nIndex, dimDrag);
          }
        }

        // Neither axis is left empty while the other has two or more dimensions: the last one
        // moves across. Example: rows [A,B] and columns [C]; dropping C before A gives rows
        // [C,A,B] and no columns, then B moves, leaving rows [C,A] and columns [B].
        if (_arrDimCols.Count == 0 && _arrDimRows.Count > 1)
        {
          _arrDimCols.Add(_arrDimRows[_arrDimRows.Count - 1]);
          _arrDimRows.RemoveAt(_arrDimRows.Count - 1);
        }
        else if (_arrDimRows.Count == 0 && _arrDimCols.Count > 1)
        {
          _arrDimRows.Add(_arrDimCols[_arrDimCols.Count - 1]);
          _arrDimCols.RemoveAt(_arrDimCols.Count - 1);
        }
        // The grid is resized and the cache cleared before listeners hear about the new layout.
        InitGrid();
        Invalidate();
        OnDragDropDimChanged(new System.EventArgs());
      }
      catch (System.Exception err)
      {
        System.Windows.Forms.MessageBox.Show(this, err.Message, "Exception", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
      }
    }

    public event System.EventHandler DragDropDimChanged;
    protected virtual void OnDragDropDimChanged(System.EventArgs e)
    {
      if (DragDropDimChanged != null)
        DragDropDimChanged(this, e);
    }
    #endregion

    #region Override mouse event
    /// <summary>
    /// A right click during a header drag cancels it. Otherwise each press decides whether a drag
    /// may start, then the base handles the press.
    /// </summary>
    protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
    {
      if ((e.Button & System.Windows.Forms.MouseButtons.Right) == System.Windows.Forms.MouseButtons.Right
        && this.IsInDragTitleCell)
      {
        DropCell(true);
        return;
      }
      m_bDragDropPermit = BeginDrag(e);
      base.OnMouseDown(e);
    }

    protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
    {
      // While the base grid reports a MouseDragCell, its own drag takes priority and the
      // header-drag logic is skipped. During a header drag the base never sees the moves.
      if (this.MouseDragCell != null)
      {
        base.OnMouseMove (e);
        return;
      }
      if ((e.Button & System.Windows.Forms.MouseButtons.Left) == System.Windows.Forms.MouseButtons.Left 
        && DragCell(e))
      {
        return;
      }
      if (!IsInDragTitleCell)
      {
        base.OnMouseMove(e);
      }
    }

    protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
    {
      if (this.MouseDragCell != null)
      {
        base.OnMouseUp (e);
        return;
      }
      // Releasing always ends the permit. If a header drag is active it is dropped, and the base
      // grid does not see the release.
      m_bDragDropPermit = false;
      if (IsInDragTitleCell)
      {
        DropCell(false);
        return;
      }
      base.OnMouseUp(e);
    }
    #endregion

    #region implement data cell owner draw
    public bool OwnerDrawn
    {
      get { return _bOwnerDrawn; }
      set
      {
        // Only an actual change repaints the whole control.
        if (_bOwnerDrawn != value)
        {
          _bOwnerDrawn = value;
          Invalidate();
        }
      }
    }
    
    public event CubeGridDataCellOwnerDraw DataCellOwnerDraw;

    protected virtual void OnDataCellOwnerDraw(CellAbstract cell, PaintEventArgsEx e, System.Drawing.Rectangle rcDisplay, System.Drawing.Color crText, System.Drawing.Font font)
    {
      if (DataCellOwnerDraw != null)
        DataCellOwnerDraw(this, cell, e, rcDisplay, crText, font);
    }

    /// <summary>
    /// Cells call this bridge to raise the public owner-draw event through the overridable
    /// OnDataCellOwnerDraw.
    /// </summary>
    internal void OnOwnerDraw(CellAbstract cell, PaintEventArgsEx e, System.Drawing.Rectangle rcDisplay, System.Drawing.Color crText, System.Drawing.Font font)
    {
      OnDataCellOwnerDraw(cell, e, rcDisplay, crText, font);
    }

    public event CubeGridDataCellDoubleClick DataCellDoubleClick;
    
    protected virtual void OnDataCellDoubleClick(CubeGridDataCellDoubleClickEventArgs ev)
    {
      if (DataCellDoubleClick != null)
        DataCellDoubleClick(this, ev);
    }

    internal void On_DataCellDoubleClick(CubeDataCell sender)
    {
      // Wraps the double-clicked data cell in event arguments for DataCellDoubleClick.
      this.OnDataCellDoubleClick(new CubeGridDataCellDoubleClickEventArgs(sender));
    }

    #endregion

    #region member vars
    private BrireVel.Cube.FrontCube _Cube;
    /// <summary>
    /// Static, so it is shared by all instances. While it is null, each new instance tries to load
    /// it again.
    /// </summary>
    private static System.Windows.Forms.Cursor m_crDragDrop;
    /// <summary>
    /// These are the ordered dimensions on each axis, with the last entry varying fastest across
    /// data rows or columns.
    /// </summary>
    protected internal System.Collections.Generic.List<BrireVel.Cube.FrontDimension> _arrDimRows = new System.Collections.Generic.List<BrireVel.Cube.FrontDimension>();
    protected internal System.Collections.Generic.List<BrireVel.Cube.FrontDimension> _arrDimCols = new System.Collections.Generic.List<BrireVel.Cube.FrontDimension>();
    /// <summary>
    /// Holds header cells keyed by MakeCellKey; InitGrid and PrimaryInit clear it whenever the
    /// layout changes.
    /// </summary>
    internal System.Collections.Generic.Dictionary<ulong, CellAbstract> _dictCells = new System.Collections.Generic.Dictionary<ulong, CellAbstract>();
    private object[] _cubeAddr;

    private DimensionCell _cellDim = new DimensionCell();
    /// <summary>
    /// GetCell rebinds these shared instances to the requested position instead of allocating a new
    /// cell for each request.
    /// </summary>
    private CubeDataCell _cellData = new CubeDataCell();
    private CubeTopLeftCell _cellTopLeft = new CubeTopLeftCell();
    private CubeTitleCell _cellTitle = new CubeTitleCell();
    private CubeCellEmpty _cellEmpty = new CubeCellEmpty();
    #endregion

    #region Member vars of drag
    /// <summary>
    /// Hold the drag origin and current drop target, both CellHash.NullPosition when unset.
    /// </summary>
    private System.Drawing.Point m_ptCellDrag = CellHash.NullPosition;
    private System.Drawing.Point m_ptCellDrop = CellHash.NullPosition;

    /// <summary>
    /// Set by OnMouseDown when the press lands on a dimension header. It is cleared on release, on
    /// drop, or when DragCell refuses the drag.
    /// </summary>
    private bool m_bDragDropPermit = false;
    private DragDropToEnum m_nDragDropTo = DragDropToEnum.None;
    #endregion
    private bool _bOwnerDrawn = false;
  }

}
