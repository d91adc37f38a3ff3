/*
 * Declares the handler type for events raised from a CallWndProc hook.
 */
namespace Teldazo.UI.Baloon.Hooks
{
  public delegate void CallWndProcHookEventHandler(object sender, CallWndProcHookEventArgs e);
}
