/*
 * Creates a model on the modelling server from text held in an Excel range, then optionally opens
 * that model's editor in the browser. CreateModelAsync checks the name and joins the range's cells
 * into one string. It uploads that string and treats any status outside 200–299 as a failure,
 * showing the reply body. On success it parses the reply as JSON. If openResult is set and a
 * ModelId comes back, it starts a login URL that carries a JWT for the user, with the editor as
 * the return target. GraphException separately pulls the code, message and request id out of a
 * Graph error reply.
 */
#region Using directives
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;
using Msi = Microsoft.Identity.Client;
using Newtonsoft.Json.Linq;
using RiskSolver;
using RiskSolver.UI;
#endregion

namespace RS
{
    /// <summary>
    /// Interface class for the Risk Solver Platform.
    /// This class provides a COM-visible interface for VBA macros.
    /// </summary>
    public partial class RSInterface
    {
        class TeamsStepException : Exception
        {
            public TeamsStepException(String message) : base(message)
            {
            }
        }

        /// <summary>
        /// Response envelope from a Microsoft Graph upload-session POST.
        /// </summary>
        public class UploadSessionResponse
        {
            public string odatacontext { get; set; }
            public DateTime expirationDateTime { get; set; }
            public string[] nextExpectedRanges { get; set; }
            public string uploadUrl { get; set; }
        }

        internal class GraphException : Exception
        {
            public int Status;
            public string Code;        // Graph's error.code
            public string GraphMessage; // Graph's error.message
            public string RequestId;   // Graph's innerError.request-id

            /// <summary>
            /// The base message is built from status and raw body first, so Message always holds
            /// the full reply even when the body is not JSON; a parse failure only sets
            /// GraphMessage to that raw body.
            /// </summary>
            public GraphException(int status, string body) : base("Error calling Graph API. HTTP status code: " + status + ". " + body)
            {
                Status = status;
                try
                {
                    var err = Newtonsoft.Json.Linq.JObject.Parse(body)["error"] as Newtonsoft.Json.Linq.JObject;
                    // A body that is valid JSON but has no error object leaves Code, GraphMessage
                    // and RequestId all null.
                    if (err != null) {
                        Code = (string)err["code"];
                        GraphMessage = (string)err["message"];
                        // The null-conditional leaves RequestId null when innerError is absent
                        // instead of throwing into the catch, which would overwrite the message
                        // already read with the raw body.
                        RequestId = (string)err["innerError"]?["request-id"];
                    }
                } catch { GraphMessage = body; }
            }
        }

        // Add a new model
        public async Task CreateModelAsync(string modelName, string connection, string token, bool openResult, string userID)
        {
            if (!this.IsValidModelName(modelName))
            {
                Global.ShowError(String.Format("Invalid model name: '{0}'. Please ensure that the model name is not empty and consists only of letters, numbers, spaces, and the characters $ - _ , + ' ( )", modelName));
                return;
            }

            Newtonsoft.Json.Linq.JObject jsonObject = null;

            // Convert Excel range to string
            string jsonString = "";
            Excel.Range range = Global.Application[connection];
            // Cell values are appended in order with no separator, so the text must be split
            // across cells where plain joining restores it; an empty cell adds nothing.
            for (int i = 1; i <= range.Cells.Count; i++) jsonString += range.Cells[i, 1].Value2;

            // Create model on server
            Task<Tuple<HttpStatusCode, string>> postTask = Upload(RasonServerDomain + "/api/model/" + modelName, "", Encoding.UTF8.GetBytes(jsonString), token, "dummy.xml", "application/xml");
            Tuple<HttpStatusCode, string> response = await postTask;

            // Did we get a good response?
            if (response.Item1 < HttpStatusCode.OK || response.Item1 > (HttpStatusCode)299) 
            {
                Global.ShowError(response.Item2);
                return;
            }

            jsonObject = Newtonsoft.Json.Linq.JObject.Parse(response.Item2);
            if (openResult) {
                var modelId = jsonObject["ModelId"];
                if (modelId != null && !String.IsNullOrEmpty(modelId.ToString())) {
                    // If we don't have an account, show error
                    if (String.IsNullOrEmpty(userID) || userID == "0") {
                        Global.ShowError("Sign in to deploy this model.\n\nDeploying to RASON runs through your Altavera account, and you are not signed in.", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    }
                    // Try to log in with our account
                    string loginjwt = CreateJWT(new Dictionary<string, string> { { "userid", userID } });
                    // The inner encode protects the model ID inside the editor query; the outer
                    // encode turns the whole editor path into a single returnUrl value, so its ?
                    // and = do not split the login query.
                    string encurl = HttpUtility.UrlEncode("/Editor/ModelEditor?mid=" + HttpUtility.UrlEncode(modelId.ToString()));
                    System.Diagnostics.Process.Start(new Uri(RasonDomain + "/Account/Login?jwt=" + loginjwt + "&returnUrl=" + encurl).ToString());
                } else {
                    Global.ShowError("RASON did not return a model ID.\n\nThe model was created, but it cannot be opened without one. If it happens again, contact Altavera Technical Support at support@altavera.example.");
                }
            }
        }
    }
}
