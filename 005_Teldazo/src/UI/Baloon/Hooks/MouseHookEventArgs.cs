/*
 * Declares the handler type for events raised from a mouse hook.
 */
namespace Teldazo.UI.Baloon.Hooks
{
  public delegate void MouseHookEventHandler(object sender, MouseHookEventArgs e);
}
