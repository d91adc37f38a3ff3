/*
 * Shows the name of the cube dimension at its row and column as a bold, gray, bordered header cell
 * that can be resized by mouse drag. While a header is being dragged, the cube grid records a
 * target cell (CellDrop) and a side (DragDropTo). OnPaint reads both and draws a 3-pixel hatched
 * line on that cell's edge to show where the header will drop. IsRowBased decides whether that
 * line is vertical or horizontal.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using BrireVel.Cube;


namespace BrireVel.CubeGrid
{
    public class DimensionCell : CellAbstract
    {
        private CellVisualProperties m_vpCell;
        /// <summary>
        /// Default style given to every new cell by the parameterless constructor. The
        /// VisualProperties setter replaces it for a single cell.
        /// </summary>
        static private CellVisualProperties m_vp = CellVisualProperties.Default.Clone()
              .SetFont(new Font(FontFamily.GenericSerif, 11.0f, FontStyle.Bold))
              .SetBackColor(Color.Gray)
              .SetAllBorderWidth(1.0f)
              .SetAllBorderColor(Color.Black)
              .SetMouseDragResize(true);

        internal DimensionCell()
        {
            m_vpCell = m_vp;
        }

        internal DimensionCell(GridAbstract grid, int row, int col)
            : this()
        {
            this.Bind(grid, row, col);
        }

        public FrontDimension Dimension
        {
            // Looks the dimension up from the grid by position on every call, so the cell must be
            // bound to a CubeGrid. With any other grid type, the cast throws.
            get { return ((CubeGrid)this.Grid).CubeDimForACell(this.Row, this.Col); }
        }

        protected override Object GetValue()
        {
            return this.Dimension.Name;
        }

        public override CellVisualProperties VisualProperties
        {
            get { return m_vpCell; }
            set { m_vpCell = value; }
        }

        /// <summary>
        /// Always returns the string formatter, because the value is the dimension name. The setter
        /// ignores what is assigned.
        /// </summary>
        public override CellFormatterBase CellFormatter
        {
            get
            {
                return CellFormatterBase.FormatterFor(typeof(String));
            }
            set
            {
            }
        }

        /// <summary>
        /// Both spans are fixed at 1. Assigning either ColSpan or RowSpan throws.
        /// </summary>
        public override int ColSpan
        {
            get { return 1; }
            set { throw new Exception("Cannot Columns Span for this cell."); }
        }

        public override int RowSpan
        {
            get { return 1; }
            set { throw new Exception("Cannot Row Span for this cell."); }
        }

        public CubeGrid CubeGrid
        {
            get { return (CubeGrid)this.Grid; }
        }

        /// <summary>
        /// True only for cells in the last fixed column that lie above the data rows. For example,
        /// with FixedColumns 3 and FixedRows 2, cells (0,2) and (1,2) qualify.
        /// </summary>
        public bool IsColumnBased
        {
            get
            {
                return this.Col == (this.Grid.Columns.FixedColumns - 1) && this.Row < this.Grid.Rows.FixedRows;
            }
        }

        /// <summary>
        /// True only for cells in the last fixed row that lie left of the data columns. At the
        /// corner cell (FixedRows-1, FixedColumns-1), both this and IsColumnBased are true.
        /// </summary>
        public bool IsRowBased
        {
            get
            {
                return this.Row == (this.Grid.Rows.FixedRows - 1) && this.Col < this.Grid.Columns.FixedColumns;
            }
        }

        #region bind
        /// <summary>
        /// Writes the base-class position and grid fields directly, with no notification.
        /// </summary>
        internal void Bind(GridAbstract grid, int nRow, int nCol)
        {
            m_Grid = grid;
            m_nRow = nRow;
            m_nCol = nCol;
        }
#endregion

        protected override void OnPaint(PaintEventArgsEx e)
        {
            base.OnPaint(e);

            // Only the cell whose position equals CellDrop paints the marker. Before selects the
            // leading edge and After the trailing edge.
            if (this.CubeGrid.CellDrop == this.Position)
            {
                Point p1, p2;

                Rectangle rc = this.DisplayRectangle;

                // Row-based cells get a vertical line on the left or right edge, and other cells
                // get a horizontal line on the top or bottom edge. Right and bottom coordinates
                // are inset by 2 pixels.
                if (this.IsRowBased)
                {
                    if (this.CubeGrid.DragDropTo == CubeGrid.DragDropToEnum.Before)
                    {
                        p1 = new Point(rc.Left, rc.Top);
                        p2 = new Point(rc.Left, rc.Bottom - 2);
                    }
                    else
                    {
                        p1 = new Point(rc.Right - 2, rc.Top);
                        p2 = new Point(rc.Right - 2, rc.Bottom - 2);
                    }
                }
                else
                {
                    if (this.CubeGrid.DragDropTo == CubeGrid.DragDropToEnum.Before)
                    {
                        p1 = new Point(rc.Left, rc.Top);
                        p2 = new Point(rc.Right - 2, rc.Top);
                    }
                    else
                    {
                        p1 = new Point(rc.Left, rc.Bottom - 2);
                        p2 = new Point(rc.Right - 2, rc.Bottom - 2);
                    }
                }

                // The hatch brush and the pen are created on each paint and disposed immediately
                // after the line is drawn.
                using (Brush hb = new System.Drawing.Drawing2D.HatchBrush(System.Drawing.Drawing2D.HatchStyle.DarkDownwardDiagonal, Color.Black, Color.White))
                {
                    using (Pen p = new Pen(hb, 3))
                    {
                        e.Graphics.DrawLine(p, p1, p2);
                    }
                }
            }
        }
    }
}
