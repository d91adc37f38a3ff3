/*
 * Declares the handler type for events raised from a CallWndProcRet hook.
 */
namespace Teldazo.UI.Baloon.Hooks
{
  public delegate void CallWndProcRetHookEventHandler(object sender, CallWndProcRetHookEventArgs e);
}
