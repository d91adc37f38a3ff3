/*
 * Shows one dimension member's name and spans the rows or columns that member covers. The title
 * and spans are computed once from the owning CubeGrid when the cell is created. They stay current
 * because the grid discards its cached cells whenever the layout changes. All instances share one
 * bold, light-gray style until a caller assigns another.
 */
namespace BrireVel.CubeGrid
{
  public class CubeTitleCell : CellAbstract
  {
    internal CubeTitleCell()
    {
      m_vpCell = m_vp;
    }

    internal CubeTitleCell (GridAbstract grid, int row, int col) : this()
    {
      // Binding must come first, because the title and span lookups read this.Grid.
      Bind(grid, row, col);
      _strTitle = ((CubeGrid)(this.Grid)).GetDimTitleForACell(row, col);
      _nRowSpan = ((CubeGrid)(this.Grid)).SpanRowsForDim(row, col);
      _nColSpan = ((CubeGrid)(this.Grid)).SpanColsForDim(row, col);
    }

    protected override object GetValue()
    {
      CubeGrid cubegrid = (CubeGrid)this.Grid;
      return _strTitle;
    }

    public override CellVisualProperties VisualProperties
    {
      get { return m_vpCell; }
      set { m_vpCell = value;}
    }

    public override CellFormatterBase CellFormatter
    {
      get { return CellFormatterBase.FormatterFor(typeof(string)); }
      set { }
    }

    public override int ColSpan
    {
      get { return _nColSpan; }
      // Spans are derived from the dimension layout, so the setters reject any change.
      set { throw new System.Exception("Cannot Columns Span for this cell."); }
    }

    public override int RowSpan
    {
      get {  return _nRowSpan; }
      set { throw new System.Exception("Cannot Row Span for this cell."); }
    }

    internal void Bind(GridAbstract grid, int nRow, int nCol)
    {
      m_Grid = grid;
      m_nRow = nRow;
      m_nCol = nCol;
    }

    #region member vars
    static private CellVisualProperties m_vp = (CellVisualProperties.Default.Clone()
      .SetFont(new System.Drawing.Font(System.Drawing.FontFamily.GenericSerif, 11, System.Drawing.FontStyle.Bold))
      .SetBackColor(System.Drawing.Color.LightGray)
      .SetAllBorderWidth(1)
      .SetAllBorderColor(System.Drawing.Color.Black)
      .SetMouseDragResize(true));
    private CellVisualProperties m_vpCell = null;
    
    //dim title
    private int _nRowSpan;
    private int _nColSpan;
    private string _strTitle = "";
    #endregion
  }
  
}
