/*
 * Callback raised with the column info whose width has changed.
 */
namespace BrireVel
{
    public delegate void ColWidthChanged(GridAbstract.ColInfoCollection.ColInfo colInfo);
}
