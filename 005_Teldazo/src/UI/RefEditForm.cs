/*
 * Declares the callback that checks a new reference string and returns a verdict.
 */
namespace Teldazo.UI
{
  using System.Windows.Forms;

  using Microsoft.Office.Interop.Excel;

  using Teldazo.Controls;

  public delegate bool RefEditValidateHandler(RefEditControl sender, string strNew);
}
