/*
 * Sets whether a selection covers a single cell, whole rows or whole columns.
 */
namespace BrireVel
{
    public enum GridSelectionMode
    {
        Cell = 1,
        Row = 2,
        Col = 3,
        /// <summary>
        /// Cells one by one, several rectangles at once; selecting a cell adds no others.
        /// </summary>
        MultipleRange = 4
    }
}
