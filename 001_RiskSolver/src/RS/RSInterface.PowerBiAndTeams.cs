/*
 * Exports optimization and simulation results into Power BI dataset tables, and sends Teams
 * messages or server-built report workbooks, either directly or through a connected page. Both
 * exports follow the same path: load the model into a Problem, check that results exist, get a
 * token, let the user pick or name a dataset in frmDataSets, then for each table delete its rows
 * and post new ones. Each request is built with DatasetRequest, filled with PostRequest and sent
 * with the blocking GetResponse. Teams sends start with StartPagePost. A page post waits on the
 * shared _teamsPageAnswer, which TeamsPosted or TeamsPageClosed completes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BrireVel;
using System.Text;
using System.Threading;
using RiskSolver;
using RiskSolver.RSE;
using static RiskSolver.Global;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace RS
{
    /// <summary>
    /// This class is COM-Visible and contains methods for all menu commands.
    /// The methods in this class are exposed as an OLE automation server, and are
    /// called by the Ribbon, or (if requested) by Rason.
    /// It also contains methods for some Window and Taksbar menu commands.
    /// </summary>
    public partial class RSInterface
    {
        /// <summary>
        /// "Uploads" an Optimization or Simulation solution to Power BI, by creating
        /// a new dataset, adding the tables for a solution, and sending (posting) the
        /// data to Power BI via JSON messages.
        /// </summary>
        /// <returns></returns>
        public async Task ExportOptPowerBI()
        {
            // Declared outside the try so that the finally block can dispose it on every exit,
            // including the early returns.
            Problem p = null;
            // These lists gather rows from every optimization before anything is posted, so each
            // table is sent in a single request.
            List<DecisionVariables> vars = new List<DecisionVariables>();
            List<Constraints> cons = new List<Constraints>();
            List<Objective> obj = new List<Objective>();
            try
            {
                p = new Problem();
                // Loads the model from the active sheet, whereas the simulation export loads the
                // whole active workbook.
                p.RSInit(Global.Application.ActiveSheet);

                // When no optimization has run, this returns before any sign-in or network call;
                // the finally block still disposes p and resets the cursor.
                if (p.Solver.OptimizeStatus == Optimize_Status.NotExecuted)
                {
                    ShowError("Run the optimization first.\n\nThere are no optimization results to export yet.",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // accessToken is a shared field, reused by every request below. A null or empty
                // token ends the export with no message.
                accessToken = await GetAccessToken(new string[] { "https://analysis.windows.net/powerbi/api/Dataset.ReadWrite.All" });

                if (accessToken == null || accessToken == "")
                    return;

                frmDataSets frm = new frmDataSets(accessToken);

                // The dialog gets the token so it can list the user's datasets. Cancel ends the
                // export, and Retry starts it again from the top.
                DialogResult result =  frm.ShowDialog();

                if (result == DialogResult.Cancel)
                    return;

                if (result == DialogResult.Retry)
                {
                    // The restarted export creates its own Problem, token and dialog, while this
                    // call's Problem is still disposed by its own finally block.
                    ExportOptPowerBI();
                    return;
                }

                // Set only after the dialog closes so the user can work in the dialog; the finally
                // block restores the default cursor.
                Cursor.Current = Cursors.WaitCursor;

                string datasetID = "";

                // A typed name takes priority: when the text box has text, a new dataset is
                // created even if a list item is also selected.
                if (System.String.IsNullOrEmpty(frm.txtDataSet.Text))
                {
                    if (frm.lvDataSets.SelectedItems.Count == 0)
                    {
                        ShowError("Choose a dataset.\n\nSelect an existing dataset, or enter a name for a new one.",
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                    // The dataset id is read from the second column of the selected list item.
                    datasetID = frm.lvDataSets.SelectedItems[0].SubItems[1].Text;
                }
                else
                {
                    // Creating a dataset is a POST of the table schema to datasetsUri. The "id" in
                    // the reply becomes datasetID, and if the reply has no "id", ToString on the
                    // null token throws and the catch block reports the failure.
                    HttpRequestMessage request0 = DatasetRequest(datasetsUri, HttpMethod.Post, accessToken);
                    PostRequest(request0, CreateOptJSONScheme(frm.txtDataSet.Text));
                    string response0 = GetResponse(request0);
                    datasetID = JObject.Parse(response0).SelectToken("id").ToString();
                }

                // Setting OptimizationIndex makes the model's result properties return values for
                // optimization i. Rows store it 1-based, so i = 2 gives OptimizationIndex 3.
                for (int i = 0; i < p.Solver.NumOptimizations; i++)
                {
                    p.Solver.OptimizationIndex = i;

                    // DecisionVariables
                    for (int j = 0; j < p.Model.NumVariables[Variable_Type.All]; j++)
                    {
                        var vtemp = p.Model.IndexVariable[j];
                        // Only decision variables are exported here; other variable types are
                        // skipped.
                        if (vtemp.VariableType == Variable_Type.Decision)
                            vars.Add(new DecisionVariables()
                            {
                                Address = ResourceLocator.GetRangeName(vtemp.Name),
                                Value = vtemp.FinalValue[0],
                                LowerBound = vtemp.LowerBound[0],
                                UpperBound = vtemp.UpperBound[0],
                                ReducedCost = vtemp.DualValue[0],
                                AllowIncr = vtemp.DualUpper[0],
                                AllowDecr = vtemp.DualLower[0],
                                OptimizationIndex = i + 1
                            });
                    }
                }

                // Deleting all rows first makes the export replace a table's contents instead of
                // appending; on a newly created dataset the table is already empty.
                var request = DatasetRequest(string.Format("{0}/{1}/tables/{2}/rows", datasetsUri, datasetID, "DecisionVariables"), HttpMethod.Delete, accessToken);
                // GetResponse blocks until the reply arrives and its body is ignored here.
                // HttpClient does not throw on a non-success status, so only a failed send reaches
                // the catch block.
                GetResponse(request);

                // Add the rows to the new table.
                request = DatasetRequest(string.Format("{0}/{1}/tables/{2}/rows", datasetsUri, datasetID, "DecisionVariables"), HttpMethod.Post, accessToken);
                // Each table gets a new request object, because an HttpRequestMessage cannot be
                // sent a second time.
                PostRequest(request, PowerBIExtensionMethods.JSONBuilder.ToJson(vars, PowerBIExtensionMethods.JavaScriptConverter<OutputStats>.GetSerializer()));
                GetResponse(request);

                // Constraints
                request = DatasetRequest(string.Format("{0}/{1}/tables/{2}/rows", datasetsUri, datasetID, "Constraints"), HttpMethod.Delete, accessToken);
                GetResponse(request);

                // The POST request is built here but only filled and sent after the loop below has
                // gathered all constraint and objective rows.
                request = DatasetRequest(string.Format("{0}/{1}/tables/{2}/rows", datasetsUri, datasetID, "Constraints"), HttpMethod.Post, accessToken);

                for (int i = 0; i < p.Solver.NumOptimizations; i++)
                {
                    p.Solver.OptimizationIndex = i;

                    for (int j = 0; j < p.Model.NumFunctions[Function_Type.All]; j++)
                    {
                        var ftemp = p.Model.IndexFunction[j];

                        // One pass over the functions fills two tables: objectives go to obj, and
                        // every other function that is neither uncertain nor a variable bound goes
                        // to cons.
                        if (ftemp.FunctionType == Function_Type.Objective)
                        {
                            obj.Add(new Objective()
                            {
                                Address = ResourceLocator.GetRangeName(ftemp.Name),
                                Value = ftemp.FinalValue[0],
                                OptimizationIndex = i + 1
                            });
                        }
                        else if (ftemp.FunctionType != Function_Type.Uncertain && !ftemp.IsVarBound)
                        {
                            cons.Add(new Constraints()
                            {
                                Address = ResourceLocator.GetRangeName(ftemp.Name),
                                Value = ftemp.FinalValue[0],
                                LowerBound = ftemp.LowerBound[0],
                                UpperBound = ftemp.UpperBound[0],
                                ShadowPrice = ftemp.DualValue[0],
                                Slack = ftemp.Slack[0],
                                Binding = ftemp.Binding[0],
                                AllowIncr = ftemp.DualUpper[0],
                                AllowDecr = ftemp.DualLower[0],
                                OptimizationIndex = i + 1
                            });
                        }
                    }
                }

                // Add the rows to the new table, for constraints
                PostRequest(request, PowerBIExtensionMethods.JSONBuilder.ToJson(cons, PowerBIExtensionMethods.JavaScriptConverter<OutputStats>.GetSerializer()));
                GetResponse(request);

                // Objective
                request = DatasetRequest(string.Format("{0}/{1}/tables/{2}/rows", datasetsUri, datasetID, "Objective"), HttpMethod.Delete, accessToken);
                GetResponse(request);

                // Add the rows to the new table for the objective
                request = DatasetRequest(string.Format("{0}/{1}/tables/{2}/rows", datasetsUri, datasetID, "Objective"), HttpMethod.Post, accessToken);
                PostRequest(request, PowerBIExtensionMethods.JSONBuilder.ToJson(obj, PowerBIExtensionMethods.JavaScriptConverter<OutputStats>.GetSerializer()));
                GetResponse(request);

                // Reached only after all three tables have been cleared and posted.
                Box("The results were exported.", AppData.Title, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                return;
            }
            catch (Exception ex)
            {
                // Any failed step lands here. Tables handled before that step keep their new rows,
                // and the ones after it are not updated.
                ShowError("The export to Power BI did not succeed.\r\n" +
                    "The server returned the error message:\r\n\r\n" + ex.Message
                    + " \r\n\r\nIf you are attempting to export to an existing dataset, the schema might not match.\r\n" +
                    "You can try exporting to a new dataset.");
                return;
            }
            finally
            {
                // Runs after the success return, the early returns and the catch block alike.
                if (p != null)
                    p.Dispose();
                p = null;  // release
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// "Uploads" a Simulation solution to Power BI, by creating
        /// a new dataset, adding the tables for a solution, and sending (posting) the
        /// data to Power BI via JSON messages.
        /// </summary>
        /// <returns></returns>
        public async Task ExportSimPowerBI()
        {
            Problem p = null;
            // Output statistics from every normal simulation are gathered here and posted in a
            // single request.
            List<OutputStats> rows = new List<OutputStats>();
            
            try
            {
                p = new Problem();
                // Loads the model from the whole active workbook.
                p.RSInit(Global.Application.ActiveWorkbook, Type.Missing);

                var found = false;
                // Searches for any simulation that ended with Normal status and stops at the first
                // one. The loops below set SimulationIndex again, so where this search stops does
                // not matter.
                for (int i = 0; i < p.Solver.NumSimulations; i++)
                {
                    p.Solver.SimulationIndex = i;
                    if (p.Solver.SimulateStatus == Simulate_Status.Normal)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    ShowError("Run the simulation first.\n\nThere are no simulation results to export yet.",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // Same token and dataset handling as the optimization export.
                accessToken = await GetAccessToken(new string[] { "https://analysis.windows.net/powerbi/api/Dataset.ReadWrite.All" });

                if (accessToken == null || accessToken == "")
                    return;

                frmDataSets frm = new frmDataSets(accessToken);

                DialogResult result = frm.ShowDialog();

                if (result == DialogResult.Cancel)
                    return;

                if (result == DialogResult.Retry)
                {
                    // Retry starts the export again with a new Problem, token and dialog; this
                    // call's Problem is still disposed by its finally block.
                    ExportSimPowerBI();
                    return;
                }

                Cursor.Current = Cursors.WaitCursor;

                string datasetID = "";

                if (System.String.IsNullOrEmpty(frm.txtDataSet.Text))
                {
                    if (frm.lvDataSets.SelectedItems.Count == 0)
                    {
                        ShowError("Choose a dataset.\n\nSelect an existing dataset, or enter a name for a new one.",
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                    // The dataset id comes from the second column of the selected list item.
                    datasetID = frm.lvDataSets.SelectedItems[0].SubItems[1].Text;
                }
                else
                {
                    HttpRequestMessage request0 = DatasetRequest(datasetsUri, HttpMethod.Post, accessToken);
                    // The schema posted here comes from CreateSimJSONScheme, so a new dataset gets
                    // the simulation tables.
                    PostRequest(request0, CreateSimJSONScheme(frm.txtDataSet.Text));
                    string response0 = GetResponse(request0);
                    datasetID = JObject.Parse(response0).SelectToken("id").ToString();
                }

                // Main, charts
                for (int i = 0; i < p.Solver.NumSimulations; i++)
                {
                    p.Solver.SimulationIndex = i;

                    // Simulations that did not end normally add no rows, but their numbers are
                    // still counted, so SimulationIndex is always i + 1 and may skip values.
                    if (p.Solver.SimulateStatus != Simulate_Status.Normal)
                        continue;

                    for (int j = 0; j < p.Model.NumFunctions[Function_Type.All]; j++)
                    {
                        var ftemp = p.Model.IndexFunction[j];
                        // Only uncertain functions that are not variable bounds get a statistics
                        // row.
                        if (ftemp.FunctionType == Function_Type.Uncertain && !ftemp.IsVarBound)
                        {
                            // Range is derived, not read: a Maximum of 12.5 and a Minimum of 2.5
                            // give a Range of 10.
                            rows.Add(new OutputStats()
                            {
                                Output = ResourceLocator.GetRangeName(ftemp.Name),
                                Mean = ftemp.Statistics.Mean[0],
                                StdDev = ftemp.Statistics.StdDev[0],
                                Variance = ftemp.Statistics.Variance[0],
                                Kurtosis = ftemp.Statistics.Kurtosis[0],
                                Skewness = ftemp.Statistics.Skewness[0],
                                Mode = ftemp.Statistics.Mode[0],
                                Minimum = ftemp.Statistics.Minimum[0],
                                Maximum = ftemp.Statistics.Maximum[0],
                                Range = ftemp.Statistics.Maximum[0] - ftemp.Statistics.Minimum[0],
                                SimulationIndex = i + 1
                            });
                        }
                    }
                }

                // Clear the Output tables
                var request = DatasetRequest(string.Format("{0}/{1}/tables/{2}/rows", datasetsUri, datasetID, "OutputStatistics"), HttpMethod.Delete, accessToken);
                GetResponse(request);

                // Add the rows to the new table.
                request = DatasetRequest(string.Format("{0}/{1}/tables/{2}/rows", datasetsUri, datasetID, "OutputStatistics"), HttpMethod.Post, accessToken);
                PostRequest(request, PowerBIExtensionMethods.JSONBuilder.ToJson(rows, PowerBIExtensionMethods.JavaScriptConverter<OutputStats>.GetSerializer()));
                GetResponse(request);

                // Clear the Output Trials table
                request = DatasetRequest(string.Format("{0}/{1}/tables/{2}/rows", datasetsUri, datasetID, "OutputTrials"), HttpMethod.Delete, accessToken);
                GetResponse(request);

                request = DatasetRequest(string.Format("{0}/{1}/tables/{2}/rows", datasetsUri, datasetID, "OutputTrials"), HttpMethod.Post, accessToken);
                // The trial tables are written as JSON text by hand, and every value is written as
                // a quoted string: an output named Out1 with a trial value of 5 gives "Out1":"5".
                var sb = new StringBuilder();
                int count = 0;
                for (int i = 0; i < p.Solver.NumSimulations; i++)
                {
                    p.Solver.SimulationIndex = i;

                    if (p.Solver.SimulateStatus != Simulate_Status.Normal)
                        continue;

                    // The buffer is reset at the start of each normal simulation and reopened with
                    // the rows array.
                    sb.Clear();
                    sb.Append("{\"rows\":[{");
                    count = 0;
                    // Each trial j becomes one row. It holds that trial's value for every
                    // uncertain function, keyed by range name, followed by SimulationIndex.
                    for (int j = 0; j < p.Solver.NumTrials; j++)
                    {
                        for (int k = 0; k < p.Model.NumFunctions[Function_Type.All]; k++)
                        {
                            var ftemp = p.Model.IndexFunction[k];
                            if (ftemp.FunctionType == Function_Type.Uncertain)
                                sb.Append(string.Format("\"{0}\":\"{1}\",", ResourceLocator.GetRangeName(ftemp.Name), ftemp.AllTrials[0, j]));
                        }
                        sb.Append(string.Format("\"{0}\":\"{1}\",", "SimulationIndex", i + 1));
                        // count holds the rows since the last flush and is tested before it is
                        // incremented. The first batch is therefore posted at 9,002 rows, and
                        // later ones at 9,001, because the reset to 0 is followed by the increment
                        // at the end of the same pass.
                        if (count > 9000 && (j < p.Solver.NumTrials))
                        {
                            count = 0;
                            sb.Append("}]}");
                            PostRequest(request, sb.ToString()); GetResponse(request);
                            // A posted request cannot be sent again, so each batch gets a new POST
                            // request.
                            request = DatasetRequest(string.Format("{0}/{1}/tables/{2}/rows", datasetsUri, datasetID, "OutputTrials"), HttpMethod.Post, accessToken);
                            sb.Clear();
                            sb.Append("{\"rows\":[{");
                        }
                        else if (j < p.Solver.NumTrials - 1)
                        {
                            // Rows are separated by "},{", and only the last trial closes its row
                            // with "}".
                            sb.Append("},{");
                        }
                        else
                        {
                            sb.Append("}");
                        }
                        count++;
                    }
                    // Closes the rows array for this simulation.
                    sb.Append("]}");
                }         
                // Posts whatever the buffer holds after the last loop pass, with the request left
                // by the last batch flush or the one built above.
                PostRequest(request, sb.ToString()); GetResponse(request);

                // Clear the Output Percentiles table
                request = DatasetRequest(string.Format("{0}/{1}/tables/{2}/rows", datasetsUri, datasetID, "OutputPercentiles"), HttpMethod.Delete, accessToken);
                GetResponse(request);

                request = DatasetRequest(string.Format("{0}/{1}/tables/{2}/rows", datasetsUri, datasetID, "OutputPercentiles"), HttpMethod.Post, accessToken);
                for (int i = 0; i < p.Solver.NumSimulations; i++)
                {
                    p.Solver.SimulationIndex = i;

                    if (p.Solver.SimulateStatus != Simulate_Status.Normal)
                        continue;

                    sb.Clear();
                    sb.Clear();
                    sb.Append("{\"rows\":[{");
                    // Every normal simulation gets 99 rows, for j from 0 to 98. Row j holds column
                    // j of each uncertain function's Percentiles. No batching is needed because
                    // the row count is fixed.
                    for (int j = 0; j < 99; j++)
                    {
                        for (int k = 0; k < p.Model.NumFunctions[Function_Type.All]; k++)
                        {
                            var ftemp = p.Model.IndexFunction[k];
                            if (ftemp.FunctionType == Function_Type.Uncertain)
                                sb.Append(string.Format("\"{0}\":\"{1}\",", ResourceLocator.GetRangeName(ftemp.Name), ftemp.Percentiles[0, j]));
                        }
                        sb.Append(string.Format("\"{0}\":\"{1}\",", "SimulationIndex", i + 1));
                        // Row 98 is the last, so it closes with "}" instead of a separator.
                        if (j < 98)
                        {
                            sb.Append("},{");
                        }
                        else
                        {
                            sb.Append("}");
                        }
                    }
                    sb.Append("]}");
                }
                // Sends the percentile rows that remain in the buffer after the loop.
                PostRequest(request, sb.ToString()); GetResponse(request);

                // Clear the Input Trials table
                request = DatasetRequest(string.Format("{0}/{1}/tables/{2}/rows", datasetsUri, datasetID, "InputTrials"), HttpMethod.Delete, accessToken);
                GetResponse(request);

                // Add the trial rows to the new table
                request = DatasetRequest(string.Format("{0}/{1}/tables/{2}/rows", datasetsUri, datasetID, "InputTrials"), HttpMethod.Post, accessToken);
                // Built like the output trials, with the same batching, but it reads the uncertain
                // variables instead of the uncertain functions.
                for (int i = 0; i < p.Solver.NumSimulations; i++)
                {
                    p.Solver.SimulationIndex = i;

                    if (p.Solver.SimulateStatus != Simulate_Status.Normal)
                        continue;

                    sb.Clear();
                    sb.Clear();
                    sb.Append("{\"rows\":[{");
                    count = 0;
                    for (int j = 0; j < p.Solver.NumTrials; j++)
                    {
                        for (int k = 0; k < p.Model.NumVariables[Variable_Type.All]; k++)
                        {
                            var vtemp = p.Model.IndexVariable[k];
                            if (vtemp.VariableType == Variable_Type.Uncertain)
                                sb.Append(string.Format("\"{0}\":\"{1}\",", ResourceLocator.GetRangeName(vtemp.Name), vtemp.AllTrials[0, j]));
                        }
                        sb.Append(string.Format("\"{0}\":\"{1}\",", "SimulationIndex", i + 1));
                        if (count > 9000 && (j < p.Solver.NumTrials))
                        {
                            count = 0;
                            sb.Append("}]}");
                            PostRequest(request, sb.ToString()); GetResponse(request);
                            request = DatasetRequest(string.Format("{0}/{1}/tables/{2}/rows", datasetsUri, datasetID, "InputTrials"), HttpMethod.Post, accessToken);
                            sb.Clear();
                            sb.Append("{\"rows\":[{");
                        }
                        else if (j < p.Solver.NumTrials - 1)
                        {
                            sb.Append("},{");
                        }
                        else
                        {
                            sb.Append("}");
                        }
                        count++;
                    }
                    sb.Append("]}");
                }         
                // Sends the last input-trial batch left in the buffer.
                PostRequest(request, sb.ToString()); GetResponse(request);

                Box("The results were exported.", AppData.Title, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                return;
            }
            catch (Exception ex)
            {
                ShowError("The export to Power BI did not succeed.\r\n" +
                    "The server returned the error message:\r\n\r\n" + ex.Message
                    + " \r\n\r\nIf you are attempting to export to an existing dataset, the schema might not match.\r\n" +
                    "You can try exporting to a new dataset.");
                return;
            }
            finally
            {
                if (p != null)
                    p.Dispose();
                p = null;  
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Constructs a request for a Power BI dataset, for a specific resource (URI), with a specific
        /// HTTP Request type (Method) and an access token for authorization.
        /// </summary>
        /// <param name="datasetsUri">The URI of the resource at Rason (e.g. a dataset)</param>
        /// <param name="method">HTTP Request type, e.g. GET, PUT, or DELETE</param>
        /// <param name="authorizationToken">Access token or authorization token string</param>
        /// <returns></returns>
        public HttpRequestMessage DatasetRequest(String datasetsUri, HttpMethod method, String authorizationToken)
        {
            // Only builds the message, with a Bearer authorization header; nothing is sent until
            // GetResponse or httpClient.SendAsync.
            var request = new HttpRequestMessage(method, datasetsUri)
            {
                Headers = {{ "Authorization", String.Format("Bearer {0}", authorizationToken)}}
            };

            return request;
        }

        public string GetResponse(HttpRequestMessage request)
        {
            // Blocks the calling thread on Result, so a send failure surfaces as an
            // AggregateException. The body text is returned whatever the HTTP status.
            var response = httpClient.SendAsync(request);
            var json = response.Result.Content.ReadAsStringAsync();

            return json.Result;
        }

        public void PostRequest(HttpRequestMessage request, string json)
        {
            // Sets ContentLength from the UTF-8 byte count, not the string length: "é" is one
            // character but two bytes.
            byte[] JSONDataBuffer = UTF8Encoding.UTF8.GetBytes(json);

            ByteArrayContent HttpContent = new ByteArrayContent(JSONDataBuffer);
            HttpContent.Headers.ContentLength = JSONDataBuffer.Length;
            HttpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");

            // Only attaches the body; the caller chooses the method and sends the request.
            request.Content = HttpContent;
        }

        /// <summary>
        /// Posts a report workbook to a Teams channel. The workbook gets created at the server,
        /// from the JSON data posted in the request, and is then sent with the message.
        /// </summary>
        /// <param name="msg_spec">JSON object with the required meta-data</param>
        /// <param name="data">JSON data for the server to build the Excel workbook</param>
        /// <param name="token">JWT token for authentication</param>
        /// <returns></returns>
        public async System.Threading.Tasks.Task SendTeamsReport(string msg_spec, string data, string token, string fileName)
        {
            // Run before the first await, so that the code after each await resumes on this
            // thread.
            UseExcelThread();
            // Sets or clears the pending-page flag in storage before any network work.
            bool page = StartPagePost(msg_spec);
            // The progress indicator stays open through both the workbook step and the message
            // step.
            var progress = RiskSolver.UI.TeamsProgress.Start("Creating the report workbook...");

            byte[] bytes;
            try
            {
                // The server builds the workbook from the posted JSON and returns its bytes; the
                // same token authorizes the call.
                HttpRequestMessage requestReport = DatasetRequest(
                    string.Format("{0}/api/datautil/0/TeamsReport", RasonServerDomain),
                    HttpMethod.Post, token);
                PostRequest(requestReport, data);
                // Awaited here, unlike GetResponse, so Excel's thread is not blocked while the
                // server builds the workbook.
                var response = await httpClient.SendAsync(requestReport);
                bytes = await response.Content.ReadAsByteArrayAsync();

                // PK zip header = a real .xlsx; otherwise the server replied with an error, not a workbook
                if (!response.IsSuccessStatusCode || bytes.Length < 2 || bytes[0] != 0x50 || bytes[1] != 0x4B)
                    throw new TeamsStepException(TeamsReportFailure(response, bytes));
            }
            catch (Exception ex)
            {
                // On failure this method closes the progress indicator and ends any page post
                // itself, before showing the reason and returning.
                RiskSolver.UI.TeamsProgress.End(progress);
                EndPagePost(page);
                Box(ExcelMainWindow, TeamsFailureText("create the report workbook", ex),
                    AppData.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning,
                    MessageBoxDefaultButton.Button1);
                return;
            }

            // On success, the workbook bytes, the progress indicator and the page flag are all
            // handed to SendTeamsMessageCore.
            await SendTeamsMessageCore(msg_spec, fileName, bytes, progress, page);
        }

        /// <summary>
        /// Sends a message to a Teams channel, optionally with an attached file.
        /// </summary>
        /// <param name="msg_spec">JSON object with the required meta-data</param>
        /// <param name="filename">Name of file to attach (w/o extension) or null</param>
        /// <param name="filebytes">Array of bytes to use as contents of file, or null</param>
        /// <returns></returns>
        public async System.Threading.Tasks.Task SendTeamsMessage(string msg_spec, string filename, byte[] filebytes = null)
        {
            // Same setup as SendTeamsReport, but with no workbook step; filebytes passes through
            // unchanged.
            UseExcelThread();
            bool page = StartPagePost(msg_spec);
            await SendTeamsMessageCore(msg_spec, filename, filebytes,
                RiskSolver.UI.TeamsProgress.Start("Sending to Teams..."), page);
        }

        // Reads the page-post flag from the message spec and records whether a page post is pending.
        static bool StartPagePost(string msg_spec)
        {
            // A page post is chosen only when msgData.pagePost is true. A missing field, a false
            // value, or a spec that cannot be parsed or converted all leave it false.
            bool page = false;
            try { page = (bool?) JObject.Parse(msg_spec)["msgData"]?["pagePost"] == true; } catch { }
            // Written on both paths, so a flag left by an earlier send is cleared when this send
            // is not a page post.
            ResourceLocator.SetStorage("teamsPending", page ? "1" : "");
            return page;
        }
        static void EndPagePost(bool page)
        {
            // Without a page post there is nothing to close; otherwise the flag is cleared and the
            // page is told to close.
            if (!page) return;
            ResourceLocator.SetStorage("teamsPending", "");
            ResourceLocator.PostToXlmPage("{\"func\":\"teamsClose\"}");
        }

        /// <summary>
        /// Hands a post to the connected page and waits up to two minutes for its answer,
        /// which arrives through <see cref="TeamsPosted"/>. Returns null when the page cannot be reached.
        /// </summary>
        static async Task<JObject> PostFromPage(string url, string token, string body, string bodyLink)
        {
            // RunContinuationsAsynchronously keeps TrySetResult, called from TeamsPosted, from
            // running the rest of this method inline on the caller's stack.
            var answer = new TaskCompletionSource<JObject>(TaskCreationOptions.RunContinuationsAsynchronously);
            // One static slot holds the pending answer. A second call replaces it, and the first
            // call can then end only by its timeout.
            _teamsPageAnswer = answer;

            var msg = new JObject();
            msg["func"] = "teamsPost";
            msg["url"] = url;
            msg["token"] = token;
            msg["body"] = body;
            msg["bodyLink"] = bodyLink;

            // When the page cannot be reached, this returns null at once without waiting.
            if (!ResourceLocator.PostToXlmPage(msg.ToString(Formatting.None)))
            {
                _teamsPageAnswer = null;
                return null; // the page is gone
            }

            // 120,000 ms is the two-minute limit. The slot is cleared afterwards, so a late answer
            // finds no pending post and is dropped.
            var first = await Task.WhenAny(answer.Task, Task.Delay(120000));
            _teamsPageAnswer = null;
            // A timeout and a null answer are treated alike; a null answer comes from a closed
            // page or an unreadable reply.
            if (first != answer.Task || answer.Task.Result == null)
                throw new TeamsStepException(
                    "The Message Teams window closed before it said whether the message was sent. Look in the channel before you send again.");
            return answer.Task.Result;
        }

        // The page's answer to a page Post. No-op when there is no page or the caller has moved on.
        public void TeamsPosted(string msg)
        {
            JObject answer = null;
            // A message that cannot be parsed gives a null answer, which PostFromPage reports as a
            // closed window.
            try { answer = JObject.Parse(msg); } catch { }
            // TrySetResult keeps only the first answer, so repeated calls are ignored.
            _teamsPageAnswer?.TrySetResult(answer);
        }

        // The page vanished while a Post was waiting on it: report it as an answer (ok=null) rather
        // than leaving PostFromPage to sit out its two-minute timeout.
        static void TeamsPageClosed()
        {
            // Completes a pending wait with null, which PostFromPage turns into its window-closed
            // error.
            _teamsPageAnswer?.TrySetResult(null);
        }

        static string GraphProxy()
        {
            try
            {
                // GetProxy returns the same URI when the request would bypass the proxy. That case
                // and a missing proxy both give "none"; a proxy at host p1 on port 8080 gives
                // "p1:8080"; any exception gives "unknown".
                var uri = new Uri(GraphDomain);
                var proxy = WebRequest.DefaultWebProxy?.GetProxy(uri);
                return proxy == null || proxy == uri ? "none" : proxy.Host + ":" + proxy.Port;
            }
            catch { return "unknown"; }
        }

        // Installs a Windows Forms synchronization context on this thread when it has none,
        // so that continuations return to it.
        static void UseExcelThread()
        {
            // Replaces only a missing or different context, so an existing Windows Forms context
            // is kept.
            if (!(SynchronizationContext.Current is WindowsFormsSynchronizationContext))
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
        }

        // What the server said when it could not build the report workbook. The body is not always JSON
        // (gateway pages are HTML).
        static string TeamsReportFailure(HttpResponseMessage response, byte[] bytes)
        {
            // 401 and 403 get a fixed sign-in message, and the body is not read.
            int status = (int)response.StatusCode;
            if (status == 401 || status == 403)
                return "Contoso's server did not accept your sign-in (HTTP " + status + "). Sign out of Analytic Solver and sign in again, then send the report once more.";
            string detail = "";
            try
            {
                // The body is first kept as trimmed text. If it parses as JSON, "message", then
                // "error.message", then "error" replaces it. HTML or other text stays as it is,
                // and a failed cast keeps it too.
                detail = Encoding.UTF8.GetString(bytes).Trim();
                var obj = JObject.Parse(detail);
                detail = (string)(obj["message"] ?? obj["error"]?["message"] ?? obj["error"]) ?? detail;
            }
            catch { }
            // Long bodies are cut for the message box: a 450-character page becomes its first 300
            // characters plus "...".
            if (detail.Length > 300)
                detail = detail.Substring(0, 300) + "...";
            // An empty body leaves the sentence ending in "." with no detail.
            return "Contoso's server could not create the report workbook (HTTP " + status + ")" +
                (detail != "" ? ": " + detail : ".");
        }

        static string TeamsFailureText(string step, Exception ex)
        {
            string msg = "Unable to send the Teams message: Analytic Solver could not " + step + ".\n\n";
            // A GraphException is found directly or as the immediate inner exception; any other
            // exception shows only its own message.
            GraphException ge = ex as GraphException ?? ex.InnerException as GraphException;
            if (ge == null)
                return msg + ex.Message;

            // Each status gets its own advice. Status 0 is the connection-failure case, and any
            // status not listed gets the generic rejection.
            switch (ge.Status)
            {
                case 401:
                    msg += "Your Microsoft sign-in has expired or was not accepted. Send again: you will be asked to sign in.";
                    break;
                case 403:
                    msg += "Microsoft did not allow it: you may not have permission to post or add files in this channel, or your organization has not granted Analytic Solver access to Teams.";
                    break;
                case 404:
                    msg += "The team, channel or its files folder was not found. It may have been deleted or renamed; open Message Teams again to pick it.";
                    break;
                case 409:
                case 423:
                    msg += "The workbook is locked in the channel's files, probably because it is open in Teams or Excel for the web. Close it there, then send again.";
                    break;
                case 429:
                case 503:
                case 504:
                    msg += "Microsoft Teams is busy. Wait a minute, then send again.";
                    break;
                case 0:
                    msg += "The connection to Microsoft Teams failed. Check your internet connection, then send again.";
                    break;
                default:
                    msg += "Microsoft Teams rejected the request.";
                    break;
            }
            // Each detail is added only when present: a 404 with Code "itemNotFound" and no
            // message gives "HTTP 404 itemNotFound".
            return msg + "\n\nDetails: HTTP " + ge.Status
                + (string.IsNullOrEmpty(ge.Code) ? "" : " " + ge.Code)
                + (string.IsNullOrEmpty(ge.GraphMessage) ? "" : " - " + ge.GraphMessage)
                + (string.IsNullOrEmpty(ge.RequestId) ? "" : "\nRequest id: " + ge.RequestId);
        }
    }
}
