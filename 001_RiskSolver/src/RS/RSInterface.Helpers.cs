/*
 * The private helpers the ribbon commands, the cloud exports and the Teams sends share: starting a
 * statistic, input or output selection, turning gallery ids into statistic functions, reading
 * references, building the signed tokens the model service takes, the dataset schemas of the
 * dashboard exports, and the Teams send that uploads a workbook to the channel's files and posts
 * the message, directly or through the connected page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RiskSolver;
using RiskSolver.RSE;
using static RiskSolver.Global;

namespace RS
{
    public partial class RSInterface
    {
        #region JWT
        // Key the model service checks the tokens' signatures with.
        private static readonly string strJwtKey = "YOUR_JWT_KEY";
        // How long a signed token is accepted; it is used at once to sign in or to call the service.
        private const int JwtLifetimeSeconds = 3600;
        #endregion

        /// <summary>
        /// Starts placing a formula of the given function (a statistic, PsiOutput or PsiInput) that
        /// refers to the selected cell. With bCheckCell the first cell of the selection that holds
        /// something is the target; otherwise the whole selection is.
        /// </summary>
        private void BeginSelectOutput(string func, bool bCheckCell)
        {
            RiskSolver.Selection.SelectOutput.Place(func, bCheckCell);
        }

        /// <summary>
        /// Gallery ids are built like the distribution ones (MakeDistID): a three-character prefix,
        /// the statistic's number and an optional "_..." tail, so "st_3" gives PsiMean. An id
        /// whose middle is already a function name gives that name; anything else gives "".
        /// </summary>
        private string StatFunction(string selectedItemId)
        {
            try
            {
                string strIndex = selectedItemId.Substring(3);
                int nIndex = strIndex.IndexOf('_');
                if (nIndex > 0)
                    strIndex = strIndex.Substring(0, nIndex);
                int nStat;
                if (!int.TryParse(strIndex, out nStat))
                    return strIndex.StartsWith("Psi", StringComparison.OrdinalIgnoreCase) ? strIndex : "";
                RiskSolver.RSE.StatisticsProperty sp = new RiskSolver.RSE.StatisticsProperty();
                sp.StatType = (RiskSolver.RSE.Statistics_Type)nStat;
                return sp.FcnName;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Drops the workbook part of an external reference: "[Book1.xlsx]Sheet1!$A$1:$B$2" gives
        /// "Sheet1!$A$1:$B$2" and "'C:\Data\[Risk model.xlsx]My sheet'!$A$1" gives
        /// "'My sheet'!$A$1". A reference without a workbook is returned as it is.
        /// </summary>
        private string stripWorkbook(string strRange)
        {
            if (string.IsNullOrEmpty(strRange))
                return strRange;
            int n = strRange.IndexOf(']');
            if (n < 0)
                return strRange;
            return (strRange.StartsWith("'") ? "'" : "") + strRange.Substring(n + 1);
        }

        /// <summary>
        /// True when the text is a reference or name the host resolves to cells ("B2", "Data!A1:A9",
        /// "=Prices"); numbers and other text give false.
        /// </summary>
        private bool IsRange(string strText)
        {
            if (string.IsNullOrWhiteSpace(strText))
                return false;
            try
            {
                return Global.Application.Range[strText.Trim().TrimStart('='), Type.Missing] != null;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The whole file, read even while another program still has it open for writing.
        /// </summary>
        private byte[] ReadFile(string strPath)
        {
            using (FileStream fs = new FileStream(strPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (MemoryStream ms = new MemoryStream())
            {
                fs.CopyTo(ms);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// The token the dashboard extension calls the model service with, for the customer.
        /// </summary>
        private string getToken(string custid)
        {
            return CreateJWT(new Dictionary<string, string> { { "custid", custid } });
        }

        /// <summary>
        /// A JSON Web Token signed with HMAC-SHA256 carrying the claims, with its issue and expiry
        /// times: base64url(header) "." base64url(payload) "." base64url(signature).
        /// </summary>
        private string CreateJWT(Dictionary<string, string> claims)
        {
            long now = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
            JObject payload = new JObject();
            foreach (KeyValuePair<string, string> claim in claims)
                payload[claim.Key] = claim.Value;
            payload["iat"] = now;
            payload["exp"] = now + JwtLifetimeSeconds;
            string header = Base64Url(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}"));
            string body = Base64Url(Encoding.UTF8.GetBytes(payload.ToString(Formatting.None)));
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(strJwtKey)))
                return header + "." + body + "." + Base64Url(hmac.ComputeHash(Encoding.ASCII.GetBytes(header + "." + body)));
        }

        private static string Base64Url(byte[] bytes)
        {
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        /// <summary>
        /// The new dataset of an optimization export: the DecisionVariables, Constraints and
        /// Objective tables, whose columns are the properties of the row classes posted to them.
        /// </summary>
        private string CreateOptJSONScheme(string dataset)
        {
            return DatasetScheme(dataset, new Dictionary<string, List<PowerBIExtensionMethods.JsonColumn>>
            {
                { "DecisionVariables", Columns(typeof(DecisionVariables)) },
                { "Constraints", Columns(typeof(Constraints)) },
                { "Objective", Columns(typeof(Objective)) }
            });
        }

        /// <summary>
        /// The new dataset of a simulation export: OutputStatistics from the row class, and the
        /// OutputTrials, OutputPercentiles and InputTrials tables, whose columns are the range
        /// names of the active workbook's uncertain functions (or variables) plus SimulationIndex,
        /// as the export writes them.
        /// </summary>
        private string CreateSimJSONScheme(string dataset)
        {
            List<PowerBIExtensionMethods.JsonColumn> outputs = new List<PowerBIExtensionMethods.JsonColumn>();
            List<PowerBIExtensionMethods.JsonColumn> inputs = new List<PowerBIExtensionMethods.JsonColumn>();
            Problem p = new Problem();
            try
            {
                p.RSInit(Global.Application.ActiveWorkbook, Type.Missing);
                for (int k = 0; k < p.Model.NumFunctions[Function_Type.All]; k++)
                {
                    var ftemp = p.Model.IndexFunction[k];
                    if (ftemp.FunctionType == Function_Type.Uncertain)
                        outputs.Add(new PowerBIExtensionMethods.JsonColumn { Name = ResourceLocator.GetRangeName(ftemp.Name), DataType = "Double" });
                }
                for (int k = 0; k < p.Model.NumVariables[Variable_Type.All]; k++)
                {
                    var vtemp = p.Model.IndexVariable[k];
                    if (vtemp.VariableType == Variable_Type.Uncertain)
                        inputs.Add(new PowerBIExtensionMethods.JsonColumn { Name = ResourceLocator.GetRangeName(vtemp.Name), DataType = "Double" });
                }
            }
            finally
            {
                p.Dispose();
            }
            PowerBIExtensionMethods.JsonColumn simIndex = new PowerBIExtensionMethods.JsonColumn { Name = "SimulationIndex", DataType = "Double" };
            outputs.Add(simIndex);
            inputs.Add(simIndex);
            return DatasetScheme(dataset, new Dictionary<string, List<PowerBIExtensionMethods.JsonColumn>>
            {
                { "OutputStatistics", Columns(typeof(OutputStats)) },
                { "OutputTrials", outputs },
                { "OutputPercentiles", outputs },
                { "InputTrials", inputs }
            });
        }

        // {"name":dataset,"defaultMode":"Push","tables":[{"name":...,"columns":[{"name":...,"dataType":...}]}]}
        private static string DatasetScheme(string dataset, Dictionary<string, List<PowerBIExtensionMethods.JsonColumn>> tables)
        {
            JArray jTables = new JArray();
            foreach (KeyValuePair<string, List<PowerBIExtensionMethods.JsonColumn>> table in tables)
                jTables.Add(new JObject(
                    new JProperty("name", table.Key),
                    new JProperty("columns", new JArray(table.Value.Select(c =>
                        new JObject(new JProperty("name", c.Name), new JProperty("dataType", c.DataType)))))));
            return new JObject(
                new JProperty("name", dataset),
                new JProperty("defaultMode", "Push"),
                new JProperty("tables", jTables)).ToString(Formatting.None);
        }

        // The dataset types of a row class's properties: text, whole and real numbers, dates, logicals.
        private static List<PowerBIExtensionMethods.JsonColumn> Columns(Type rowType)
        {
            return rowType.GetProperties().Select(prop => new PowerBIExtensionMethods.JsonColumn
            {
                Name = prop.Name,
                DataType = prop.PropertyType == typeof(string) ? "String"
                    : prop.PropertyType == typeof(int) || prop.PropertyType == typeof(long) ? "Int64"
                    : prop.PropertyType == typeof(DateTime) ? "DateTime"
                    : prop.PropertyType == typeof(bool) ? "Boolean"
                    : "Double"
            }).ToList();
        }

        /// <summary>
        /// Posts the message of msg_spec to its channel, with the workbook filebytes (named
        /// filename + ".xlsx") uploaded to the channel's files and attached when given.
        /// msg_spec holds teamId, channelId and channelName, and msgData with the message's html
        /// "content" and pagePost. The access token is the one MessageTeams stored. A page post
        /// hands the request to the connected page and falls back to a direct post when the page
        /// is gone. Closes the progress indicator and any page post, and tells the user the outcome.
        /// </summary>
        private async Task SendTeamsMessageCore(string msg_spec, string filename, byte[] filebytes,
            RiskSolver.UI.TeamsProgress progress, bool page)
        {
            string step = "read the message";
            try
            {
                JObject spec = JObject.Parse(msg_spec);
                string teamId = (string)spec["teamId"];
                string channelId = (string)spec["channelId"];
                string channelName = (string)spec["channelName"];
                string content = (string)spec["msgData"]?["content"] ?? "";
                string token = ResourceLocator.GetStorage("teamsAccessToken");

                JObject message = new JObject(new JProperty("body", new JObject(
                    new JProperty("contentType", "html"), new JProperty("content", content))));
                JObject messageLink = (JObject)message.DeepClone();
                if (filebytes != null)
                {
                    step = "upload the workbook to the channel's files";
                    progress?.Step("Uploading the workbook...");
                    FileCreated file = await UploadSpreadsheetToOneDrive(teamId, channelId, channelName,
                        filename + ".xlsx", filebytes, token);
                    // The eTag reads "{GUID},n"; the GUID is the file's attachment id.
                    string id = file.eTag.Trim('"').Split(',')[0].Trim('{', '}');
                    message["body"]["content"] = content + "<attachment id=\"" + id + "\"></attachment>";
                    message["attachments"] = new JArray(new JObject(
                        new JProperty("id", id), new JProperty("contentType", "reference"),
                        new JProperty("contentUrl", file.webUrl), new JProperty("name", file.name)));
                    messageLink["body"]["content"] = content + "<p><a href=\"" + file.webUrl + "\">" +
                        System.Web.HttpUtility.HtmlEncode(file.name) + "</a></p>";
                }

                step = "post the message";
                progress?.Step("Posting the message...");
                string url = GraphDomain + "v1.0/teams/" + teamId + "/channels/" + channelId + "/messages";
                JObject answer = page ? await PostFromPage(url, token, message.ToString(Formatting.None), messageLink.ToString(Formatting.None)) : null;
                if (answer == null)
                    await CallGraphAPIWithBody(url, HttpMethod.Post, token, message.ToString(Formatting.None));
                else if ((bool?)answer["ok"] != true)
                    throw new GraphException((int?)answer["status"] ?? 0, (string)answer["body"] ?? "");

                RiskSolver.UI.TeamsProgress.End(progress);
                EndPagePost(page);
                Box(ExcelMainWindow, "The message was sent to " + (channelName ?? "the channel") + ".",
                    AppData.Title, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
            }
            catch (Exception ex)
            {
                RiskSolver.UI.TeamsProgress.End(progress);
                EndPagePost(page);
                Box(ExcelMainWindow, TeamsFailureText(step, ex), AppData.Title, MessageBoxButtons.OK,
                    MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }
    }
}
