/*
 * Owner-draw callback for a cube grid data cell, given its display rectangle, text color and font.
 */
using System.Drawing;
using System.Windows.Forms;

namespace BrireVel.CubeGrid
{
    public delegate void CubeGridDataCellOwnerDraw(CubeGrid sender, CellAbstract cell, PaintEventArgsEx e, Rectangle rcDisplay, Color crText, Font font);
}
