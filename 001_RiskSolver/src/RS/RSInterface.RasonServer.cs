/*
 * Shows a not-licensed dialog and moves the active workbook to a remote modelling service over
 * HTTP. FeatNotAvail builds a modal form and reports which control closed it. GetRasonModel saves
 * the workbook as .xlsx to a temp file, posts it as multipart form data with a bearer token, and
 * returns the converted model text, or an empty string after showing an error. RunOnRasonServer
 * uploads a copy with PUT and starts a solve at the Location the server returns. It then polls
 * that job at a fixed interval and offers to stop when the user presses Stop, before fetching and
 * loading the result and deleting the job. Both upload methods use the class's shared httpClient
 * and bracket their work with the ResourceLocator StartOutput/FinishOutput pair and status-bar
 * text.
 */
using System;
using System.IO;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using c = System.Diagnostics.Contracts;
using RiskSolver;
using Excel = Microsoft.Office.Interop.Excel;

namespace RS
{
    public partial class RSInterface
    {
        /// <summary>
        /// Returns 1 when the link is clicked, 0 for OK and -1 for any other close; the link opens
        /// nothing itself, so acting on 1 is left to the caller.
        /// </summary>
        public int FeatNotAvail()
        {
            // Only the two click handlers below assign result, so closing with the title-bar box
            // or Alt+F4 leaves -1.
            int result = -1;
            Form dialog = new Form();
            dialog.Text = RiskSolver.Global.AppData.Title;
            int w = 800;
            int h = 340;
            dialog.Width = w;
            dialog.Height = h;
            // The minimum size equals the starting size, so the window can grow but never shrink
            // below 800 by 340.
            dialog.MinimumSize = new System.Drawing.Size(w, h);
            dialog.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            dialog.Icon = System.Drawing.SystemIcons.Information;
            dialog.BackColor = System.Drawing.Color.White;

            // Panel
            Panel panel = new Panel();
            panel.Location = new System.Drawing.Point(10, 10);
            // The size is computed once from the starting dialog size, giving 760 by 180; the
            // panel has no anchor, so it keeps that size when the dialog is resized, and
            // AutoScroll shows scroll bars if content overflows it.
            panel.Size = new System.Drawing.Size(dialog.Width - 40, dialog.Height - 160);
            panel.AutoScroll = true;
            dialog.Controls.Add(panel);

            // Image
            PictureBox pictureBox = new PictureBox();
            using (MemoryStream ms = new MemoryStream(RiskSolver.Properties.Resources.Teldazo2))
            {
                pictureBox.Image = System.Drawing.Image.FromStream(ms);
            }
            pictureBox.Size = new System.Drawing.Size(103, 118);
            // Zoom fits the decoded image into the 103 by 118 box while keeping its aspect ratio.
            pictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            pictureBox.Location = new System.Drawing.Point(10, 10);
            panel.Controls.Add(pictureBox);

            // Label
            Label detailLabel = new Label();
            detailLabel.Text = "This feature is not included with your current license.\nTo view your license details and discover the available products:";
            detailLabel.Font = new System.Drawing.Font("Arial", 12, FontStyle.Regular);
            detailLabel.AutoSize = true;
            detailLabel.Location = new System.Drawing.Point(pictureBox.Right + 20, pictureBox.Top);
            // The width cap is 760 - 103 - 40 = 617 pixels and height 0 means no height limit, so
            // AutoSize wraps long text onto more lines instead of widening past the panel.
            detailLabel.MaximumSize = new System.Drawing.Size(panel.Width - pictureBox.Width - 40, 0);
            panel.Controls.Add(detailLabel);

            // Link
            LinkLabel linkLabel = new LinkLabel();
            linkLabel.Text = "Open the Product Guide";
            linkLabel.Font = new System.Drawing.Font("Arial", 12, FontStyle.Regular);
            linkLabel.AutoSize = true;
            // The label's Bottom is only final after its text, font and MaximumSize are set, so
            // this placement must come after those lines.
            linkLabel.Location = new System.Drawing.Point(pictureBox.Right + 20, detailLabel.Bottom + 10);
            linkLabel.LinkClicked += (sender, e) =>
            {
                result = 1;
                dialog.Close();
            };
            panel.Controls.Add(linkLabel);

            // Button
            Button okButton = new Button();
            okButton.Text = "OK";
            okButton.Font = new System.Drawing.Font("Arial", 12, FontStyle.Regular);
            okButton.Width = 120;
            okButton.Height = 40;
            // With the starting 800 by 340 size this puts the button at (630, 240); the
            // bottom-right anchor keeps that distance to the corner when the dialog is resized.
            okButton.Location = new System.Drawing.Point(dialog.Width - 170, dialog.Height - 100);
            okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            okButton.Click += (sender, e) =>
            {
                result = 0;
                dialog.Close();
            };
            dialog.Controls.Add(okButton);

            // ShowDialog blocks until the form closes, and the handlers set result before calling
            // Close, so the value returned below is the one they chose.
            dialog.ShowDialog();
            return result;
        }

