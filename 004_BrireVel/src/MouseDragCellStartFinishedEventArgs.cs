/*
 * Callback that receives the cell where a mouse drag started or finished.
 */
namespace BrireVel
{
    public delegate void MouseDragCellStartFinished(CellAbstract cell);
}
