/*
 * Implements Excel command entry points on a partial RSInterface, each reading the active
 * workbook, selection or stored settings through Global and ResourceLocator and then opening an
 * overlay page, showing a Windows Forms dialog, editing the workbook or running a cluster job.
 * Fitting goes from Fit_Action through SetFitOptions, which copies key/value settings from
 * ResourceLocator storage into a frmFitOptions before DoTheFit runs. Cluster runs share the wkb,
 * wkbpath and nNRuns fields: the cluster actions set them, start a worker thread that reads them,
 * pump Windows messages until it ends, then load one result file per run. Two helpers read numbers
 * from sheet-level names.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RiskSolver;
using RiskSolver.RSE;
using static RS.RSInterface;

namespace RS
{
    public partial class RSInterface
    {
        /// <summary>
        /// Copies the data from the service to the dialog. Returns false if service invalid
        /// </summary>
        /// <param name="ff">Dialog to fill out</param>
        internal bool SetFitOptions(RiskSolver.Fitting.frmFitOptions ff)
        {
            // The "terms" entry is the gate: when it is null or empty nothing is copied, the
            // dialog keeps its own defaults and the caller does not fit.
            string unrank = RiskSolver.Global.ResourceLocator.GetStorage("terms");
            if (string.IsNullOrEmpty(unrank))
            {
                return false;
            }

            // A missing or unknown distType value falls to default and leaves _fitType as the
            // dialog set it.
            switch (RiskSolver.Global.ResourceLocator.GetStorage("distType"))
            {
                case "classical":
                    ff._fitType = RiskSolver.Fitting.frmFitOptions.DistType.ClassicOnly;
                    break;
                case "metalog":
                    ff._fitType = RiskSolver.Fitting.frmFitOptions.DistType.MetalogOnly;
                    break;
                case "both":
                    ff._fitType = RiskSolver.Fitting.frmFitOptions.DistType.All;
                    break;
                default:
                    break;
            }
            ff.ucFitOpt.Range = RiskSolver.Global.ResourceLocator.GetStorage("dataLoc");
            // Only the exact lowercase string "true" sets these flags; any other value, including
            // null, gives false.
            ff.ucFitOpt.Shift = RiskSolver.Global.ResourceLocator.GetStorage("shiftedDist") == "true" ? true : false;
            ff.ucFitOpt.Sampletest = RiskSolver.Global.ResourceLocator.GetStorage("sampleTest") == "true" ? true : false;
            // Maps short keys to sort criteria, e.g. "aicc" gives AICc and "kol" gives KS; an
            // unknown or missing key leaves SortType unchanged.
            switch (RiskSolver.Global.ResourceLocator.GetStorage("goodness"))
            {
                case "aic":
                    ff.ucFitOpt.SortType = RiskSolver.RSE.DistFit_SortType.AIC;
                    break;
                case "aicc":
                    ff.ucFitOpt.SortType = RiskSolver.RSE.DistFit_SortType.AICc;
                    break;
                case "chi":
                    ff.ucFitOpt.SortType = RiskSolver.RSE.DistFit_SortType.CS;
                    break;
                case "kol":
                    ff.ucFitOpt.SortType = RiskSolver.RSE.DistFit_SortType.KS;
                    break;
                case "ad":
                    ff.ucFitOpt.SortType = RiskSolver.RSE.DistFit_SortType.AD;
                    break;
                case "bic":
                    ff.ucFitOpt.SortType = RiskSolver.RSE.DistFit_SortType.BIC;
                    break;
                case "bicc":
                    ff.ucFitOpt.SortType = RiskSolver.RSE.DistFit_SortType.BICc;
                    break;
                case "ml":
                    ff.ucFitOpt.SortType = RiskSolver.RSE.DistFit_SortType.ML;
                    break;
                default:
                    break;
            }
            // Any dataType other than exactly "continuous", including null, marks the sample as
            // not continuous.
            ff.ucFitOpt._sampleIsCont = RiskSolver.Global.ResourceLocator.GetStorage("dataType") == "continuous" ? true : false;

            ff.ucMeta.refEditY.Text = RiskSolver.Global.ResourceLocator.GetStorage("probabilitiesLoc");
            // Reuses the "terms" value read at the top, which is known to be non-empty here.
            ff.ucMeta.refEditRank.Text = unrank;
            ff.ucMeta.refEditLB.Text = RiskSolver.Global.ResourceLocator.GetStorage("lowerBound");
            ff.ucMeta.refEditUB.Text = RiskSolver.Global.ResourceLocator.GetStorage("upperBound");
            ff.boundsFlags = RiskSolver.Global.ResourceLocator.GetStorage("boundsFlags");

            // Only "terms" is removed, so a later call without a fresh "terms" entry returns false
            // even though the other keys are still stored.
            RiskSolver.Global.ResourceLocator.DeleteStorage("terms");

            return true;
        }

        /// <summary>
        /// Starts a fit from the current selection. A single cell that is a simulation output is
        /// fitted from simulated data through the web fit page, and any other range goes through
        /// the options dialog. A selection that is not a Range, such as a chart, does nothing.
        /// </summary>
        public void Fit_Action(bool bDiscrete)
        {
            try
            {
                if (Global.Application.Selection is Range)
                {
                    bool bInput, bOutput;
                    string strName, strCell;
                    bool isSingle = ((Range)Global.Application.Selection).Cells.Count == 1;
                    // Absolute, external address of the active cell, qualified by workbook and
                    // sheet, used as the key for the input/output lookup; strCell receives the
                    // cell reference that lookup reports.
                    string strKey = Global.Application.ActiveCell.get_Address(true, true, XlReferenceStyle.xlA1, true, Type.Missing);
                    Global.DoesContainInputOutput(Global.Application.ActiveWorkbook, strKey, out bInput, out bOutput, out strName, out strCell);
                    // Both conditions are needed: a multi-cell selection whose active cell is an
                    // output still takes the dialog branch.
                    if (bOutput && isSingle)
                    {
                        // Returns without fitting when CheckSimPerformed reports false for this
                        // cell.
                        if (!Global.CheckSimPerformed(strCell))
                            return;

                        // A sim value of -1 selects the simulation data, as the inline note says;
                        // the object is serialised without indentation for FitWeb.Start.
                        JObject jsonObject = new JObject
                        {
                            ["cell"] = strCell,
                            ["output"] = true,
                            ["discrete"] = bDiscrete,
                            ["sim"] = -1   //Sim data
                        };
                        string strJSON = jsonObject.ToString(Formatting.None);
                        RiskSolver.InOutWeb.FitWeb.Start(strJSON);
                        return;
                    }
                    else
                    {
                        RiskSolver.Fitting.IFitConsumer sv = new RiskSolver.Fitting.FitConsumer();
                        // The using block disposes the options form once the fit has finished or
                        // been skipped.
                        using (RiskSolver.Fitting.frmFitOptions ff = new RiskSolver.Fitting.frmFitOptions(sv, bDiscrete))
                        {
                            // SetFitOptions reads its values from ResourceLocator storage after
                            // this call; when "terms" is not present afterwards, no fit is done.
                            RiskSolver.Global.ResourceLocator.ShowFitDialog(false, bDiscrete);
                            if (SetFitOptions(ff))
                            {
                                ff.DoTheFit();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the lookup, dialog or fit is reported to the user here rather
                // than passed to Excel.
                Global.ShowError(ex);
            }
        }

        public void Decision_Action()
        {
        }

        public void Normal_Action()
        {
        }

        public void Recourse_Action()
        {
        }

        /// <summary>
        /// Finds the correlation matrix identified by range and name in the active workbook and
        /// removes all of its titles. A Problem is created and initialised on the workbook to build
        /// the collection, and is disposed in finally on every path. A matrix that is not found is
        /// ignored, and exceptions end the method without a message.
        /// </summary>
        public void Delete_CorrMatrix(string strRange, string strName)
        {
            RiskSolver.RSE.Problem p = null;
            try{
                p = new Problem();
                p.RSInit(RiskSolver.Global.Application.ActiveWorkbook);
                RiskSolver.SimModel.CorrelationCollection CorrMatrixColl = new RiskSolver.SimModel.CorrelationCollection(p, (_Workbook)RiskSolver.Global.Application.ActiveWorkbook);
                RiskSolver.SimModel.CorrelationMatrix CorrMatrix = CorrMatrixColl.FindMatrix(strRange, strName);
                if (CorrMatrix != null)
                    CorrMatrix.DeleteAllTitles();
                return;
            }
            catch
            {
            }
            finally
            {
                // p is still null only when the Problem constructor itself threw.
                if( p!=null)
                   p.Dispose();
            }
        }

        public void NormalCon_Action()
        {
        }

        public void ChanceCon_Action()
        {
        }

        public void VariableCon_Action()
        {
        }

        /// <summary>
        /// Inserts a Simulation Model Sensitivity Analysis, Parameters Dialog.
        /// </summary>
        /// <remarks>Invoked from custom Ribbon button, called by direct COM interface within Excel.</remarks>
        public void DoSensitivityAnalysis_Action()
        {
            try
            {
                // Opens the overlay page with key senparam and report=1; failures go to ShowError.
                RiskSolver.Global.ResourceLocator.ShowOverlayPage("senparam&report=1");
            }
            catch (Exception ex)
            {
                Global.ShowError(ex);
            }


        }

        /// <summary>
        /// Returns the ParameterAnalysis value from a defaults file on the server, or 1000000 when
        /// the request, the JSON parse or the key lookup fails. Both the send and the body read
        /// block the calling thread through .Result.
        /// </summary>
        public int getMaxDefault()
        {
            int defaultMax = 1000000;

            try
            {
                //Get the default from the server
                JToken token = null;
                string uri = AnalyticSolverDomain + "/update/defaults.txt";
                var requestMessage = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, uri);
                var response = httpClient.SendAsync(requestMessage).Result;
                var responsestring = response.Content.ReadAsStringAsync().Result;
                JObject info = JObject.Parse(responsestring);
                // A token that cannot convert to int throws here, and the catch then returns the
                // default.
                if (info.TryGetValue("ParameterAnalysis", out token))
                    defaultMax = (int)token;
                return defaultMax;

            }
            catch (Exception ex)         // Exception handling
            {
            }
            return defaultMax;
        }


        /// <summary>
        /// Inserts a Optimization Parameter Analysis Dialog.
        /// </summary>
        /// <remarks>Invoked from custom Ribbon button, called by direct COM interface within Excel.</remarks>
        public void DoOptParameterAnalysis_Action()
        {
            try
            {
                // Opens the overlay page with key optparam and report=1; failures go to ShowError.
                RiskSolver.Global.ResourceLocator.ShowOverlayPage("optparam&report=1");
            }
            catch (Exception ex)
            {
                Global.ShowError(ex);
            }
        }

        /// <summary>
        /// Inserts a Simulation Parameter Analysis Dialog.
        /// </summary>
        /// <remarks>Invoked from custom Ribbon button, called by direct COM interface within Excel.</remarks>
        public void DoSimParameterAnalysis_Action()
        {
            try
            {
                // Opens the overlay page with key param and report=1; failures go to ShowError.
                RiskSolver.Global.ResourceLocator.ShowOverlayPage("param&report=1");
            }
            catch (Exception ex)
            {
                Global.ShowError(ex);
            }

        }

        public string GetPsiLocation()
        {
            // Returns whatever reference text SelectRangeInputBox gives back for the chosen cell.
            return Global.SelectRangeInputBox("Please select a cell to place the Psi function.");
        }

        public string SelectRange(string strFormula, string strMessage)
        {
            return Global.SelectRangeInputBox(strMessage);
        }

        public int RS_BeginModalState()
        {
            // The returned ID is the value RS_EndModalState expects back to end this modal state.
            return Global.BeginModalState();
        }

        public void RS_EndModalState(int nID)
        {
            Global.EndModalState(nID);
        }

        /// <summary>
        /// Shows Analyze dialog.
        /// </summary>
        /// <remarks>Invoked from custom Ribbon button, called by direct COM interface within Excel.</remarks>
        public bool ShowMultiSimDialog()
        {
            // Stops with a warning when the active workbook has no simulation results.
            if (!Global.ResourceLocator.SimPerformed(Global.Application.ActiveWorkbook))
            {
                Global.ShowError("Run the simulation first.\n\nThere are no simulation results to show yet.",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                 return false;
            }

            // A dimension counts only when it is parametric, active in simulation and not locked;
            // one such dimension is enough.
            bool bHasParams = false;
            // The using block disposes the dimension collection once the scan is done.
            using (SolverDimensionCollection sdc = new SolverDimensionCollection())
            {
                sdc.Init(Global.Application.ActiveWorkbook);
                for(int i=0; i<sdc.Count; i++)
                    if (sdc[i].IsParametric && sdc[i].ActiveInSim && !sdc[i].Locked)
                        bHasParams = true;
            }

            // A single executed simulation is allowed only with such a parameter; e.g. 1 executed
            // simulation and no parameter shows the message, while 1 with a parameter goes on to
            // the chart.
            if (Global.ResourceLocator.GetNumExecutedSim(Global.Application.ActiveWorkbook) < 2 && !bHasParams)
            {
                Global.ShowError("This chart needs more than one simulation.\n\nIt compares the results of several simulations. Set Simulations to Run to 2 or more (Platform tab of the task pane, under Simulation Model), simulate, then open the chart again.",
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }

            // just have the chart show it
            Global.ResourceLocator.ShowOverlayPage("stats&sims=1");

            // Returns false on every path, including after the page has been opened.
            return false;
        }

        /// <summary>
        /// Inserts a Simulation Model Cell Calc, Data Location dialog.
        /// </summary>
        /// <remarks>Invoked from custom Ribbon button, called by direct COM interface within Excel.</remarks>
        public bool ShowDistDialog(ref string strFcnLocation, out string strName, out string strDataLocation, 
            out string strType, out string strOrigin, out bool bOutput, out bool bColumnwise)
        {
            // Out parameters get values before the dialog opens so they are assigned on cancel
            // too: empty strings, no output, columnwise.
            strOrigin = strName = strDataLocation = strType = "";
            bOutput = false;
            bColumnwise = true;

            RiskSolver.SimModelItems.frmDistData form = new RiskSolver.SimModelItems.frmDistData(strFcnLocation);
            // Modal dialog owned by Excel's main window; only OK copies the form's values back.
            if (form.ShowDialog(Global.ExcelMainWindow) == System.Windows.Forms.DialogResult.OK)
            {
                strFcnLocation = form.FunctionLocation;
                strName = form.AuthorName;
                strDataLocation = form.RangeLocation;
                // strName comes from AuthorName and strType from EncriptionType, as the form
                // exposes them.
                strType = form.EncriptionType;
                strOrigin = form.Origin;
                string strOutLocation;
                bool bAllOutput;
                // bOutput tells whether the chosen data range holds an output; the output location
                // and all-output results are discarded.
                bOutput = Global.DoesContainOutput(Global.Application.ActiveWorkbook, strDataLocation, out strOutLocation, out bAllOutput);
                bColumnwise = form.ColumnWise;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Worker body for SolveCluster_Action. Reads wkb, wkbpath and nNRuns set by the caller,
        /// copies the saved workbook to the cluster share, opens a session named after the active
        /// workbook, runs job kind 0 for nNRuns runs with a MyNotifier, then closes the session.
        /// Runs off the UI thread, and errors are shown through ShowError.
        /// </summary>
        private void Threadfunction()
        {
            try
            {
                RiskSolver.RSE.Environment env = new RiskSolver.RSE.Environment();

                /* Determine where the file is */
                System.IO.FileInfo localCopy = new System.IO.FileInfo(wkbpath + "/" + wkb);
                {
                    /* Look for cluster options */
                    RSPClusterClient.RSPClusterClient ClusterClient1 = new RSPClusterClient.RSPClusterClient();

                    // Cluster settings are read from a new Environment each time the worker runs.
                    ClusterClient1.HeadNode = env.ClusterHeadNode;
                    ClusterClient1.NodeGroup = env.ClusterNodeGroup;
                    ClusterClient1.LoginName = env.ClusterLoginName;
                    ClusterClient1.Password = env.ClusterPassword;
                    ClusterClient1.SharePath = env.ClusterSharePath;
                    ClusterClient1.UnitType = (int)env.ClusterUnits;
                    ClusterClient1.MinUnits = env.ClusterUnitsMin;
                    ClusterClient1.MaxUnits = env.ClusterUnitsMax;
                    // ExcelSDK is 0 when the cluster uses Excel and 1 otherwise.
                    ClusterClient1.ExcelSDK = env.ClusterUseExcel ? 0 : 1;

                    /* Make a copy to the cluster */
                    if (env.ClusterSharePath.EndsWith("/"))
                    {
                        // Adds a separator only when the share lacks one: "X/" and "X" both give
                        // "X/Book.xlsx"; an existing copy on the share is overwritten.
                        localCopy.CopyTo(env.ClusterSharePath + wkb, true);
                    }
                    else
                    {
                        localCopy.CopyTo(env.ClusterSharePath + "/" + wkb, true);
                    }

                    /* Open the session */
                    ClusterClient1.OpenSession(RiskSolver.Global.Application.ActiveWorkbook.Name.ToString());

                    /* Now run the job */
                    MyNotifier cn = new MyNotifier();
                    // Job kind 0 is used here; SimThreadfunction passes 1 with a SimNotifier
                    // instead.
                    ClusterClient1.ClusterRun(0, nNRuns, cn);

                    /* Then close the session */
                    ClusterClient1.CloseSession();
                }
            }
            catch (Exception o)
            {
                // An exception before CloseSession leaves that call unreached.
                Global.ShowError(o);
            }
        }

        /// <summary>
        /// Same sequence as Threadfunction, but it runs job kind 1 with a SimNotifier for
        /// SimCluster_Action.
        /// </summary>
        private void SimThreadfunction()
        {
            try
            {
                RiskSolver.RSE.Environment env = new RiskSolver.RSE.Environment();

                /* Determine where the file is */
                System.IO.FileInfo localCopy = new System.IO.FileInfo(wkbpath + "/" + wkb);
                {
                    /* Look for cluster options */
                    RSPClusterClient.RSPClusterClient ClusterClient1 = new RSPClusterClient.RSPClusterClient();

                    ClusterClient1.HeadNode = env.ClusterHeadNode;
                    ClusterClient1.NodeGroup = env.ClusterNodeGroup;
                    ClusterClient1.LoginName = env.ClusterLoginName;
                    ClusterClient1.Password = env.ClusterPassword;
                    ClusterClient1.SharePath = env.ClusterSharePath;
                    ClusterClient1.UnitType = (int)env.ClusterUnits;
                    ClusterClient1.MinUnits = env.ClusterUnitsMin;
                    ClusterClient1.MaxUnits = env.ClusterUnitsMax;
                    ClusterClient1.ExcelSDK = env.ClusterUseExcel ? 0 : 1;

                    /* Make a copy to the cluster */
                    if (env.ClusterSharePath.EndsWith("/"))
                    {
                        // Same separator handling as in Threadfunction; the copy overwrites any
                        // file of that name on the share.
                        localCopy.CopyTo(env.ClusterSharePath + wkb, true);
                    }
                    else
                    {
                        localCopy.CopyTo(env.ClusterSharePath + "/" + wkb, true);
                    }

                    /* Open the session */
                    ClusterClient1.OpenSession(RiskSolver.Global.Application.ActiveWorkbook.Name.ToString());

                    /* Now run the job */
                    SimNotifier cn = new SimNotifier();
                    ClusterClient1.ClusterRun(1, nNRuns, cn);

                    /* Then close the session */
                    ClusterClient1.CloseSession();
                }
            }
            catch (Exception o)
            {
                // Errors from the copy, session or run are shown here, and CloseSession is not
                // reached.
                Global.ShowError(o);
            }
        }

        /// <summary>
        /// Sets the shared fields before the thread starts, because the worker reads them as soon
        /// as it runs. Waits for the worker, then loads the per-run result files from the cluster
        /// share into a new Problem.
        /// </summary>
        public void SolveCluster_Action(int nNumRuns)
        {
            Thread t = new Thread(new ThreadStart(Threadfunction));
            wkb = Global.Application.ActiveWorkbook.Name.ToString();
            // Saves first so the file on disk, which the worker copies, holds the current edits.
            Global.Application.ActiveWorkbook.Save();
            wkbpath = Global.Application.ActiveWorkbook.Path;
            nNRuns = nNumRuns;
            t.Start();
            // Busy-waits with DoEvents so Excel's message loop keeps running; other UI events,
            // including further commands, can run while the worker is alive.
            while (t.IsAlive)
            {
                System.Windows.Forms.Application.DoEvents();
            }

            Problem prob = new Problem();
            /* Generate the list of RSPResultx.xml files */
            RiskSolver.RSE.Environment env = new RiskSolver.RSE.Environment();

            // Builds a semicolon-separated list numbered from 1, e.g. nNumRuns 2 gives
            // share/RSPResult1.xml;share/RSPResult2.xml, and 0 or fewer gives an empty string.
            string fileset = "";
            string uncfile = env.ClusterSharePath;
            for (int i = 1; i <= nNumRuns; i++)
            {
                fileset = fileset + uncfile + "/RSPResult" + i.ToString() + ".xml";
                if (i < nNumRuns)
                {
                    fileset = fileset + ";";
                }
            }
            // The Solver of a new Problem loads the whole result list in one call.
            prob.Solver.Load(fileset);
        }

        public void SimCluster_Action(int nNumRuns)
        {
            // Sets the shared fields before starting SimThreadfunction; unlike SolveCluster_Action
            // it does not save, so the worker copies the workbook as last saved.
            Thread t = new Thread(new ThreadStart(SimThreadfunction));
            wkb = Global.Application.ActiveWorkbook.Name.ToString();
            wkbpath = Global.Application.ActiveWorkbook.Path;
            nNRuns = nNumRuns;
            t.Start();
            while (t.IsAlive)
            {
                System.Windows.Forms.Application.DoEvents();
            }

            Problem prob = new Problem();
            /* Generate the list of RSPResultx.xml files */
            RiskSolver.RSE.Environment env = new RiskSolver.RSE.Environment();

            // Same result-list construction as SolveCluster_Action, e.g. 3 runs gives three paths
            // joined by two semicolons.
            string fileset = "";
            string uncfile = env.ClusterSharePath;
            for (int i = 1; i <= nNumRuns; i++)
            {
                fileset = fileset + uncfile + "/RSPResult" + i.ToString() + ".xml";
                if (i < nNumRuns)
                {
                    fileset = fileset + ";";
                }
            }
            prob.Solver.Load(fileset);
        }

        public void btnBoxPlot_Click()
        {
        }

        /// <summary>
        /// Reads the sheet-level name str on the active sheet and parses its RefersTo text after
        /// dropping the first character, e.g. "=42" gives 42. Returns 0 when the name is missing,
        /// the active sheet is not a Worksheet, or the text is not an integer, e.g. "=A1" or
        /// "=4.5".
        /// </summary>
        public int getTheNameVal(string str)
        {
            int rv = 0;

            try
            {
                Worksheet ws = (Worksheet)Global.Application.ActiveSheet;
                // Writes the text being parsed to debug output.
                Debug.Print((ws.Names.Item(str, Type.Missing, Type.Missing).RefersTo.ToString()).Substring(1));
                int.TryParse((ws.Names.Item(str, Type.Missing, Type.Missing).RefersTo.ToString()).Substring(1), out rv);
                return rv;
            }
            catch (Exception ex)
            {
                rv = 0;
            }
            return rv;
        }

        /// <summary>
        /// Same lookup as getTheNameVal but parsed as a double, e.g. "=2.5" gives 2.5. The parse
        /// uses the current culture, and any failure gives 0.0.
        /// </summary>
        public double getTheNameDouble(string str)
        {
            double rv = 0.0;

            try
            {
                Worksheet ws = (Worksheet)Global.Application.ActiveSheet;
                Debug.Print((ws.Names.Item(str, Type.Missing, Type.Missing).RefersTo.ToString()).Substring(1));
                double.TryParse((ws.Names.Item(str, Type.Missing, Type.Missing).RefersTo.ToString()).Substring(1), out rv);
                return rv;
            }
            catch (Exception ex)
            {
                rv = 0.0;
            }
            return rv;
        }
    }
}
