/*
 * Handler signature for double clicks on cube grid data cells.
 */
using System;

namespace BrireVel.CubeGrid
{
    public delegate void CubeGridDataCellDoubleClick(Object sender, CubeGridDataCellDoubleClickEventArgs ea);
}
