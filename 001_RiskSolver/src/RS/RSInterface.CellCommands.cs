/*
 * Responds to worksheet events and ribbon commands for a simulation model. A double-click on a
 * cell is checked against the workbook's chart settings and the cell's input/output markings, then
 * opens either a distribution editor or a result chart. Workbook and sheet closes shut the windows
 * tied to them. The commands that mark selected cells rewrite each cell's formula so that it also
 * calls PsiInput, PsiOutput or PsiCubeOutput. Commands that start a reference selection first pass
 * CheckProblem and then hand control to BeginSelectOutput.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime;
using System.Windows.Forms;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Web;
using Microsoft.CSharp.RuntimeBinder;

using Excel = Microsoft.Office.Interop.Excel;
using RSE = RiskSolver.RSE;
using RiskSolver;
using Teldazo.Controls;
using Newtonsoft.Json;
using RiskSolver.SimModel;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using System.Resources;
using System.IO.Compression;
using File = System.IO.File;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Script.Serialization;
using Microsoft.Identity.Client;
using OSApi;

namespace RS
{
	public partial class RSInterface
	{
        /// <summary>
        /// Returns true when the double-click was handled here, so the host can skip its default
        /// in-cell editing; any failure is traced and still returns the value reached so far.
        /// </summary>
        public bool SheetBeforeDoubleClick(object Sh, Excel.Range Target)
        {
            bool bCancel = false;
            try
            {
                // Two "CClick" settings are read, one from each ModelChartParams mode (true and
                // false), and they gate output and chart double-clicks separately.
                bool bClick = false;
                bool both_Click = false;
                using (ModelChartParams mc = new ModelChartParams(Global.Application.ActiveWorkbook, true))
                    bClick = (bool)mc.GetParam("CClick");
                using (ModelChartParams mc = new ModelChartParams(Global.Application.ActiveWorkbook, false))
                    both_Click = (bool)mc.GetParam("CClick");
                // The external address includes workbook and sheet, so the lookups below can match
                // the cell unambiguously.
                string cell = Target.Address[true, true, Excel.XlReferenceStyle.xlA1, true];
                Global.Application.Cursor = Excel.XlMousePointer.xlWait;
                bool output, bOut;
                bool bChart = false, bBoth = false, bSingle = false, bGeneral = false, bLinked = false;
                string addr, name, out_name = "";
                // Chart/output details are looked up only when the cell holds an input or output;
                // otherwise all those flags stay false.
                if (Global.DoesContainInputOutput(Global.Application.ActiveWorkbook, cell, out output, out bOut, out addr, out name))
                    Global.DoesContainOptOutput((Excel.Worksheet)Global.Application.ActiveSheet, cell, out bChart, out bBoth, out bSingle, out bGeneral, out out_name, out bLinked);
                // bBoth and bGeneral are not gated by the click settings, so those cells always
                // cancel the double-click.
                output = output && bClick;
                bOut = bOut && both_Click;
                bChart = bChart && bClick;
                bCancel = output || bOut || bChart || bBoth || bGeneral;
                if (bCancel)
                    Global.ResourceLocator.TrackEvent("SimulationChart", "Double-Click");

                bool bShown = false;
                // Cells whose formula contains PsiCertified( skip the distribution editor; if the
                // editor is not shown, the chart branch below runs instead.
                if (output && Global.Application.Range[addr].Formula.ToString().IndexOf("PsiCertified(") < 0)
                    bShown = Global.ShowRVFormRng(addr, Global.Application.Range[addr].Formula.ToString(), false, Global.Application.Range[addr].Formula.ToString());

                if (!bShown)
                {
                    // Order matters: a linked single output uses the cell's own name, a plain
                    // output uses the non-chart form, and every other chart case uses the name
                    // from DoesContainOptOutput.
                    if (bSingle && bLinked) Global.ShowOutForm(name, true);
                    else if (bOut) Global.ShowOutForm(name, false);
                    else if (bChart || bBoth || bGeneral) Global.ShowOutForm(out_name, true);
                }
            }
            catch (Exception err)
            {
                Trace.WriteLine(err.Message);
            }
            finally
            {
                // Runs even after an exception, so the wait cursor never stays on.
                Global.Application.Cursor = Excel.XlMousePointer.xlDefault;
            }
            return bCancel;
        }

        public bool WorkbookBeforeClose(Excel.Workbook workbook)
        {
            try
            {
                // Returns true when CloseAll reports false, and also when CloseAll throws.
                bool bRet = !Global.CloseAll(false, workbook);
                return bRet;
            }
            catch
            {
                return true;
            }
        }

        public void OnWorksheetClosed(string workbook, string worksheet)
        {
            try
            {
                Global.CloseAllByWorksheet(workbook, worksheet);

            }
            catch
            {
                //do not stop the call back
            }

        }

        /// <summary>
        /// Opens the distribution editor on the active cell: an existing formula with distribution
        /// calls is edited in place, otherwise a Normal distribution is offered after the user
        /// agrees to overwrite any non-empty content.
        /// </summary>
        public void ShowAllDist(bool bNew)
        {
            try
            {
                string formula = Global.Application.ActiveCell.Formula.ToString();
                if (formula.StartsWith("=") && RiskSolver.SimModel.DistributionParser.FindDistPositions(formula).Count > 0)
                    Global.ShowRVFormRng(Global.Application.ActiveCell.Address[true, true, Excel.XlReferenceStyle.xlA1, true], formula, false, formula);
                else
                {
                    if (formula != "" && !ConfirmReplaceFormula(Global.Application.ActiveCell, formula))
                        return;
                    Global.ShowRVFormDist(RSE.Distribution_Type.Normal, false, formula);
                }
            }
            catch (Exception err)
            {
                Global.Box(err.Message, Global.AppData.Title, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
            }
        }


        /// <summary>
        /// Marks every cell of the selection as a cube output; Input_Save runs first but its result
        /// does not stop the formula edit here.
        /// </summary>
        public void CubeOutput()
        {
            try
            {
                Excel.Range r = (Excel.Range)Global.Application.Selection;
                string range = r.Address[true, true, Excel.XlReferenceStyle.xlA1, true];
                Input_Save(range);
                FillPsiCubeOutputFn(range, null);
            }
            catch
            { }
        }

        public void DefineOutputInCell()
        {
            try
            {
                Excel.Range r = (Excel.Range)Global.Application.Selection;
                string range = r.Address[true, true, Excel.XlReferenceStyle.xlA1, true];
                // The formulas are changed only when Input_Save succeeds.
                if (Input_Save(range))
                    FillPsiOutputFn(range, null);
            }
            catch
            { }
        }
 
        public void DefineInputInCell()
        {
            try
            {
                Excel.Range r = (Excel.Range)Global.Application.Selection;
                string range = r.Address[true, true, Excel.XlReferenceStyle.xlA1, true];
                FillPsiInputFn(range, null);
            }
            catch
            { }
        }

        /// <summary>
        /// Opens the editor for one distribution type; if the active formula already calls that
        /// function (or its alternate name), the editor is positioned on that call instead of
        /// replacing the formula.
        /// </summary>
        private void ShowDistribution(RSE.Distribution_Type dt)
        {
            string formula = Global.Application.ActiveCell.Formula.ToString();
            RSE.DistributionProperty dp = new RSE.DistributionProperty();
            dp.Init(dt);
            int call = DistCallIndex(formula, dp.FcnName, dp.AltFcnName);
            if (call >= 0)
                Global.ShowRVFormRng(Global.Application.ActiveCell.Address[true, true, Excel.XlReferenceStyle.xlA1, true], formula, false, formula, call);
            else
            {
                if (formula != "" && !ConfirmReplaceFormula(Global.Application.ActiveCell, formula))
                    return;
                Global.ShowRVFormDist(dt, false, formula);
            }
        }

        /// <summary>
        /// Returns the index, within FindDistPositions' list, of the first call whose text at that
        /// position starts with fcnName( or altFcnName( (case-insensitive), or -1 when none
        /// matches. For example, "=Normal(0,1)+Uniform(0,1)" with positions 1 and 14 and fcnName
        /// "Uniform" returns 1.
        /// </summary>
        private static int DistCallIndex(string formula, string fcnName, string altFcnName)
        {
            var calls = RiskSolver.SimModel.DistributionParser.FindDistPositions(formula ?? "");
            for (int i = 0; i < calls.Count; i++)
            {
                foreach (string name in new[] { fcnName, altFcnName })
                {
                    // An empty or null alternate name is skipped so it cannot match every
                    // position.
                    if (string.IsNullOrEmpty(name)) continue;
                    if (string.Compare(formula, calls[i], name + "(", 0,
                            name.Length + 1, StringComparison.OrdinalIgnoreCase) == 0)
                        return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Asks before overwriting; the relative address (e.g. B3) is shown, and formulas longer
        /// than 80 characters are cut to their first 77 plus "...", giving 80 characters in all.
        /// </summary>
        private static bool ConfirmReplaceFormula(Excel.Range cell, string formula)
        {
            string addr = cell.Address[false, false];
            string snippet = formula.Length > 80 ? formula.Substring(0, 77) + "..." : formula;
            return Global.ShowError("Cell " + addr + " already contains " + snippet +
                "\r\nDo you want to replace it with the new distribution?",
                MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes;
        }
        /// <summary>
        /// Appends a PsiCubeOutput call to each cell that does not already contain one, so running
        /// it twice leaves a cell unchanged.
        /// </summary>
        private void FillPsiCubeOutputFn(string range, string outName)
        {
            List<string> ln = Global.GetCellsInRange(range);
            for (int i = 0; i < ln.Count; i++)
            {
                string cell = ln[i];
                string outFn = Global.GetCellFormula(cell);
                if (outFn.IndexOf("PsiCubeOutput") == -1)
                {
                    // A formula keeps its own "=" and gets " + PsiCubeOutput(...)" appended; an
                    // empty cell gets just the call, and a constant such as 5 becomes "= 5 +
                    // PsiCubeOutput()".
                    if (outFn.StartsWith("="))
                        outFn = outFn + " + PsiCubeOutput($REF$PsiName(\"$NAME$\"))";
                    else if (outFn == "")
                        outFn = "= PsiCubeOutput($REF$PsiName(\"$NAME$\"))";
                    else
                        outFn = "= " + outFn + " + PsiCubeOutput($REF$PsiName(\"$NAME$\"))";

                    // The $REF$ placeholder is always removed, and the PsiName argument survives
                    // only when outName is given, e.g. "Profit" yields
                    // PsiCubeOutput(PsiName("Profit")).
                    outFn = outFn.Replace("$REF$", string.Empty);
                    if (outName == null)
                        outFn = outFn.Replace("PsiName(\"$NAME$\")", string.Empty);
                    else
                        outFn = outFn.Replace("PsiName(\"$NAME$\")", string.Empty + "PsiName(\"$NAME$\")".Replace("$NAME$", outName));

                    Global.SetCellFormula(cell, outFn);

                }
            }
        }



        /// <summary>
        /// Same rewrite as FillPsiCubeOutputFn with PsiOutput; "=A1*2" becomes "=A1*2 +
        /// PsiOutput()" when outName is null, as it is from DefineOutputInCell.
        /// </summary>
        private void FillPsiOutputFn(string range, string outName)
        {
            List<string> ln = Global.GetCellsInRange(range);
            for (int i = 0; i < ln.Count; i++)
            {
                string cell = ln[i];
                string outFn = Global.GetCellFormula(cell);
                // The search is a plain substring test, so any text containing PsiOutput,
                // including PsiOutput inside a longer name, counts as already marked.
                if (outFn.IndexOf("PsiOutput") == -1)
                {
                    if (outFn.StartsWith("="))
                        outFn = outFn + " + PsiOutput($REF$PsiName(\"$NAME$\"))";
                    else if (outFn == "")
                        outFn = "= PsiOutput($REF$PsiName(\"$NAME$\"))";
                    else
                        outFn = "= " + outFn + " + PsiOutput($REF$PsiName(\"$NAME$\"))";

                    outFn = outFn.Replace("$REF$", string.Empty);
                    if (outName == null)
                        outFn = outFn.Replace("PsiName(\"$NAME$\")", string.Empty);
                    else
                        outFn = outFn.Replace("PsiName(\"$NAME$\")", string.Empty + "PsiName(\"$NAME$\")".Replace("$NAME$", outName));

                    Global.SetCellFormula(cell, outFn);

                }
            }
        }

        /// <summary>
        /// Same rewrite with PsiInput; an empty cell becomes "= PsiInput()" when outName is null,
        /// as from DefineInputInCell.
        /// </summary>
        private void FillPsiInputFn(string range, string outName)
        {
            List<string> ln = Global.GetCellsInRange(range);
            for (int i = 0; i < ln.Count; i++)
            {
                string cell = ln[i];
                string outFn = Global.GetCellFormula(cell);
                if (outFn.IndexOf("PsiInput") == -1)
                {
                    if (outFn.StartsWith("="))
                        outFn = outFn + " + PsiInput($REF$PsiName(\"$NAME$\"))";
                    else if (outFn == "")
                        outFn = "= PsiInput($REF$PsiName(\"$NAME$\"))";
                    else
                        outFn = "= " + outFn + " + PsiInput($REF$PsiName(\"$NAME$\"))";

                    outFn = outFn.Replace("$REF$", string.Empty);
                    if (outName == null)
                        outFn = outFn.Replace("PsiName(\"$NAME$\")", string.Empty);
                    else
                        outFn = outFn.Replace("PsiName(\"$NAME$\")", string.Empty + "PsiName(\"$NAME$\")".Replace("$NAME$", outName));

                    Global.SetCellFormula(cell, outFn);

                }
            }
        }

        /// <summary>
        /// Shows a modal range-picker with the given caption, reference style and text box size and
        /// returns its result, or an empty string if showing it fails after the error is reported.
        /// </summary>
        public string BallonSelectRange(string strCaption,  int nRefStyle, int nW, int nH)
		{
			string sRetVal = "";
			try
			{
				using (Teldazo.UI.Baloon.RefEditRangeForm refForm = new Teldazo.UI.Baloon.RefEditRangeForm())
				{
					refForm.CaptionText = strCaption;
					// The integer style is cast directly to the picker's RefStyle enum, so callers
					// must pass a value that enum defines.
					refForm.RefStyle = (Teldazo.UI.RefStyle)nRefStyle;
					refForm.TextSize = new System.Drawing.Size(nW, nH);
					sRetVal = refForm.ShowModal();
				}
			}
			catch (Exception ex)
			{
				Global.ShowError(ex);
			}
			return sRetVal;
		}

        /// <summary>
        /// CheckProblem must succeed before the reference selection starts; the false argument
        /// differs from the gallery path, which passes true.
        /// </summary>
        public void DefineOutputRefCell()
        {
            if(!CheckProblem() )
                return;
             Global.ThisAddin.BeginSelectOutput("PsiOutput", false);
        }
        public void DefineInputRefCell()
        {
            if(!CheckProblem() )
                return;
            Global.ThisAddin.BeginSelectOutput("PsiInput",false);
        }

        /// <summary>
        /// Maps the gallery item to a statistic function name; an empty name means no selection is
        /// started.
        /// </summary>
        public void GalleryStat_Action(string selectedItemId)
        {
            if(!CheckProblem() )
                return;
            string fn = StatFunction(selectedItemId);
            if (fn == "") return;
            BeginSelectOutput(fn, true);

        }
	}
}
