/*
 * Sends a model file to the cloud modelling service and opens its editor in the browser, builds a
 * dashboard extension folder from local and downloaded templates, and implements the ribbon
 * callbacks for distributions, simulation, settings, correlations and chart pop-ups. The upload
 * and the extension builder both use the shared httpClient and the server domain fields, and the
 * upload always deletes its temporary input files afterwards. Most ribbon callbacks first call
 * CheckProblem, which builds and disposes a Problem on the active workbook, so a workbook that
 * fails that check never reaches the action. Correlation and pop-up settings are kept in workbook
 * names or ModelChartParams and written back at workbook level. A few string helpers derive keys
 * and XOR-and-Base64 encode text.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Web;
using Microsoft.Office.Interop.Excel;
using Newtonsoft.Json.Linq;

namespace RS
{
    public partial class RSInterface
    {
        /// <summary>
        /// Collects any attachments before the try so that the finally block can delete them on
        /// every exit. The model is sent by PUT to /api/model/{modelName}. The new model id is
        /// taken from the response Location header and combined with the user id from the sheet.
        /// These are passed through CreateJWT into a browser sign-in that returns to the editor.
        /// Every failure is reported on the status bar and in a message box rather than thrown.
        /// </summary>
        public void UploadModeltoRason(string strFile, string token, string modelName, bool bSepData, string exportDir = null)
        {
            List<string> extraFiles = new List<string>();
            // A fitted model is recognised only by exportDir naming an existing directory; a
            // missing directory falls back to the single-file path.
            bool isFittedModel = !string.IsNullOrEmpty(exportDir) && Directory.Exists(exportDir);
            if (isFittedModel)
            {
                foreach (string path in Directory.GetFiles(exportDir))
                {
                    // strFile may sit inside exportDir; it is skipped here because it is always
                    // sent as the RasonModel part below.
                    if (!string.Equals(path, strFile, StringComparison.OrdinalIgnoreCase))
                        extraFiles.Add(path);
                }
            }
            else
            {
                // For example C:\tmp\model.json gives C:\tmp\model.csv, which is attached only
                // when bSepData is set and the file exists.
                string csvPath = Path.ChangeExtension(strFile, ".csv");
                if (bSepData && File.Exists(csvPath))
                    extraFiles.Add(csvPath);
            }
            try
            {

                // The check runs inside the try so that the finally still deletes the temporary
                // files when the name is rejected.
                if (!IsValidModelName(modelName))
                {
                    RiskSolver.Global.ResourceLocator.SetStatusBar("Unable to upload model to rason.com: Invalid model name. ", 2);
                    RiskSolver.Global.ShowError(string.Format("Invalid model name: '{0}'. Please ensure that the model name is not empty and consists only of letters, numbers, spaces, and the characters $ - _ , + ' ( )", modelName));
                    return;
                }

                Worksheet activeSheet = RiskSolver.Global.Application.ActiveSheet;
                activeSheet.Name.Replace(" ", "_");

                string url;
                url = RasonServerDomain + "/api/model/" + modelName;

                // A lone model goes as a raw JSON body, while a model with attachments goes as
                // multipart form data; both carry the bearer token.
                var request = new HttpRequestMessage(HttpMethod.Put, url);
                request.Headers.Add("Authorization", "bearer " + token);

                if (extraFiles.Count == 0)
                {
                    byte[] textBytes = ReadFile(strFile);
                    request.Content = new ByteArrayContent(textBytes);
                    request.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
                    request.Content.Headers.ContentLength = textBytes.Length;
                }
                else
                {
                    // The model part is named RasonModel. Each attachment part uses its file name
                    // as both field name and file name, with a content type chosen from its
                    // extension.
                    var form = new MultipartFormDataContent();
                    var jsonPart = new ByteArrayContent(File.ReadAllBytes(strFile));
                    jsonPart.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse("application/json");
                    form.Add(jsonPart, "RasonModel", Path.GetFileName(strFile));
                    foreach (string path in extraFiles)
                    {
                        string fileName = Path.GetFileName(path);
                        var part = new ByteArrayContent(File.ReadAllBytes(path));
                        part.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse(RasonAttachmentMimeType(path));
                        form.Add(part, fileName, fileName);
                    }
                    request.Content = form;
                }
                HttpResponseMessage response;
                // Blocks on the asynchronous send, so the calling thread waits for the whole
                // upload.
                response = httpClient.SendAsync(request).Result;

                if (!response.IsSuccessStatusCode)
                {
                    // The error body is shown as is unless it parses as a JSON object with an
                    // Exception field, in which case only that field is shown. A body that is not
                    // JSON makes Parse throw, and that exception is swallowed.
                    var body = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    try
                    {
                        var obj = Newtonsoft.Json.Linq.JObject.Parse(body);
                        if (obj["Exception"] != null)
                            body = obj["Exception"].Value<string>();
                    }
                    catch (Exception) { }
                    RiskSolver.Global.ResourceLocator.SetStatusBar("Error uploading model to rason.com.", 512);
                    RiskSolver.Global.ShowError(body);
                    return;
                }

                // The model id is the last segment of the Location path; for example
                // /api/model/abc123 gives abc123.
                Uri result = response.Headers.Location;
                int pos = result.LocalPath.LastIndexOf('/');
                string modelid = result.LocalPath.Substring(pos + 1);

                Dictionary<string, string> claims = new Dictionary<string, string>();

                // The user id comes from the sheet-level name solver_userid, whose RefersTo looks
                // like =12345; an empty value or =0 means no signed-in user. This check comes
                // after the PUT, so the model is already stored on the server when it fails.
                string userid = activeSheet.Names.Item("solver_userid").RefersTo.ToString();

                if (string.IsNullOrEmpty(userid) || userid == "=0")
                {

                    RiskSolver.Global.ResourceLocator.SetStatusBar("Error uploading model to rason.com.", 512);
                    RiskSolver.Global.ShowError("Sign in to deploy this model.\n\nDeploying to RASON runs through your Northgate account, and you are not signed in.", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    return;
                }

                // Substring(1) drops the leading '=', so =12345 yields the claim value 12345.
                claims.Add("userid", userid.Substring(1));
                string jwt1 = CreateJWT(claims);

                // The value is encoded twice. The inner call escapes the model id as a query value
                // inside the editor path, and the outer call escapes the whole path so it travels
                // intact as the returnUrl parameter.
                string redirectUrl = HttpUtility.UrlEncode("/Editor/ModelEditor?mid=" + HttpUtility.UrlEncode(modelid));

                // Opens the sign-in page in the default browser, which then redirects to the
                // editor for the new model.
                System.Diagnostics.Process.Start(new Uri(RasonDomain + "/Account/Login?jwt=" + jwt1 + "&returnUrl=" + redirectUrl).ToString());

                return;
            }
            catch (Exception ex)
            {
                RiskSolver.Global.ResourceLocator.SetStatusBar("Error uploading model to rason.com.", 512);
                RiskSolver.Global.ShowError(ex);
                return;
            }
            finally
            {
                // Cleanup runs on every exit path, including validation failures and errors. Each
                // delete is guarded so that one locked file does not stop the others.
                try { if (File.Exists(strFile)) File.Delete(strFile); } catch { }
                foreach (string path in extraFiles)
                {
                    try { if (File.Exists(path)) File.Delete(path); } catch { }
                }
                // The export directory is removed only for fitted models, that is only when it
                // existed at the start.
                if (isFittedModel)
                {
                    try
                    {
                        if (Directory.Exists(exportDir))
                            Directory.Delete(exportDir, true);
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Maps an attachment's extension, case-insensitively, to a content type. A .txt file is
        /// sent as text/csv like .csv, and any other extension, including none, as
        /// application/octet-stream.
        /// </summary>
        static string RasonAttachmentMimeType(string path)
        {
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".json": return "application/json";
                case ".xml": return "application/xml";
                case ".csv":
                case ".txt": return "text/csv";
                default: return "application/octet-stream";
            }
        }

        /// <summary>
        /// Copies every file of sourceDirName into destDirName, overwriting files of the same name,
        /// and recurses into subdirectories when copySubDirs is true. A missing source throws
        /// DirectoryNotFoundException before anything is created, and an absent destination is
        /// created.
        /// </summary>
        static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            // Get the subdirectories for the specified directory.
            DirectoryInfo sourceDirectory = new DirectoryInfo(sourceDirName);

            if (!sourceDirectory.Exists)
            {
                throw new DirectoryNotFoundException(
                    "Source directory does not exist or could not be found: "
                    + sourceDirName);
            }


            DirectoryInfo[] dirs = sourceDirectory.GetDirectories();

            // If the destination directory doesn't exist, create it.
            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }

            // Get the files in the directory and copy them to the new location.
            FileInfo[] files = sourceDirectory.GetFiles();
            foreach (FileInfo file in files)
            {
                string temppath = Path.Combine(destDirName, file.Name);
                file.CopyTo(temppath, true);
            }

            // If copying subdirectories, copy them and their contents to new location.
            if (copySubDirs)
            {
                foreach (DirectoryInfo subdir in dirs)
                {
                    string temppath = Path.Combine(destDirName, subdir.Name);
                    DirectoryCopy(subdir.FullName, temppath, copySubDirs);
                }
            }
        }

        /// <summary>
        /// Copies the local TableauExtension template folder from curdir into folderPath and
        /// downloads current template files over those copies. It then fills the placeholders in
        /// solver.js with the model, a token from getToken, flags and the server domain.
        /// fittedModel switches both the script template and the data inserted into it. Errors are
        /// shown in a message box and not rethrown, so the returned task completes normally.
        /// </summary>
        public async Task TableauAddin(string rasonModel, string folderPath, string custid, string curdir, string modelName, bool fittedModel = false)
        {

            try
            {
                string workingDir = folderPath;

                DirectoryCopy(Path.Combine(curdir, "TableauExtension"), workingDir, true);

                // Leaves exactly one solver.js. For fitted models the fitted script is renamed
                // over it; otherwise the unused fitted script is deleted.
                if (fittedModel)
                {
                    File.Delete(Path.Combine(workingDir, "solver.js"));
                    File.Move(Path.Combine(workingDir, "solver-fitted.js"), Path.Combine(workingDir, "solver.js"));
                }
                else
                {
                    File.Delete(Path.Combine(workingDir, "solver-fitted.js"));
                }
                // Keys are the download URLs and values are the local targets, so the downloads
                // overwrite the copied templates. Solver.txt is saved as Extensions\solver.trex,
                // which relies on the copied folder containing an Extensions subfolder.
                var filesToDownload = new Dictionary<string, string>
                {
                    {
                        $"{AnalyticSolverDomain}/Templates/Tableau/{(fittedModel?"solver-fitted.js":"solver2050.js")}",
                        Path.Combine(workingDir, "solver.js")
                    },
                    {
                        $"{AnalyticSolverDomain}/Templates/Tableau/tableau.js",
                        Path.Combine(workingDir, "tableau.js")
                    },
                    {
                        $"{AnalyticSolverDomain}/Templates/Tableau/index.html",
                        Path.Combine(workingDir, "index.html")
                    },
                    {
                        $"{AnalyticSolverDomain}/Templates/Tableau/Solver.txt",
                        Path.Combine(Path.Combine(workingDir, "Extensions"), "solver.trex")
                    }
                };


                // All downloads start together and are awaited as a group; if any send fails,
                // WhenAll throws and the outer catch reports it.
                var tasks = new List<Task<HttpResponseMessage>>();
                foreach (var file in filesToDownload)
                {
                    var req = new HttpRequestMessage(HttpMethod.Get, file.Key);
                    tasks.Add(httpClient.SendAsync(req));
                }
                await Task.WhenAll(tasks);
                foreach (var task in tasks)
                {
                    var msg = task.Result;
                    // A failed download keeps the copied local template in place.
                    if (!msg.IsSuccessStatusCode)
                        continue;
                    var url = msg.RequestMessage.RequestUri.ToString();
                    // Each response is matched back to its target by its request URL, so
                    // RequestUri.ToString() must reproduce the dictionary key exactly.
                    var path = filesToDownload[url];
                    using (var fs = new FileStream(path, FileMode.Create))
                    {

                        await msg.Content.CopyToAsync(fs);
                    }
                }

                // For a non-fitted model the model file is parsed and, when modelName is given,
                // its modelName property is set. A fitted model leaves viz_json empty.
                string viz_json = "";
                Newtonsoft.Json.Linq.JObject y = null;
                if (!fittedModel)
                {
                    y = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(rasonModel));
                    if (!string.IsNullOrEmpty(modelName))
                        y["modelName"] = modelName;
                    viz_json = y.ToString();
                }

                System.Text.StringBuilder viz_text = new System.Text.StringBuilder(File.ReadAllText(Path.Combine(workingDir, "solver.js")));
                // The placeholder is replaced together with its surrounding quotes, so the model
                // JSON lands in the script as an object literal rather than a string.
                viz_text = viz_text.Replace("\"%RASON_MODEL%\"", viz_json);
                var token = getToken(custid);
                viz_text = viz_text.Replace("%RASON_TOKEN%", token);


                if (!fittedModel)
                {
                    // %OPT% becomes true when the model JSON has a variables property and false
                    // otherwise. %MANAGED_MODEL% becomes true when a model name was supplied.
                    if (y["variables"] != null)
                    {
                        viz_text = viz_text.Replace("\"%OPT%\"", "true");
                    }
                    else
                    {
                        viz_text = viz_text.Replace("\"%OPT%\"", "false");
                    }
                    if (!string.IsNullOrEmpty(modelName))
                        viz_text = viz_text.Replace("\"%MANAGED_MODEL%\"", "true");
                    else
                        viz_text = viz_text.Replace("\"%MANAGED_MODEL%\"", "false");
                }
                else
                {
                    // A fitted model's type, target name and feature list come from the
                    // fitted-info endpoint, called with the same token that goes into the script.
                    var request = new HttpRequestMessage(HttpMethod.Get, RasonServerDomain + "/api/model/" + modelName + "/fitted-info");
                    request.Headers.Add("Authorization", $"Bearer {token}");
                    var res = await httpClient.SendAsync(request);
                    var json = Newtonsoft.Json.Linq.JObject.Parse(await res.Content.ReadAsStringAsync());
                    // Only the Classification and Regression types, compared case-insensitively,
                    // are accepted; any other type throws and is shown as an error.
                    if (!json["type"].ToString().Equals("Classification", StringComparison.OrdinalIgnoreCase) && !json["type"].ToString().Equals("Regression", StringComparison.OrdinalIgnoreCase))
                    {
                        throw new Exception("Only Regression and Classification Fitted Models are supported for Tableau at this time.");
                    }
                    var outcome = json["targetName"].ToString();
                    var cols = "";
                    foreach (var attr in json["features"])
                    {
                        var name = attr["name"].ToString();
                        // Slashes in feature names become underscores, so a/b is inserted as a_b.
                        name = name.Replace('/', '_');
                        cols += "\"" + name + "\"" + ",";
                    }
                    // Trims the list so the template's own quotes can wrap it. For features a and
                    // b, cols is "a","b", and dropping the trailing quote and comma and then the
                    // leading quote leaves a","b. An empty feature list makes Remove throw, which
                    // the outer catch reports.
                    cols = cols.Remove(cols.Length - 2, 2);
                    cols = cols.Substring(1);
                    viz_text = viz_text.Replace("%TARGET%", outcome);
                    viz_text = viz_text.Replace("%COLUMNS%", cols);
                    viz_text = viz_text.Replace("%MODELNAME%", modelName);
                }

                // Applied last, so every template variant receives the server domain.
                viz_text = viz_text.Replace("%RASON_DOMAIN%", RasonServerDomain);

                File.WriteAllText(Path.Combine(workingDir, "solver.js"), viz_text.ToString());
                RiskSolver.Global.Box("The Tableau extension was created.\n\nIt needs Tableau 2018.2 or later.", RiskSolver.Global.AppData.Title, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                RiskSolver.Global.ShowError(ex);

            }

        }
        /// <summary>
        /// Acts as the gate for most ribbon actions. It builds a Problem for the active workbook
        /// only to see whether RSInit succeeds. Any failure is shown in a message box and returns
        /// false, and the Problem is always disposed.
        /// </summary>
        private bool CheckProblem()
        {
            bool bProblem = true;
            RiskSolver.RSE.Problem uProblem = null;
            try
            {
                uProblem = new RiskSolver.RSE.Problem();
                uProblem.RSInit(RiskSolver.Global.Application.ActiveWorkbook);
            }
            catch (Exception e)
            {
                RiskSolver.Global.ShowError(e);
                bProblem = false;
            }
            finally
            {
                if (uProblem != null)
                    uProblem.Dispose();
            }
            return bProblem;
        }

        /// <summary>
        /// Builds a gallery item id from a distribution type. A nonzero type gives its number, so
        /// type 12 gives dt_12, while type 0 falls back to strName and gives dt_ followed by the
        /// name.
        /// </summary>
        internal string MakeDistID(RiskSolver.RSE.Distribution_Type dt, string strName)
        {
            return "dt_" + ((int)dt != 0 ? ((int)dt).ToString() : strName);
        }

        /// <summary>
        /// Decodes ids shaped like those from MakeDistID: the three-character prefix is dropped and
        /// everything from the next underscore is cut, so dt_12_x gives 12. The names dist, Sip,
        /// Resample, Slurp and SimParam, matched case-insensitively, place the matching function
        /// into the selected range. Any other text must parse as an integer distribution type, and
        /// a parse failure is shown in a message box.
        /// </summary>
        public void GalleryDist_Action(string selectedItemId)
        {
            if (!CheckProblem())
                return;

            try
            {
                string strIndex = selectedItemId.Substring(3);
                int nIndex = strIndex.IndexOf('_');
                // nIndex > 0 stops an underscore in the first position from emptying the string.
                if (nIndex > 0)
                    strIndex = strIndex.Substring(0, nIndex);
                if (string.Compare(strIndex, "dist", true) == 0)
                {
                    RiskSolver.Selection.SelectOutput.PlaceFunctionOfRange("Dist");
                    return;
                }
                if (string.Compare(strIndex, "Sip", true) == 0)
                {
                    RiskSolver.Selection.SelectOutput.PlaceFunctionOfRange("PsiSip");
                    return;
                }
                if (string.Compare(strIndex, "Resample", true) == 0)
                {
                    RiskSolver.Selection.SelectOutput.PlaceFunctionOfRange("PsiResample");
                    return;
                }
                if (string.Compare(strIndex, "Slurp", true) == 0)
                {
                    RiskSolver.Selection.SelectOutput.PlaceFunctionOfRange("PsiSlurp");
                    return;
                }
                if (string.Compare(strIndex, "SimParam", true) == 0)
                {
                    RiskSolver.Selection.SelectOutput.PlaceFunctionOfRange("PsiSimParam");
                    return;
                }
                RiskSolver.RSE.Distribution_Type dt = (RiskSolver.RSE.Distribution_Type)int.Parse(strIndex);
                ShowDistribution(dt);
            }
            catch (Exception e)
            {
                RiskSolver.Global.Box(e.Message, RiskSolver.Global.AppData.Title, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.None, System.Windows.Forms.MessageBoxDefaultButton.Button1);
            }
        }

        public void ScatterPlotsReport_Action()
        {
            RiskSolver.MultipleItemsReport.FormModelOutputs.Create(RiskSolver.Global.Application.ActiveWorkbook);
        }

        /// <summary>
        /// Toggles whether the event listener is attached to the application; RunOnce_Action reads
        /// this state to choose between a recalculation and a direct simulation. Failures are
        /// ignored.
        /// </summary>
        public void SimButton_Action()
        {
            try
            {
                if (!RiskSolver.Global.EventListener.Attached)
                    RiskSolver.Global.EventListener.AttachEvent(RiskSolver.Global.Application, true);
                else
                    RiskSolver.Global.EventListener.DetachEvent();
            }
            catch { }
        }

        /// <summary>
        /// Shows the distribution list only after the workbook passes CheckProblem; bNew is passed
        /// through unchanged.
        /// </summary>
        public void DistShowAll_Action(bool bNew)
        {
            if (!CheckProblem())
                return;
            ShowAllDist(bNew);
        }

        /// <summary>
        /// With the listener attached, recalculating the workbook is enough; otherwise a Problem is
        /// built and Simulate(nIndex) is called directly. On the first failure ProcessSimStatus
        /// handles it, and if it returns true the loop retries once with the same Problem. Any
        /// later failure ends the loop silently.
        /// </summary>
        public void RunOnce_Action(int nIndex)
        {
            RiskSolver.RSE.Problem uP = null;
            bool bFirst = true;
            if (RiskSolver.Global.EventListener.Attached)
                RiskSolver.Global.Application.Calculate();
            else
            {
                do
                {
                    bool bShowing = false;
                    try
                    {
                        if (uP == null)
                        {
                            uP = new RiskSolver.RSE.Problem();
                            uP.RSInit(RiskSolver.Global.Application.ActiveWorkbook);
                        }
                        uP.Solver.Simulate(nIndex);
                        break;
                    }
                    catch (Exception)
                    {
                        // bFirst limits status handling to a single retry, so the loop cannot spin
                        // on a failure that keeps recurring.
                        if (bFirst)
                        {
                            bFirst = false;
                            bShowing = RiskSolver.Global.ResourceLocator.ProcessSimStatus(uP);
                            if (bShowing)
                                continue;
                        }
                        break;
                    }
                    finally
                    {
                        // The Problem is kept alive only across the retry and is disposed here on
                        // success, on a second failure or on an unhandled first failure. A failure
                        // in the constructor leaves uP null, so there is nothing to dispose.
                        if (!bShowing && uP != null)
                            uP.Dispose();
                    }
                } while (true);
            }
        }

        public void Settings_Action()
        {
            if (!CheckProblem())
                return;

            // ModelParams is disposed as soon as the dialog closes.
            using (RiskSolver.ModelParams modelParams = new RiskSolver.ModelParams(RiskSolver.Global.Application.ActiveWorkbook))
            {
                modelParams.ShowDlg();
            }
        }
        public void Help_TextAction()
        {
            RiskSolver.Global.ShowHelp();
        }

        /// <summary>
        /// Resolves strItem as an address through the application. Selections over 1000 cells get a
        /// warning and return false, as does any error such as an address that does not resolve.
        /// </summary>
        public bool Input_Save(string strItem)
        {
            bool bOK = true;
            try
            {
                Range rng = RiskSolver.Global.Application[strItem, Type.Missing];
                // CountLarge counts very large selections without overflowing an int.
                if (rng.Cells.CountLarge > 1000)
                {
                    RiskSolver.Global.ShowError("Select no more than 1000 cells.\n\nUp to 1000 uncertain functions can be added at once.", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    return false;
                }
                for (int a = rng.Areas.Count; a > 0; a--)
                    for (int c = rng.Areas[a].Cells.Count; c > 0; c--)
                    {
                    }
            }
            catch (Exception e)
            {
                RiskSolver.Global.ShowError(e);
                return false;
            }
            return bOK;
        }

        /// <summary>
        /// Only the two known button ids act; any other id does nothing after the check.
        /// </summary>
        public void OutButton_Action(string selectedItemId)
        {
            if (!CheckProblem())
                return;
            switch (selectedItemId)
            {
                case "buttonOutInCell": DefineOutputInCell(); break;
                case "buttonOutRefCell": DefineOutputRefCell(); break;
            }
        }

        public void InputButton_Action()
        {
            if (!CheckProblem())
                return;

            DefineInputRefCell();
        }
        /// <summary>
        /// Errors while showing the model form are swallowed.
        /// </summary>
        public void Model_Action()
        {
            try
            {
                RiskSolver.SimModel.frmSimModel.Show(RiskSolver.Global.Application.ActiveWorkbook);
            }
            catch { }
        }
        /// <summary>
        /// Anchors the model form to the top-left cell of the selection. RowColToMousePoint turns
        /// its row and column into screen coordinates, and the form opens at y + h, just below that
        /// cell.
        /// </summary>
        public void ContextModel_OnAction()
        {
            try
            {
                int row = RiskSolver.Global.Application.Selection.Row;
                int col = RiskSolver.Global.Application.Selection.Column;
                int x, y, w, h;
                RiskSolver.Global.RiskUtils.RowColToMousePoint(RiskSolver.Global.Application, row, col, out x, out y, out w, out h);
                RiskSolver.SimModel.frmSimModel.ShowAtPoint(RiskSolver.Global.Application.ActiveWorkbook, new System.Drawing.Point(x, y + h), true);
            }
            catch { }
        }
        public void CertDistAdded()
        {
        }
        /// <summary>
        /// Rebuilds the certified distribution collection from FindAllCertDists. The collection is
        /// cleared, then one entry with all its descriptive fields is added per distribution found.
        /// The catch handles every exception, so the wait cursor is reset after the finally even on
        /// failure, and the collection is always disposed.
        /// </summary>
        public void CertifiedDist_Refresh()
        {
            RiskSolver.Global.Application.Cursor = XlMousePointer.xlWait;
            RiskSolver.RSE.CertifiedDistCollection uCDs = null;
            try
            {
                uCDs = new RiskSolver.RSE.CertifiedDistCollection();
                List<RiskSolver.CertDist> ListDists = RiskSolver.Global.FindAllCertDists();
                uCDs.Clear();
                foreach (RiskSolver.CertDist s in ListDists)
                {
                    {
                        uCDs.Add(s.strCDName, s.fDefaultVal, s.strShortDesc,
                        s.strFullDesc, s.strVersion, s.strAuthor, s.strCopyright,
                        s.strTrademark, s.strHistory);
                    }
                }
            }
            catch (Exception e)
            {
                RiskSolver.Global.Box(e.Message, RiskSolver.Global.AppData.Title, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.None, System.Windows.Forms.MessageBoxDefaultButton.Button1);
            }
            finally
            {
                if (uCDs != null) uCDs.Dispose();
            }
            RiskSolver.Global.Application.Cursor = XlMousePointer.xlDefault;
        }
        /// <summary>
        /// Reads CPop from the chart parameters opened with true. FcnPopUp_Checked reads the same
        /// key from the set opened with false, and ShowGlobalCharts_Checked reads ChGlobalShow from
        /// that set.
        /// </summary>
        public bool VarPopUp_Checked()
        {
            using (RiskSolver.ModelChartParams prm = new RiskSolver.ModelChartParams(RiskSolver.Global.Application.ActiveWorkbook, true))
                return (bool)prm.GetParam("CPop");
        }
        public bool FcnPopUp_Checked()
        {
            using (RiskSolver.ModelChartParams prm = new RiskSolver.ModelChartParams(RiskSolver.Global.Application.ActiveWorkbook, false))
                return (bool)prm.GetParam("CPop");
        }
        public bool ShowGlobalCharts_Checked()
        {
            using (RiskSolver.ModelChartParams prm = new RiskSolver.ModelChartParams(RiskSolver.Global.Application.ActiveWorkbook, false))
                return (bool)prm.GetParam("ChGlobalShow");
        }
        /// <summary>
        /// Reads the workbook name solver_corr and strips a leading '='. A numeric value is used
        /// directly, and anything else is treated as an address whose cell value is parsed. Zero
        /// means off, so =0 gives false and =1 gives true. A missing name or any other failure
        /// leaves the default true.
        /// </summary>
        public bool UseCorrs_GetPressed()
        {
            bool bUse = true;
            try
            {
                string str = RiskSolver.Global.Application.ActiveWorkbook.Names.Item("solver_corr", Type.Missing, Type.Missing).RefersTo;
                if (str.Length > 0 && str[0] == '=')
                    str = str.Substring(1);
                double f;
                if (!double.TryParse(str, out f))
                {
                    str = RiskSolver.Global.Application[str, Type.Missing].Value2;
                    f = double.Parse(str);
                }
                bUse = f == 0 ? false : true;
            }
            catch { }
            return bUse;
        }
        /// <summary>
        /// Stores the switch as solver_corr with the value 1 or 0, the form UseCorrs_GetPressed
        /// parses, and then signals that a model property changed. Errors are shown and not
        /// rethrown.
        /// </summary>
        public void UseCorrs_OnAction(bool b)
        {
            try
            {
                RiskSolver.Global.Application.ActiveWorkbook.Names.Add("solver_corr", b ? "1" : "0", false, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                RiskSolver.Global.ResourceLocator.ModelOrEnginePropertyChanged();
            }
            catch (Exception e)
            {
                RiskSolver.Global.ShowError(e);
                return;
            }
        }
        /// <summary>
        /// The change takes effect only when Apply runs at workbook level, before the parameters
        /// are disposed.
        /// </summary>
        public void VarPopup_OnAction(bool b)
        {
            using (RiskSolver.ModelChartParams prm = new RiskSolver.ModelChartParams(RiskSolver.Global.Application.ActiveWorkbook, true))
            {
                prm.SetParam("CPop", b);
                prm.Apply(RiskSolver.ParamsLevel.Workbook);
            }
        }
        public void FcnPopup_OnAction(bool b)
        {
            using (RiskSolver.ModelChartParams prm = new RiskSolver.ModelChartParams(RiskSolver.Global.Application.ActiveWorkbook, false))
            {
                prm.SetParam("CPop", b);
                prm.Apply(RiskSolver.ParamsLevel.Workbook);
            }
        }
        public void ShowGlobalCharts_OnAction(bool b)
        {
            using (RiskSolver.ModelChartParams prm = new RiskSolver.ModelChartParams(RiskSolver.Global.Application.ActiveWorkbook, false))
            {
                prm.SetParam("ChGlobalShow", b);
                prm.Apply(RiskSolver.ParamsLevel.Workbook);
            }
        }
        /// <summary>
        /// Walks strKey from its last character down to index 4, so the first four characters never
        /// contribute; keys of four characters or fewer give an empty result. Each step combines
        /// the low four bits of the key character with those of the next strPassword character,
        /// whose index wraps to 0 at the end. The 0 to 255 result indexes strMap. A 7-character key
        /// uses indexes 6, 5 and 4 and yields three characters.
        /// </summary>
        public static string MakeKey(string strKey)
        {
            if (string.IsNullOrEmpty(strKey)) return "";
            string strRet = "";
            int nkey = strKey.Length - 1;
            int npsswd = 0;
            while (nkey >= 4)
            {
                if (npsswd >= strPassword.Length)
                    npsswd = 0;
                byte bkey = (byte)(strKey[nkey] & 0xF);
                byte bpsswd = (byte)(strPassword[npsswd] & 0xF);
                // An even key index makes the key nibble the high half, and an odd one makes the
                // password nibble high, so the two halves never overlap.
                if ((nkey % 2) == 0)
                    bkey <<= 4;
                else
                    bpsswd <<= 4;
                strRet += strMap[bkey | bpsswd];
                nkey--;
                npsswd++;
            }
            return strRet;
        }

        /// <summary>
        /// XORs each character with the password character at the same position modulo the password
        /// length, then Base64-encodes the UTF-8 bytes of the result. For example 'A' (65) with 'k'
        /// (107) becomes 42. An empty password with non-empty text throws DivideByZeroException.
        /// </summary>
        public string Encode(string plaintext, string password)
        {
            string encrypted = "";

            for (int i = 0; i < plaintext.Length; i++)
            {
                int passwordlocation = i % password.Length;
                int code = plaintext[i];

                code = code ^ password[passwordlocation];

                encrypted += (char)code;
            }
            return Base64Encode(encrypted);
        }
        public static string Base64Encode(string plainText)
        {
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            return System.Convert.ToBase64String(plainTextBytes);
        }

        public static string Base64Decode(string base64EncodedData)
        {
            var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
            return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
        }
        /// <summary>
        /// Reverses Encode by Base64-decoding to a UTF-8 string and applying the same position-wise
        /// XOR, since XOR with the same character restores the original. The password must match
        /// the one used to encode.
        /// </summary>
        public string Decode(string plaintext, string password)
        {

            string raw = Base64Decode(plaintext);
            string decrypted = "";

            for (int i = 0; i < raw.Length; i++)
            {
                int passwordlocation = i % password.Length;
                int code = raw[i];

                code = code ^ password[passwordlocation];

                decrypted += (char)code;
            }

            return decrypted;
        }

        /// <summary>
        /// strJson is ignored; the state comes straight from FreezeWeb.
        /// </summary>
        public string Freeze_State(string strJson)
        {
            return RiskSolver.InOutWeb.FreezeWeb.State();
        }
        public string Inputs_Describe(string strJson)
        {
            return RiskSolver.InOutWeb.InputsWeb.Describe(strJson);
        }
        /// <summary>
        /// Publish names are added before freezing. Like Freeze_Undo, this returns an empty JSON
        /// object to the caller.
        /// </summary>
        public string Freeze_Run(string strJson)
        {
            AddPublishNames();
            Freeze();
            return "{}";
        }
        public string Freeze_Undo(string strJson)
        {
            Thaw(false);
            return "{}";
        }
    }
}
