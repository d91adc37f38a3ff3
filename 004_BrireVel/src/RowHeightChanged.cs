/*
 * Callback raised with the row info whose height has changed.
 */
namespace BrireVel
{
    public delegate void RowHeightChanged(GridAbstract.RowInfoCollection.RowInfo rowInfo);
}
