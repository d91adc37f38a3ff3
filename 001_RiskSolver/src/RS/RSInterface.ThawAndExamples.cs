/*
 * Restores formulas that were frozen into cell comments across the active workbook, opens the user
 * guide and example workbooks, downloads examples, compares the add-in's version with a published
 * one, returns modelling-cell reports, and sends chart requests to overlay pages. Thaw works in
 * two passes: it scans every worksheet for cells whose comments hold a frozen note, collecting
 * address, saved formula and kept note into three parallel lists, then, after an optional
 * confirmation, writes the formulas back. During the scan it changes the cursor, screen updating,
 * calculation mode, simulation flag and active sheet, and restores them all at the end even after
 * a failure. The example openers try online paths first, then local candidate folders.
 * GalleryChart_Action checks that enough simulations or optimizations exist before it shows a
 * chart page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Principal;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using Microsoft.Win32;
using RiskSolver;
using RiskSolver.RSE;

using Excel = Microsoft.Office.Interop.Excel;
using Global = RiskSolver.Global;
using InOutWeb = RiskSolver.InOutWeb;
using Environment = System.Environment;
using System.Web;
using RiskSolver.Reports;

namespace RS
{
    public partial class RSInterface
    {
        //to be used in order tp run a macro instead of process.start
        //in order to run this method/macro one must go to customUI.xml in AnalyticSolverAddin project and 
        //modify Onaction="Thaw_Onction()" of the macro "Thaw"
        public void Thaw_OnAction() {

            // Passes true, so the user is asked before formulas that are still present in frozen
            // cells get overwritten.
            Thaw(true);
        }

        // used with a macro / menu that has to ask how to react when some cells are frozen
        private void Thaw(bool bAsk)
        {
            // Cursor, screen updating and calculation mode are captured here; each is restored in
            // its own try block after the main work, so one failed restore does not skip the
            // others.
            XlMousePointer ptrOld = Global.Application.Cursor;
            bool bScreenUpdating = Global.Application.ScreenUpdating;
            XlCalculation calcMode = Global.Application.Calculation;

            // Declared outside the try so the catch can name a cell in its message; r holds the
            // last cell reached by the comment search, or null if none was reached.
            Excel.Range r = null;
            dynamic oldWS = null;

            try
            {
                // Find the frozen cells, and holding their formulas in
                // the .Text properties of the Comments, unfreeze those cells
                Global.Application.ScreenUpdating = false;
                // Manual calculation keeps Excel from recalculating after every restored formula;
                // calcMode is put back at the end.
                Global.Application.Calculation = XlCalculation.xlCalculationManual;
                // Simulation is switched off during the thaw and set back to true at the end, not
                // to a saved value.
                Global.ResourceLocator.SimulationEnabled = false;
                Global.Application.Cursor = XlMousePointer.xlWait;

                oldWS = Global.Application.ActiveSheet;
                // Set when at least one frozen cell would overwrite a formula that the cell holds
                // now; only then is the confirmation box shown.
                bool somethingWillBeComputed = false;

                // These three lists run in parallel: index i in each refers to the same frozen
                // cell, giving its external address, its saved formula and the note text to keep.
                List<string> addresses = new List<string>();
                List<string> frozenFormulas = new List<string>();
                List<string> docs = new List<string>();

                foreach (dynamic o in Global.Application.ActiveWorkbook.Worksheets)
                {
                    // Only items that are Excel.Worksheet are searched.
                    if (o is Excel.Worksheet)
                    {
                        string name = "";
                        // An error on one sheet is reported with that sheet's name, and the loop
                        // goes on to the next sheet.
                        try
                        {
                            var workSheet = (Worksheet)o;

                            // The name is taken before the search so the error message can mention
                            // the sheet even when a later step fails.
                            name = workSheet.Name;
                            // Calling wksht.Activate() activates the worksheet, but then
                            // r.Select() appears to have no effect, nor does r.Activate().
                            // So the worksheet is activated through InvokeMember below.
                            r = workSheet.Cells.Find("*Psi*", Type.Missing,
                               Excel.XlFindLookIn.xlComments, Type.Missing,
                               Type.Missing, Excel.XlSearchDirection.xlNext,
                               Type.Missing, Type.Missing, Type.Missing);
                            // The first match's external address is kept because FindNext cycles
                            // through the matches endlessly; the loop stops when that address
                            // comes round again.
                            string firstFound = r != null ?
                               (string)r.get_AddressLocal(true, true, Excel.XlReferenceStyle.xlA1, true) : "";
                            // doIt makes the sheet activation happen once per sheet, and only on
                            // sheets with at least one matching comment.
                            bool doIt = true;

                            while (r != null)
                            {
                                if (doIt)
                                {
                                    object ret;
                                    // If activation fails, the loop ends for this sheet, so its
                                    // frozen cells are not collected.
                                    try { ret = workSheet.GetType().InvokeMember("Activate", BindingFlags.InvokeMethod, null, workSheet, null); }
                                    catch { break; }
                                    doIt = false;
                                }

                                // determine if it is frozen
                                if (r.Comment != null && InOutWeb.FreezeWeb.SplitFrozenNote(r.Comment.Text(Type.Missing,
                                   Type.Missing, Type.Missing), out string oldFormula, out string input))
                                {
                                    // SplitFrozenNote decides whether the comment is a frozen
                                    // note; only then is the cell recorded, with the saved formula
                                    // and the second returned part that is later written back as
                                    // the comment text.
                                    addresses.Add(r.get_AddressLocal(true, true, Excel.XlReferenceStyle.xlA1, true));
                                    frozenFormulas.Add(oldFormula);
                                    docs.Add(input);

                                    // A leading '=' in the current formula means the cell holds a
                                    // formula now rather than a frozen value.
                                    string str = r.Formula.ToString();

                                    // Example: saved "=A1*2" and the cell now holds "=B3", so the
                                    // thaw would overwrite a live formula and the user is asked; a
                                    // current "=#..." is not counted. If the saved formula is
                                    // empty, the cell holds no formula, or the saved formula
                                    // contains PsiOutput(), the else branch asks SpillEdited
                                    // instead.
                                    if (oldFormula != "" && str.Length > 0 && str[0] == '='
                                        && oldFormula.IndexOf("PsiOutput()") < 0)
                                    {
                                        // if there was a formula and it is still there, ask,
                                        // unless the formula starts with "#"
                                        // (work around a bug introduced apparently by the fix for #6980)
                                        if (str.Length <= 1 || str[1] != '#')
                                            somethingWillBeComputed = true;
                                    }
                                    else
                                    {
                                        // A Spilled array formula that's been frozen is found by Find
                                        // in the anchor cell - like any other frozen formula (!)
                                        // which persists even after editing the spill in such a way as to 
                                        // disable the frozen formula.
                                        if (InOutWeb.FreezeWeb.SpillEdited(r, oldFormula))
                                            somethingWillBeComputed = true;
                                    }

                                }

                                // FindNext continues from r using the settings of the Find call
                                // above.
                                r = workSheet.Cells.FindNext(r);

                                // Addresses are compared in external form, which includes the
                                // sheet, so equal text means the same cell.
                                if (r != null && firstFound == r.get_AddressLocal(true, true, Excel.XlReferenceStyle.xlA1, true))
                                    // we've wrapped around to the first cell found!
                                    break;
                            } // while more found

                            // Excel keeps the LookIn setting of the last Find; this empty search
                            // sets it back to formulas so later searches are not left looking in
                            // comments.
                            workSheet.Cells.Find("", Type.Missing, XlFindLookIn.xlFormulas, Type.Missing,
                               Type.Missing, XlSearchDirection.xlNext, Type.Missing, Type.Missing, Type.Missing);
                        }
                        catch (Exception e)
                        {
                            // The message carries the sheet name taken before the failure, or an
                            // empty name if the failure came earlier.
                            Global.ShowError("Error while processing the worksheet " + name + "\r\n\r\n" + e.Message);
                        }
                    }

                }
                // while (more sheets)

                oldWS.GetType().InvokeMember("Activate", BindingFlags.InvokeMethod, null, oldWS, null);

                // Screen updating is turned on before the question so the user sees the original
                // sheet; it is turned off again before the write pass.
                Global.Application.ScreenUpdating = true;

                // Thawing proceeds without asking when nothing would be overwritten or bAsk is
                // false; otherwise only on Yes. On No, no cell or comment is changed.
                if (!somethingWillBeComputed || !bAsk || Global.Box("Some frozen cells now contain formulas."
                   + "\n\nThawing the model overwrites them. Do you want to thaw the model?",
                   Global.AppData.Title, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                {
                    // Thaw the frozen cells - put their formulas from their comments
                    // in the formulas, and delete the comments
                    double v = Double.Parse(Global.Application.Version, System.Globalization.CultureInfo.InvariantCulture);
                    // Screen updating stays off through the write pass and is restored to its
                    // saved value at the end.
                    Global.Application.ScreenUpdating = false;

                    // Application.Version is parsed as a number, e.g. "16.0" gives 16.0; from 16.0
                    // up, Formula2 is tried first.
                    bool hasFormula2 = v >= 16.0;

                    for (int i = 0; i < addresses.Count; i++)
                    {
                        // The address is external, with workbook and sheet, so it resolves to the
                        // right cell whichever sheet is active.
                        Excel.Range c = Global.Application.Range[addresses[i]];

                        // The cell's sheet is made the selected one before its comment and formula
                        // are changed.
                        c.Worksheet.Select(Type.Missing);

                        // restore input document note if any; else
                        // delete the entire comment
                        if (docs[i] != "")
                            c.Comment.Text(docs[i], Type.Missing, Type.Missing);
                        else
                            c.Comment.Delete();

                        // The saved formula has one of three forms: an "array:" form naming a
                        // range and its formula, a spill form recognised by SplitSpill, or a plain
                        // formula.
                        string sFormula = frozenFormulas[i];

                        // Substring(7) skips the six-character prefix and one more character.
                        // Example: "array: A1:B2==SUM(C1:D2)" becomes "A1:B2==SUM(C1:D2)", the
                        // first '=' is at 5, so strArray is "A1:B2" and sFormula is "=SUM(C1:D2)".
                        // With no '=' the Substring call throws and the outer catch reports an
                        // invalid formula.
                        if (sFormula.Length > 6 && sFormula.Substring(0, 6).ToLower() == "array:")
                        {
                            sFormula = sFormula.Substring(7);
                            int nEq = sFormula.IndexOf('=');
                            string strArray = sFormula.Substring(0, nEq);
                            sFormula = sFormula.Substring(nEq + 1);
                            // The array formula is written to the whole recorded range, not just
                            // to c.
                            Global.Application.Range[strArray].FormulaArray = sFormula;
                        }
                        else
                        {
                            // For a spill, the recorded spill area is cleared first, since values
                            // left in it would keep the restored dynamic array formula from
                            // spilling.
                            if (InOutWeb.FreezeWeb.SplitSpill(sFormula, out string arrayAddr, out string actualFormula))
                            {
                                c.Worksheet.Range[arrayAddr].ClearContents();
                                sFormula = actualFormula;
                            }

                            // first try to restore the formula to Formula2, which
                            // handles dynamic array formulas, fall back on Formula
                            // in case "the past" calculation engine is in use
                            // cf. bug 9924
                            if (hasFormula2)
                            {
                                try
                                {
                                    // Formula2 is set by late binding; if that throws, the plain
                                    // Formula property is used instead.
                                    c.GetType().InvokeMember("Formula2", BindingFlags.SetProperty,
                                        null, c, new object[] { sFormula });
                                }
                                catch
                                {
                                    c.Formula = sFormula;
                                }
                            }
                            else
                            {
                                // Below version 16.0 only Formula is used.
                                c.Formula = sFormula;
                            }
                        }
                    }
                }
            }
            catch
            {
                // Any failure in either pass lands here; the address shown is the last cell
                // reached by the search, which may be the cell where the scan stopped.
                if (r != null)
                    Global.ShowError("The formula in the comment in " + (string)r.get_Address(Type.Missing,
                       Type.Missing, Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing) + " was invalid. The Thaw procedure failed.");
                else
                    Global.ShowError("The model could not be thawed.\n\nThe formula saved in a cell's comment is not valid.");
            }

            // Each restore step has its own empty catch so that one failure cannot stop the steps
            // after it.
            try { if (oldWS != null) oldWS.GetType().InvokeMember("Activate", BindingFlags.InvokeMethod, null, oldWS, null); }
            catch { }
            try { Global.Application.ScreenUpdating = bScreenUpdating; }
            catch { }
            // Simulation is always re-enabled, whether or not it was on before the thaw.
            try { Global.ResourceLocator.SimulationEnabled = true; }
            catch { }
            try { Global.Application.Calculation = calcMode; }
            catch { }
            try { Global.Application.Cursor = ptrOld; }
            catch { }
        }	// end Thaw

        //to be used in order tp run a macro instead of process.start
        //in order to run this method/macro one must go to customUI.xml in AnalyticSolverAddin project and 
        //modify Onaction="UserGuide_Action()" of the macro "UserGuide"
        public void UserGuide_Action()
        {
            // The guide is found relative to the add-in DLL: its folder is taken, then the PDF in
            // the Help folder beside that folder's parent. Example: DLL in C:\X\Bin gives
            // C:\X\Bin\..\Help, that is C:\X\Help. Process.Start opens the PDF in the default
            // viewer.
            var path = System.Reflection.Assembly.GetExecutingAssembly().Location;
            path = System.IO.Path.GetDirectoryName(path);
            System.Diagnostics.Process.Start(path + "\\..\\Help\\ExampleVendorUserGuide.pdf");

        }

        //to be used in order tp run a macro instead of process.start
        //in order to run this method/macro one must go to customUI.xml in AnalyticSolverAddin project and 
        //modify Onaction="Examples_OnAction()" of the macro "Examples"
        public void Examples_OnAction()
        {                    

            try{
                // A fixed folder under the machine-wide application data folder, used by the
                // second and third candidates.
                String commonPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Example Vendor");

                // Four candidates are tried in order and the first that ShowDoc reports as shown
                // ends the search: the examples folder, an Examples subfolder of the common
                // folder, the common folder itself, and the bare file name.
                if (Global.ShowDoc(System.IO.Path.Combine(Global.ExamplesFolder(), Global.AppData.OptExamplesFile))) {
                    // The Help menu item "Examples" opens the
                    // workbook with examples directly.
                    return;
                }

                if (Global.ShowDoc(commonPath+"\\Examples\\" + Global.AppData.OptExamplesFile))
                    return;

                if (Global.ShowDoc(commonPath + "\\" + Global.AppData.OptExamplesFile))
                    return;

                if (Global.ShowDoc(Global.AppData.OptExamplesFile))
                    return;

                    // Reached only when all four candidates fail.
                    Global.Box ("The file " + Global.AppData.OptExamplesFile
                       + " cannot be found.", Global.AppData.Title, MessageBoxButtons.OK,
                       MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
            }
            catch (Exception exc)
            {
                    // Any exception is shown with its message and no caption.
                    Global.Box(exc.Message, null, MessageBoxButtons.OK,
                    MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
            }
        }

        public async void downloadZip(string workbook)
        {
            // The URL joins the domain, version path and examples folder with the workbook name;
            // only the name is URL-encoded.
            var request = new HttpRequestMessage(HttpMethod.Get, $"{AnalyticSolverAddinDomain}{appVersionPath}{examplesFolder}{HttpUtility.UrlEncode(workbook)}");

            try
            {
            // The request is waited on synchronously; only the body read is awaited.
            HttpResponseMessage response = httpClient.SendAsync(request).Result;
            if (response.IsSuccessStatusCode)
            {
                byte[] bytes = await response.Content.ReadAsByteArrayAsync();
                // Saved in the user's Downloads folder under the workbook name, replacing any file
                // with that name.
                File.WriteAllBytes(Path.Combine(KnownFolders.GetPath(KnownFolder.Downloads), workbook), bytes);
                Global.Box("The examples were downloaded.\n\nYou'll find them in your Downloads folder.", 
                    Global.AppData.Title, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);

            }
            else
                Global.Box("Failed to download the examples. " + response.ReasonPhrase, 
                    Global.AppData.Title, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
            }
            catch (Exception exc)
            {
                Global.Box("Failed to download the examples. " + exc.Message,
                    Global.AppData.Title, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Opening is tried from the examples URL, then its DataSets subfolder, then local files;
        /// only the last failure reaches the message box.
        /// </summary>
        public void openExample(string workbook, string worksheet = "")
        {
            // DisplayAlerts is saved here and restored in the finally block whatever happens.
            bool alert = Global.Application.DisplayAlerts;

            try
            {
                try
                {
                    //need to suppress the alerts when downloading the examples
                    Global.Application.DisplayAlerts = false;
                    //File does not exist locally and needs to be downloaded.
                    Global.Application.Workbooks.Open($"{AnalyticSolverAddinDomain}{appVersionPath}{examplesFolder}{HttpUtility.UrlEncode(workbook)}");
                    
                }
                catch (Exception)
                {
                    // Only reached when the first URL cannot be opened.
                    try
                    {
                        //if not in the main examples folder try in the DataSets
                        Global.Application.Workbooks.Open($"{AnalyticSolverAddinDomain}{appVersionPath}{examplesFolder}DataSets\\{HttpUtility.UrlEncode(workbook)}");
                    }
                    catch (Exception)
                    {

                        // Used only by the last-resort path below.
                        string commonPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Example Vendor");

                        bool found = false;
                        // ExampleCandidates yields full file paths; the first one that exists is
                        // opened.
                        foreach (string examplesFolder in Global.ExampleCandidates(workbook))
                        {
                            if (System.IO.File.Exists(examplesFolder))
                            {
                                Global.Application.Workbooks.Open(examplesFolder);
                                found = true;
                                break;
                            }
                        }

                        // Fallback: look for the datasets in a DataSets folder
                        // inside or beside the examples folder.
                        if (!found)
                        {
                            // Two more places are tried: a DataSets folder inside the examples
                            // folder and one beside it. Example: examples folder C:\E\Examples
                            // gives C:\E\Examples\DataSets\w.xlsx, then C:\E\DataSets\w.xlsx.
                            foreach (string dataSetsCandidate in new[] {
                                Path.Combine(Global.ExamplesFolder(), "DataSets", workbook),
                                Path.GetFullPath(Path.Combine(Global.ExamplesFolder(), "..", "DataSets", workbook)) })
                            {
                                if (File.Exists(dataSetsCandidate))
                                {
                                    Global.Application.Workbooks.Open(dataSetsCandidate);
                                    found = true;
                                    break;
                                }
                            }
                        }

                        // The last path is opened without an existence check; if it fails, the
                        // outer catch shows the exception message.
                        if (!found)
                            Global.Application.Workbooks.Open(commonPath + "\\DataSets\\" + workbook);
                    }

                }


                try
                {
                    // Activates the named sheet in whichever workbook is active after opening; if
                    // the name is not found, the error is ignored and the workbook stays on the
                    // sheet it opened on.
                    if (!String.IsNullOrEmpty(worksheet))
                        Global.Application.ActiveWorkbook.Worksheets[worksheet].Activate();
                }
                catch (Exception)
                {
                    
                }


            }
            catch (Exception exc)
            {
                Global.Box(exc.Message, null, MessageBoxButtons.OK,
                MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
            }
            finally
            {
                // Runs also when opening failed, so alerts are never left switched off.
                Global.Application.DisplayAlerts = alert;
            }


        }

        /// <summary>
        /// Workbooks is indexed by name; if no open workbook has that name, the exception is
        /// swallowed and nothing changes.
        /// </summary>
        public void selectWorkbook(string workbook)
        {

            try
            {
                //Select
                Global.Application.Workbooks[workbook].Activate();

            }
            catch (Exception)
            {
                 
            }
        }

        public void UpdateCorrMats(bool bActiveWkb)
        {
        }

        //to be used in order tp run a macro instead of process.start
        //in order to run this method/macro one must go to customUI.xml in AnalyticSolverAddin project and 
        //modify Onaction="UpdateProduct_OnAction()" of the macro "UpdateProduct"
        public int UpdateProduct_OnAction()
        {
            // Returns 0 when the published version equals the current one, 1 when only the first
            // four characters match, 2 otherwise, and -1 on any exception.
            try
            {
                var url = UpdateDomain;
                var request = new HttpRequestMessage(HttpMethod.Get, $"{url}update/RSP.txt");
                HttpResponseMessage response = httpClient.SendAsync(request).Result;

                string newest = response.Content.ReadAsStringAsync().Result;
                var version = Assembly.GetExecutingAssembly().GetName().Version;
                string current = version.ToString();
                if (newest.Substring(1, 8) == current)
                {
                    return 0;
                }
                else if (newest.Substring(1, 4) == current.Substring(0, 4))
                {
                    return 1;
                }
                else 
                    return 2;
            }
            catch
            {

            }
            // Reached only through the catch.
            return -1;
        }

        public string SimTeamsCells()
        {
            // A null report becomes an empty string; on an exception the error is shown and an
            // empty string returned, so callers always get a string.
            try
            {
                string ret = RiskSolver.Reports.TeamsCells.Simulation(Global.Application.ActiveWorkbook);
                return ret == null ? "" : ret;
            }
            catch (Exception e)
            {
                Global.ShowError(e);
                return "";
            }
        }

        public string TeamsCells()
        {
            try
            {
                // The active sheet is cast to Worksheet, so a chart sheet makes the cast throw;
                // the error is shown and an empty string returned.
                string ret = RiskSolver.Reports.TeamsCells.Optimization((Excel.Worksheet)Global.Application.ActiveSheet);
                return ret == null ? "" : ret;
            }
            catch (Exception e)
            {
                Global.ShowError(e);
                return "";
            }
        }

        public void GalleryChart_Action(string strType)
        {

            // True when any dimension is parametric, active in simulation and not locked; it lets
            // the multi-simulation charts open after a single simulation. The collection is
            // disposed once the scan ends.
            bool bContinuousCubeParameters = false;
            using (SolverDimensionCollection sdc = new RiskSolver.RSE.SolverDimensionCollection())
            {
                sdc.Init(Global.Application.ActiveWorkbook);

                for (int i = 0; i < sdc.Count; i++)
                {
                    if (sdc[i].IsParametric && sdc[i].ActiveInSim && !sdc[i].Locked)
                        bContinuousCubeParameters = true;
                }
            }

            // An unrecognised strType opens no chart and shows nothing.
            try
            {
                // Only "CubeSens" is matched case-insensitively; the two-argument Compare calls
                // need exact case. The pages are "senparam&cube=1", "optparam&cube=1" and
                // "param&cube=1".
                if (String.Compare(strType, "CubeSens", true) == 0 || String.Compare(strType, "CubeOpt") == 0
                    || String.Compare(strType, "CubeSim") == 0)
                {
                    var chartType = String.Compare(strType, "CubeSens", true) == 0 ? "senparam" :
                        String.Compare(strType, "CubeOpt") == 0 ? "optparam" : "param";
                    Global.ResourceLocator.ShowOverlayPage($"{chartType}&cube=1");
                }
                else if (String.Compare(strType, "Sensitivity", true) == 0)
                {
                    Global.ResourceLocator.ShowOverlayPage("senparam");
                }
                else if (String.Compare(strType, "MultiOpt", true) == 0)
                {
                    // Needs at least two optimizations run on the active sheet; the simulation
                    // checks below count per workbook instead.
                    if (Global.ResourceLocator.GetNumExecutedOpt(Global.Application.ActiveSheet) <= 1)
                    {
                        Global.Box(Global.ExcelMainWindow, "This chart needs more than one optimization.\n\n" +
                           "It compares the results of several optimizations. Set Optimizations to Run to 2 or more (Platform tab of the task pane, under Optimization Model), solve the model, then open the chart again.",
                           null, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }
                    Global.ResourceLocator.ShowOverlayPage("optmon");
                }
                else if (String.Compare(strType, "MultiParamOpt", true) == 0)
                {
                    Global.ResourceLocator.ShowOverlayPage("optparam");
                }
                else if (String.Compare(strType, "MultiSim", true) == 0)
                {
                    // The event is tracked before the page is shown, as in each simulation chart
                    // branch.
                    Global.ResourceLocator.TrackEvent("SimulationChart", "Menu");
                    Global.ResourceLocator.ShowOverlayPage("param");
                }
                else if (String.Compare(strType, "OverlayMultiOut", true) == 0)
                {
                    // Needs at least one simulation in the active workbook.
                    if (Global.ResourceLocator.GetNumExecutedSim(Global.Application.ActiveWorkbook) <= 0)
                    {
                        Global.ShowError("Run the simulation first.\n\nThere are no simulation results to show yet.",
                        MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    }
                    Global.ResourceLocator.TrackEvent("SimulationChart", "Menu");
                    // An empty page string is passed for this chart.
                    Global.ResourceLocator.ShowOverlayPage("");
                }
                else if (String.Compare(strType, "OverlayMultiSim", true) == 0)
                {
                    if (Global.ResourceLocator.GetNumExecutedSim(Global.Application.ActiveWorkbook) <= 0) {
                        Global.ShowError("Run the simulation first.\n\nThere are no simulation results to show yet.",
                            MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    }
                    // Needs two or more simulations unless continuous cube parameters exist.
                    // Example: one simulation and an unlocked parametric dimension active in
                    // simulation still opens the chart.
                    if (Global.ResourceLocator.GetNumExecutedSim(Global.Application.ActiveWorkbook) <= 1 && !bContinuousCubeParameters) {
                        Global.ShowError("This chart needs more than one simulation.\n\n" +
                            "It compares the results of several simulations. Set Simulations to Run to 2 or more (Platform tab of the task pane, under Simulation Model), simulate, then open the chart again.",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }
                    Global.ResourceLocator.TrackEvent("SimulationChart", "Menu");
                    Global.ResourceLocator.ShowOverlayPage("overlay&sims=1");
                }
                else if (String.Compare(strType, "TrendMultiOut", true) == 0)
                {
                    if (Global.ResourceLocator.GetNumExecutedSim(Global.Application.ActiveWorkbook) <= 0)
                    {
                        Global.ShowError("Run the simulation first.\n\nThere are no simulation results to show yet.",
                            MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    }
                    Global.ResourceLocator.TrackEvent("SimulationChart", "Menu");
                    Global.ResourceLocator.ShowOverlayPage("trend");
                }
                else if (String.Compare(strType, "TrendMultiSim", true) == 0)
                {
                    if (Global.ResourceLocator.GetNumExecutedSim(Global.Application.ActiveWorkbook) <= 0){
                        Global.ShowError("Run the simulation first.\n\nThere are no simulation results to show yet.",
                            MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    } 
                    if (Global.ResourceLocator.GetNumExecutedSim(Global.Application.ActiveWorkbook) <= 1 && !bContinuousCubeParameters){
                        Global.ShowError("This chart needs more than one simulation.\n\n" +  
                            "It compares the results of several simulations. Set Simulations to Run to 2 or more (Platform tab of the task pane, under Simulation Model), simulate, then open the chart again.",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }

                    Global.ResourceLocator.TrackEvent("SimulationChart", "Menu");
                    Global.ResourceLocator.ShowOverlayPage("trend&sims=1");
                }
                else if (String.Compare(strType, "BoxWhiskerMultiOut", true) == 0)
                {
                    if (Global.ResourceLocator.GetNumExecutedSim(Global.Application.ActiveWorkbook) <= 0)
                    {
                        Global.ShowError("Run the simulation first.\n\nThere are no simulation results to show yet.",
                            MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    }
                    Global.ResourceLocator.TrackEvent("SimulationChart", "Menu");
                    Global.ResourceLocator.ShowOverlayPage("box");
                }
                else if (String.Compare(strType, "BoxWhiskerMultiSim", true) == 0)
                {
                    if (Global.ResourceLocator.GetNumExecutedSim(Global.Application.ActiveWorkbook) <= 0)
                    {
                        Global.ShowError("Run the simulation first.\n\nThere are no simulation results to show yet.",
                            MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    }
                    if (Global.ResourceLocator.GetNumExecutedSim(Global.Application.ActiveWorkbook) <= 1 && !bContinuousCubeParameters)
                    {
                        Global.ShowError("This chart needs more than one simulation.\n\n" +
                            "It compares the results of several simulations. Set Simulations to Run to 2 or more (Platform tab of the task pane, under Simulation Model), simulate, then open the chart again.",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }
                    Global.ResourceLocator.TrackEvent("SimulationChart", "Menu");
                    Global.ResourceLocator.ShowOverlayPage("box&sims=1");
                }
            }
            catch (Exception e)
            {
                // An exception from any branch is shown, and no page is opened.
                Global.ShowError(e);
            }
        }
    }
}