        /// <summary>
        /// Returns the server's response body, or "" after an error message on any failure; pass
        /// updateStatus false when the caller already manages StartOutput, FinishOutput and the
        /// status bar.
        /// </summary>
        public string GetRasonModel(string token, bool updateStatus = true)
        {
            try
            {
                if (updateStatus)
                {
                    RiskSolver.Global.ResourceLocator.StartOutput();
                    RiskSolver.Global.ResourceLocator.SetStatusBar("Extracting model...");
                }

                Excel.Workbook wbk = RiskSolver.Global.Application.ActiveWorkbook;
                object wks = wbk.ActiveSheet;

                // Encode filename
                string modelName = System.Web.HttpUtility.UrlEncode(Path.GetFileNameWithoutExtension(RiskSolver.Global.Application.ActiveWorkbook.Name));

                // COM.NAME
                string name = HttpUtility.UrlEncode(wbk.ActiveSheet.Name);

                // CREATE FILE
                string filename = Path.GetTempFileName();

                // Workbooks not already in .xlsx or .xlsm format are converted, because the upload
                // below is always labelled with the .xlsx content type: a copy goes to a second
                // temp file, is opened, and is saved as .xlsx into filename.
                if (wbk.FileFormat != Excel.XlFileFormat.xlOpenXMLWorkbook && wbk.FileFormat != Excel.XlFileFormat.xlOpenXMLWorkbookMacroEnabled)
                {
                    string secondFilename = "";
                    bool oldDisplayAlerts = RiskSolver.Global.Application.DisplayAlerts;
                    Excel._Workbook tempWbk = null;
                    try
                    {
                        // Path.GetTempFileName has already created filename as an empty file, so
                        // alerts are turned off to let SaveAs overwrite it without prompting the
                        // user.
                        RiskSolver.Global.Application.DisplayAlerts = false;
                        secondFilename = Path.GetTempFileName();
                        ((Excel._Workbook)RiskSolver.Global.Application.ActiveWorkbook).SaveCopyAs(secondFilename);
                        tempWbk = (Excel._Workbook)RiskSolver.Global.Application.Workbooks.Open(secondFilename);
                        tempWbk.SaveAs(filename, Excel.XlFileFormat.xlOpenXMLWorkbook, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                        tempWbk.Close();
                        tempWbk = null;
                        File.Delete(secondFilename);
                        // Opening the temporary copy made it the active workbook; activating wbk
                        // hands focus back to the user's workbook.
                        wbk.Activate();
                        RiskSolver.Global.Application.DisplayAlerts = oldDisplayAlerts;
                    }
                    catch (Exception ex)
                    {
                        if (tempWbk != null)
                        {
                            try { tempWbk.Close(false); wbk.Activate(); } catch (Exception) { }
                        }
                        RiskSolver.Global.Application.DisplayAlerts = oldDisplayAlerts;
                        try
                        {
                            if (!string.IsNullOrEmpty(secondFilename))
                            {
                                File.Delete(secondFilename);
                            }
                            File.Delete(filename);
                        }
                        catch (Exception) { }
                        RiskSolver.Global.ShowError("Unable to save model as an OpenXMLWorkbook to '" + secondFilename + "' and '" + filename + "'. " + ex?.ToString());
                        return "";
                    }
                }
                else
                {
                    // For .xlsx and .xlsm workbooks the copy is saved directly; the open workbook
                    // keeps its own path and state.
                    try
                    {
                        ((Excel._Workbook)RiskSolver.Global.Application.ActiveWorkbook).SaveCopyAs(filename);
                    }
                    catch (Exception ex)
                    {
                        RiskSolver.Global.ShowError("Unable to save model to '" + filename + "'. " + ex?.ToString());
                        return "";
                    }
                }

                // The bytes are read into memory here, which is why the temp file can be deleted
                // before the request is sent.
                var byteContent = new ByteArrayContent(File.ReadAllBytes(filename));
                byteContent.Headers.ContentType = new MediaTypeHeaderValue("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
                byteContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
                {
                    FileName = modelName
                };

                File.Delete(filename);

                var form = new MultipartFormDataContent() { byteContent };
                // Both query values were URL-encoded above, so a sheet named "My Sheet" is sent as
                // sheetName=My+Sheet.
                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, RasonServerDomain + "/api/datautil/0/GetRasonModel?sheetName=" + name + "&modelName=" + modelName);

                request.Headers.Add("Authorization", string.Format("Bearer {0}", token));
                request.Content = form;
                // Result blocks the calling thread until the response arrives; transport failures
                // surface as an exception whose inner chain is unwrapped in the catch below.
                HttpResponseMessage response = httpClient.SendAsync(request).Result;
                // The status bar is cleared before the success check, so the success path and the
                // server-error path both restore it.
                if (updateStatus)
                {
                    RiskSolver.Global.ResourceLocator.SetStatusBar("");
                    RiskSolver.Global.ResourceLocator.FinishOutput();
                }
                if (!response.IsSuccessStatusCode)
                {
                    string content = "";
                    if (response.Content != null)
                    {
                        content = response.Content.ReadAsStringAsync().Result;
                    }
                    RiskSolver.Global.ShowError("Conversion failed: " + content);
                    return "";
                }

                return response.Content.ReadAsStringAsync().Result;
            }
            catch (Exception e)
            {
                if (updateStatus)
                {
                    RiskSolver.Global.ResourceLocator.SetStatusBar("");
                    RiskSolver.Global.ResourceLocator.FinishOutput();
                }
                string msg = e.Message;
                // Appends every nested exception message with no separator, so an exception
                // wrapping two inner ones yields all three messages in one string.
                Exception ie = e.InnerException;
                while (ie != null)
                {
                    msg += ie.Message;
                    ie = ie.InnerException;
                }
                RiskSolver.Global.ShowError("Unable to extract model from worksheet. " + msg);
                return "";
            }
        }

        /// <summary>
        /// interval is the polling delay in seconds. An empty address means the default server
        /// domain, identified with a RasonClientId header; otherwise requests go to address and
        /// carry userId in a UserId header. With promptUser 1 the user is asked before the solution
        /// is loaded. Errors are shown to the user, not thrown.
        /// </summary>
        public async Task RunOnRasonServer(string token, string address, int interval, int promptUser, string userId)
        {
            // Unlike GetRasonModel this path does no format conversion, and the raw SaveCopyAs
            // bytes are sent as .xlsx, so other formats are refused up front.
            if (RiskSolver.Global.Application.ActiveWorkbook.FileFormat != Excel.XlFileFormat.xlOpenXMLWorkbook && RiskSolver.Global.Application.ActiveWorkbook.FileFormat != Excel.XlFileFormat.xlOpenXMLWorkbookMacroEnabled)
            {
                RiskSolver.Global.ShowError("Save the workbook as an .xlsx file first." + 

                    "\n\nSolving on a server needs the workbook in .xlsx format.",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            Excel.Workbook wbk = RiskSolver.Global.Application.ActiveWorkbook;
            // Kept as dynamic so the originating sheet can be re-activated before the solution is
            // loaded, after the user may have switched windows during the awaits.
            dynamic wks = wbk.ActiveSheet;
            
            // Encode filename
            string modelName = System.Web.HttpUtility.UrlEncode(Path.GetFileNameWithoutExtension(RiskSolver.Global.Application.ActiveWorkbook.Name));

            // CREATE FILE
            string filename = Path.GetTempFileName();
            ((Excel._Workbook)RiskSolver.Global.Application.ActiveWorkbook).SaveCopyAs(filename);

            // Create form
            ByteArrayContent byteContent = new ByteArrayContent(File.ReadAllBytes(filename));
            byteContent.Headers.ContentType = new MediaTypeHeaderValue("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
            byteContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
            {
                FileName = modelName
            };

            // As in GetRasonModel, the bytes are already in memory, so the temp file can go before
            // the upload.
            File.Delete(filename);

            MultipartFormDataContent form = new MultipartFormDataContent();
            form.Add(byteContent);

            // Create put request
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Put, (string.IsNullOrEmpty(address) ? RasonServerDomain : address) + "/api/model/" + modelName);

            request.Headers.Add("Authorization", string.Format("Bearer {0}", token));

            // Exactly one identity header is sent on the upload: the client id for the default
            // server, or the user id for an explicit address.
            if (string.IsNullOrEmpty(address))
            {
                request.Headers.Add("RasonClientId", "Solver COM");
            }
            else
            {
                request.Headers.Add("UserId", userId);
            }

            request.Content = form;
            HttpResponseMessage response;
            try
            {
                // Awaited, so the calling context stays responsive while the workbook uploads; a
                // transport failure ends the method with an error message.
                response = await httpClient.SendAsync(request);
            }
            catch (Exception e)
            {
                RiskSolver.Global.ResourceLocator.FinishOutput();
                RiskSolver.Global.ResourceLocator.SetStatusBar("");
                RiskSolver.Global.ShowError("Unable to post the model to the Server. " + e.Message);
                return;
            }

            if (!response.IsSuccessStatusCode)
            {
                string content = "";
                if (response.Content != null)
                {
                    content = await response.Content.ReadAsStringAsync();
                }
                
                RiskSolver.Global.ShowError(response.ReasonPhrase + " " + content);
                RiskSolver.Global.ResourceLocator.SetStatusBar("");
                RiskSolver.Global.ResourceLocator.FinishOutput();
                return;
            }

            // The solving status is shown only once the upload has succeeded.
            RiskSolver.Global.ResourceLocator.StartOutput();
            RiskSolver.Global.ResourceLocator.SetStatusBar("Solving on Server...");

            string location = "";
            // The Location header names the created job, and every later request is built from it;
            // without it none of the solve steps run.
            if (response.Headers.TryGetValues("Location", out var locations))
            {
                location = locations.First();
            }
            if (!string.IsNullOrEmpty(location))
            {
                // The solve request asks for an XML response format and repeats the upload's
                // identity header; the status, stop, result and delete requests below add only
                // UserId, and only when an address was given.
                request = new HttpRequestMessage(HttpMethod.Get, location + "/solve?response-format=XML");
                request.Headers.Add("Authorization", string.Format("Bearer {0}", token));

                if (string.IsNullOrEmpty(address))
                {
                    request.Headers.Add("RasonClientId", "Solver COM");
                }
                else
                {
                    request.Headers.Add("UserId", userId);
                }

                try
                {
                    response = await httpClient.SendAsync(request);
                }
                catch (Exception e)
                {
                    RiskSolver.Global.ShowError(e.Message + " " + e.InnerException?.Message);
                    RiskSolver.Global.ResourceLocator.FinishOutput();
                    RiskSolver.Global.ResourceLocator.SetStatusBar("");

                    return;
                }

                if (!response.IsSuccessStatusCode)
                {
                    RiskSolver.Global.ShowError(response.ReasonPhrase);
                    RiskSolver.Global.ResourceLocator.FinishOutput();
                    RiskSolver.Global.ResourceLocator.SetStatusBar("");
                    return;
                }

                try
                {
                    // The loop ends when the job reports Complete, a status request returns an
                    // error code, or an exception reaches the outer catch; failed status sends and
                    // unparseable replies show a message and retry after the next delay.
                    bool complete = false;

                    while (!complete)
                    {
                        // status request
                        await Task.Delay(interval * 1000);

                        HttpResponseMessage responseStatus = null;
                        try
                        {
                            HttpRequestMessage requestStatus = new HttpRequestMessage(HttpMethod.Get, location + "/status");
                            requestStatus.Headers.Add("Authorization", "Bearer " + token);

                            if (!string.IsNullOrEmpty(address))
                            {
                                requestStatus.Headers.Add("UserId", userId);
                            }

                            responseStatus = await httpClient.SendAsync(requestStatus);
                        }
                        catch (Exception x)
                        {
                            RiskSolver.Global.Box("HTTP request failure: " + x.Message);
                            continue;
                        }

                        var resultStatus = await responseStatus.Content.ReadAsStringAsync();

                        if (!responseStatus.IsSuccessStatusCode)
                        {
                            RiskSolver.Global.ShowError(responseStatus.ReasonPhrase + " " + resultStatus);
                            RiskSolver.Global.ResourceLocator.FinishOutput();
                            RiskSolver.Global.ResourceLocator.SetStatusBar("");
                            return;
                        }

                        // An empty status body produces no action, and the loop simply waits and
                        // asks again.
                        if (!string.IsNullOrEmpty(resultStatus))
                        {
                            // check if th response is an array
                            JObject jObj = null;

                            try
                            {
                                var value = JsonConvert.DeserializeObject<JToken>(resultStatus);
                                // The status endpoint can return an array of jobs; the entry whose
                                // id occurs in the location URL is chosen, so a location ending in
                                // abc123 matches the entry with id abc123.
                                if (value.Type == JTokenType.Array)
                                {
                                    foreach (JToken token1 in value)
                                    {
                                        if (location.Contains(token1["id"].ToString()))
                                        {
                                            jObj = token1 as JObject;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    jObj = value as JObject; 
                                }
                            }
                            catch(Exception e)
                            {
                                RiskSolver.Global.Box("JSON parsing failure: " + e.Message);
                                continue;
                            }

                            // Any status other than exactly "Complete" is treated as still
                            // running.
                            if (jObj["status"].ToString() != "Complete")
                            {
                                // Stop is checked once per poll, so a press is noticed up to one
                                // interval later.
                                if (RiskSolver.Global.ResourceLocator.IsStopPressed)
                                {
                                    string statusMessage = "";
                                    // The prompt shows progress.optimization if present, otherwise
                                    // progress.message, as indented JSON; it stays empty when
                                    // neither exists.
                                    if (jObj["progress"] != null)
                                    {
                                        if (jObj["progress"]["optimization"] != null)
                                        {
                                            statusMessage = JsonConvert.SerializeObject(jObj["progress"]["optimization"], Formatting.Indented);
                                        }
                                        else if (jObj["progress"]["message"] != null)
                                        {
                                            statusMessage = JsonConvert.SerializeObject(jObj["progress"]["message"], Formatting.Indented);
                                        }
                                    }

                                    if (RiskSolver.Global.Box(statusMessage + "\nWould you like to stop the execution of the model on the server and return the best solution so far (if any)?",
                                        RiskSolver.Global.AppData.Title, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                                    {
                                        // stop request
                                        HttpRequestMessage requestStop = new HttpRequestMessage(HttpMethod.Post, location + "/stop");
                                        requestStop.Headers.Add("Authorization", "Bearer " + token);

                                        if (!string.IsNullOrEmpty(address))
                                        {
                                            requestStop.Headers.Add("UserId", userId);
                                        }

                                        // The stop reply is not inspected; polling continues until
                                        // the server reports Complete, and the result fetched then
                                        // is whatever the job returns.
                                        await httpClient.SendAsync(requestStop);
                                    }

                                    // The flag is reset whether the user answers Yes or No, so the
                                    // next poll asks again only if Stop is pressed again.
                                    RiskSolver.Global.ResourceLocator.ResetStop();
                                }
                            }
                            else
                            {
                                //request result
                                complete = true;

                                // complete is set before this fetch, so the loop ends after this
                                // pass even if the user declines to load the solution.
                                HttpRequestMessage requestResult = new HttpRequestMessage(HttpMethod.Get, location + "/result");
                                requestResult.Headers.Add("Authorization", "Bearer " + token);

                                if (!string.IsNullOrEmpty(address))
                                {
                                    requestResult.Headers.Add("UserId", userId);
                                }

                                // The result body is read into resultStatus, reusing the status
                                // variables, and is passed to LoadSolutionFile unchanged.
                                responseStatus = await httpClient.SendAsync(requestResult);

                                resultStatus = await responseStatus.Content.ReadAsStringAsync();

                                if (!responseStatus.IsSuccessStatusCode)
                                {
                                    RiskSolver.Global.ShowError(responseStatus.ReasonPhrase + " " + resultStatus);
                                    RiskSolver.Global.ResourceLocator.SetStatusBar("");
                                }
                                else if (promptUser == 1) //prompt user to load solution
                                {
                                    if (RiskSolver.Global.Box("The server has finished solving your model.\n\n" +
                                        "Do you want to load the solution into the workbook? If you choose No, the solution is discarded.", RiskSolver.Global.AppData.Title, MessageBoxButtons.YesNo,
                                        MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                                    {
                                        // The originating workbook and sheet are made active again
                                        // before loading, because the user may have moved
                                        // elsewhere while the job ran.
                                        wbk.Activate();
                                        wks.Activate();
                                        RiskSolver.Global.ResourceLocator.LoadSolutionFile(resultStatus);
                                    }
                                    else
                                    {
                                        // Declining clears the status text only; the job is still
                                        // deleted and FinishOutput still runs below.
                                        RiskSolver.Global.ResourceLocator.SetStatusBar("");
                                    }
                                }
                                else
                                {
                                    wbk.Activate();
                                    wks.Activate();
                                    RiskSolver.Global.ResourceLocator.LoadSolutionFile(resultStatus);
                                }

                                // delete the request
                                requestResult = new HttpRequestMessage(HttpMethod.Delete, location);
                                requestResult.Headers.Add("Authorization", "Bearer " + token);

                                if (!string.IsNullOrEmpty(address))
                                {
                                    requestResult.Headers.Add("UserId", userId);
                                }

                                await httpClient.SendAsync(requestResult);

                                // On the polling path, output is finished only here, once the
                                // result has been handled.
                                RiskSolver.Global.ResourceLocator.FinishOutput();
                            }
                        }
                    }
                }
                catch(Exception ex)
                {
                    RiskSolver.Global.ShowError("Unable to complete the solve on the Server. " + ex.Message);
                    RiskSolver.Global.ResourceLocator.SetStatusBar("");
                    RiskSolver.Global.ResourceLocator.FinishOutput();
                }
            }
        }
    }
}
