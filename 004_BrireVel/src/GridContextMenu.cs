/*
 * Bit flags for the resize and auto-size entries a grid context menu may offer.
 */
using System;

namespace BrireVel
{
    [Flags]
    public enum GridContextMenu
    {
        None = 0,
        AllowColumnResize = 1,
        AllowRowResize = 2,
        AllowAutoSize = 4,
        /// <summary>
        /// Only the column width entry.
        /// </summary>
        Columns = AllowColumnResize,
        /// <summary>
        /// The standard grid menu: every entry, as a new grid has.
        /// </summary>
        StddGm = AllowColumnResize | AllowRowResize | AllowAutoSize,
    }
}
