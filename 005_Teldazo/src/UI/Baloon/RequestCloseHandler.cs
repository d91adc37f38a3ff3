/*
 * Declares a close-request callback taking the sender and a bKeyClicked flag.
 */
namespace Teldazo.UI.Baloon
{
  public delegate void RequestClose(object sender, bool bKeyClicked);
}
