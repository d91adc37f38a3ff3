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
        
    }
}
