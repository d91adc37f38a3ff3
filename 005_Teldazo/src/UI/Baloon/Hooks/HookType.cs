/*
 * Names Win32 hook kinds; values match the WH_ constants passed to SetWindowsHookEx.
 */
namespace Teldazo.UI.Baloon.Hooks
{
  public enum HookType
  {
    Keyboard = 2,
    CallWndProc = 4,
    Mouse = 7,
    CallWndProcRet = 12
  }
}
