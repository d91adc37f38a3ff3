/*
 * Declares the callback that checks a new reference string and returns a verdict.
 */
namespace Teldazo.UI
{
  using System.Windows.Forms;

  using Microsoft.Office.Interop.Excel;

  using Teldazo.Controls;

  /// <summary>
  /// Returning false rejects the proposed address; with several subscribers only the last
  /// handler's return value counts, because that is how a multicast delegate call returns.
  /// </summary>
  public delegate bool RefEditValidateHandler(RefEditControl sender, string strNew);
}
