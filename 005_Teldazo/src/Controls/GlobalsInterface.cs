/*
 * Declares the host services a range picker needs: naming a range on a worksheet, focusing the
 * spreadsheet, setting picker modal state, clearing it, and reaching the main window handle.
 */
namespace Teldazo.Controls
{
  using System;

  using Excel = Microsoft.Office.Interop.Excel;

  internal interface GlobalsInterface
  {
    string GetRangeName(string strRange, object wksActive);

    void FocusExcel();

    Excel.Application Application { get; }

    double ExcelVersion { get; }

    void ConfigRefEdit(object callback);

    void RefEditSetModalState(bool bModalState);

    void ClearRefEdit();

    Int32 DefaultWinProc();

    IntPtr ExcelMainHWnd { get; }

    bool StopMenu { get; set; }

    void CancelFormulaEdit();
  }
}
