/*
 * Matches the Win32 hook callback shape: hook code, wParam and lParam, returning a result.
 */
namespace Teldazo.UI.Baloon.Hooks
{
  using System;


  public delegate IntPtr HookProc(int code, IntPtr wparam, IntPtr lparam);
}
