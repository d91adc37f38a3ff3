/*
 * Lists the menu drawing styles that can be chosen for menu images.
 */
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Security;

namespace Jalrano.Telnetia.MenuImageLib
{
    public enum MenuType
    {
        Simple,
        Excel97,
        Excel2000,
        Excel2003,
    }
}
