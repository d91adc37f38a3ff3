/*
 * Draws the empty corner cell, which GetCell keeps as one shared instance rebound to position
 * (0,0). Its spans are read live from the grid's current dimension lists, so it holds no
 * per-layout state.
 */
namespace BrireVel.CubeGrid
{

  internal class CubeTopLeftCell : CellAbstract
  {
    internal CubeTopLeftCell()
    {
      m_vpCell = m_vp;
    }

    public override CellVisualProperties VisualProperties
    {
      get { return m_vpCell; }
      set { m_vpCell = value;}
    }

    public override int ColSpan
    {
      // One fewer than the row-dimension count, so 3 row dimensions give a span of 2.
      get { return (((CubeGrid)(this.Grid)).DimRows.Count - 1); }
      set { throw new System.Exception("Cannot Columns Span for this cell."); }
    }

    public override int RowSpan
    {
      get {  return (((CubeGrid)(this.Grid)).DimColumns.Count - 1); }
      set { throw new System.Exception("Cannot Row Span for this cell."); }
    }

    protected override object GetValue()
    {
      return "";
    }

    /// <summary>
    /// Sets the base fields directly so the single shared instance can be reused for each request.
    /// </summary>
    internal void Bind(GridAbstract grid, int nRow, int nCol)
    {
      m_Grid = grid;
      m_nRow = nRow;
      m_nCol = nCol;
    }

    #region member vars
    static private CellVisualProperties m_vp = (CellVisualProperties.Default.Clone()
      .SetFont(new System.Drawing.Font(System.Drawing.FontFamily.GenericSerif, 10, System.Drawing.FontStyle.Regular))
      .SetBackColor(System.Drawing.Color.WhiteSmoke)
      .SetAllBorderWidth(1)
      .SetAllBorderColor(System.Drawing.Color.Black)
      .SetMouseDragResize(true));
    private CellVisualProperties m_vpCell = null;
    #endregion
  }
  
}
