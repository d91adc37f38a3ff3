/*
 * Declares the handler type for events raised from a keyboard hook.
 */
namespace Teldazo.UI.Baloon.Hooks
{
  public delegate void KeyBoardHookEventHandler(object sender, KeyBoardHookEventArgs e);
}
