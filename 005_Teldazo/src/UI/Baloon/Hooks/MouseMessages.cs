/*
 * Maps Win32 mouse message codes to names so that hook handlers can tell which mouse action a
 * message reports.
 */
namespace Teldazo.UI.Baloon.Hooks
{
  using System;

  //-------- Define MouseMessages Enum
  public enum MouseMessages
  {
    /// <summary>
    /// Zero lies outside the 0x0200 to 0x020D mouse message range.
    /// </summary>
    Unknown = 0,
    MouseMove = 0x0200,
    LButtonDown = 0x0201,
    LButtonUp = 0x0202,
    LButtonDblClk = 0x0203,
    RButtonDown = 0x0204,
    RButtonUp = 0x0205,
    RButtonDblClk = 0x0206,
    MButtonDown = 0x0207,
    MButtonUp = 0x0208,
    MButtonDblClk = 0x0209,
    MouseWheel = 0x020A,
    XButtonDown = 0x020B,
    XButtonUP = 0x020C,
    XButtonDblClk = 0x020D
  }
}
