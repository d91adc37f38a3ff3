/*
 * Builds a Power BI visual package by rewriting a prebuilt base .pbiviz template rather than
 * compiling one. CreatePbiVisual takes one of two routes: Prepare reads a model JSON file and
 * turns its table datasources into CSV inputs with one data role per column, while PrepareFitted
 * asks the model service which features a fitted model needs. Both return a Visual holding the
 * name, a fresh GUID, the roles and a config object. WritePackage, and WriteSource when requested,
 * apply that Visual through SetVisual, SetCapabilities and ReplaceOnce, and each template marker
 * must appear exactly once. Errors while writing are shown as a generic message, but errors during
 * preparation propagate to the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace rason2pbi
{
    /// <summary>
    /// Writes a self-contained RASON Power BI custom visual.
    /// </summary>
    public static class VizCreator
    {
        /// <summary>
        /// BaseGuid is swapped textually wherever it appears in the base package JSON, and
        /// ConfigPlaceholder includes its quotes so that the whole quoted literal is replaced.
        /// </summary>
        const string BaseGuid = "PBI_CV_RASON_BASE_VISUAL";
        const string BaseDisplayName = "RASON Visual";
        const string ConfigPlaceholder = "\"%RASON_CONFIG%\"";
        const string CreateError = "There was an unexpected error while trying to create the custom PowerBI visual. Please verify your model and try again.";

        /// <summary>
        /// Values for one generated visual, built by Prepare or PrepareFitted and read by every
        /// writer method.
        /// </summary>
        class Visual
        {
            public string Name;
            public string DisplayName;
            public string Description;
            public string Server;
            public bool Fitted;
            /// <summary>
            /// Serialized into the visual's script, where it supplies the server address, the token
            /// and the model settings.
            /// </summary>
            public JObject Config;
            // own GUID for each
            // as such the viz can coexist with other pbiviz files (or other rason2pbi)
            public string Guid = "PBI_CV_" + System.Guid.NewGuid().ToString("N");
            /// <summary>
            /// Each pair is a data role name and the original column name, which becomes the role's
            /// display name; a name can repeat across tables, and SetCapabilities keeps only the
            /// first.
            /// </summary>
            public List<KeyValuePair<string, string>> Roles = new List<KeyValuePair<string, string>>();
            /// <summary>
            /// Set to false only when a model has no datasources object; fitted visuals always keep
            /// their data roles.
            /// </summary>
            public bool HasData = true;
        }

        internal static void CreatePbiVisual(
            string rasonFile,
            string vizName,
            string outputDir,
            bool saveWorkDir,
            string rasonToken,
            string modelName,
            string rasonServer,
            bool fittedModel,
            string templateDir = "vizTemplate")
        {
            // A name such as "Sales.pbiviz" becomes "Sales" so the extension is not doubled in the
            // output file name.
            if (vizName.EndsWith(".pbiviz", StringComparison.OrdinalIgnoreCase))
            {
                vizName = Path.GetFileNameWithoutExtension(vizName);
            }

            string displayName = vizName.Trim();
            // " My Model-2 " keeps "My Model-2" as the display name and uses "My_Model_2" for the
            // package name and the output paths.
            vizName = SafeName(displayName);
            if (string.IsNullOrWhiteSpace(outputDir)) { outputDir = "visuals"; }

            // Fitted models are described by the service rather than by a file, so rasonFile may
            // be empty on that route.
            JObject rasonObject = fittedModel ? null : ReadJsonFile(rasonFile);
            // ReadJsonFile has already logged why the model could not be read, so nothing more is
            // reported here.
            if (rasonObject == null && !fittedModel) { return; }

            // This runs outside the try below, so its exceptions reach Main;
            // GetAwaiter().GetResult() blocks until the request finishes and rethrows the original
            // exception rather than an AggregateException.
            var visual = fittedModel
                ? PrepareFitted(vizName, displayName, rasonToken, modelName, rasonServer).GetAwaiter().GetResult()
                : Prepare(vizName, displayName, rasonObject, rasonToken, modelName, rasonServer);

            try
            {
                Directory.CreateDirectory(outputDir);
                // The base package is chosen by model kind, and an existing package with the same
                // name in the output directory is replaced.
                WritePackage(Path.Combine(templateDir, "base", fittedModel ? "rason-fitted.pbiviz" : "rason-solve.pbiviz"),
                             visual,
                             Path.Combine(outputDir, vizName + ".pbiviz"));

                // expand the TypeScript source with the same visual-specific values
                if (saveWorkDir)
                {
                    // The editable project goes into a folder named like the package, beside it.
                    WriteSource(templateDir, visual, Path.Combine(outputDir, vizName));
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                MessageBox.Show(CreateError, "Custom Power BI Visual", MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Prepares visual metadata, public config, private config, and visual-specific
        /// texts for optimization and prediction/simulation visuals.
        /// </summary>
        static Visual Prepare(string name, string displayName, JObject rasonObject, string token, string modelName, string rasonServer)
        {
            var visual = new Visual { Name = name, DisplayName = displayName, Server = rasonServer };
            // A model with no datasources object gets a visual without data roles; see
            // SetCapabilities.
            if (rasonObject["datasources"] is JObject datasources)
            {
                // one CSV file name per external table datasource, all in /assets
                int fileNumber = 0;
                foreach (var datasource in datasources.Properties())
                {
                    if (!(datasource.Value is JObject table)) { continue; }

                    bool used = false;
                    foreach (var columnsName in new[] { "indexCols", "valueCols" })
                    {
                        // Only array-valued indexCols and valueCols contribute roles, and other
                        // entries of the datasource are left untouched.
                        if (!(table[columnsName] is JArray columnsArray)) { continue; }

                        for (int i = 0; i < columnsArray.Count; i++)
                        {
                            string sourceName = columnsArray[i].ToString();

                            // JSON column names can have any char
                            // but table names can (must) only have underscores
                            string sanitized = sourceName.Replace(' ', '_');

                            visual.Roles.Add(new KeyValuePair<string, string>(sanitized, sourceName));
                            // The model itself is rewritten so that the embedded model names the
                            // same columns as the data roles, so "Unit Cost" becomes "Unit_Cost"
                            // in both places.
                            columnsArray[i] = sanitized;
                            used = true;
                        }
                    }

                    // Only tables that supplied columns and are not already CSV are switched, and
                    // the counter grows only for those: a non-CSV table, then a CSV table, then
                    // another non-CSV table get DataFile_1.csv, an unchanged connection, and
                    // DataFile_2.csv.
                    if (used && ((string)table["type"]) != "csv")
                    {
                        fileNumber++;
                        table["type"] = "csv";
                        table["connection"] = "DataFile_" + fileNumber + ".csv";
                    }
                }
            }
            else
            {
                visual.HasData = false;
            }

            bool managedModel = !string.IsNullOrEmpty(modelName);
            if (managedModel)
            {
                // An explicit model name overrides any modelName already in the model JSON, and it
                // goes into the embedded model that is sent.
                rasonObject["modelName"] = modelName;
            }

            string modelDisplayName = ModelDisplayName(rasonObject, modelName);
            if (!string.IsNullOrEmpty(modelDisplayName))
            {
                visual.Description = (managedModel ? "Solves managed model" : "Solves embedded model") + " '" + modelDisplayName + "'";
            }

            // The model placed here is the rewritten object, and "optimization" is true whenever
            // the model has a variables key, whatever its value.
            visual.Config = new JObject
            {
                { "server", rasonServer ?? string.Empty },
                { "token", token ?? string.Empty },
                { "model", rasonObject },
                { "optimization", rasonObject["variables"] != null },
                { "managed", managedModel },
                { "modelName", modelName ?? string.Empty },
                { "displayName", modelDisplayName }
            };
            return visual;
        }

        /// <summary>
        /// Prepares a scoring visual for a fitted model.
        /// No trained model artifact is packaged in the visual.
        /// RASON reconstructs the fitted transforms and model at the point of use.
        /// </summary>
        static async Task<Visual> PrepareFitted(string name, string displayName, string token, string modelName, string rasonServer)
        {
            var visual = new Visual { Name = name, DisplayName = displayName, Server = rasonServer, Fitted = true };

            JObject info;
            using (var httpClient = new HttpClient())
            {
                // The model name is escaped for use as a single path segment and the token goes in
                // a bearer Authorization header; the reply body must be a JSON object, or
                // JObject.Parse throws and the error reaches Main.
                var request = new HttpRequestMessage(HttpMethod.Get, rasonServer + "/model/" + Uri.EscapeDataString(modelName ?? string.Empty) + "/fitted-info");
                request.Headers.Add("Authorization", "Bearer " + token);
                var response = await httpClient.SendAsync(request);
                var responseBody = await response.Content.ReadAsStringAsync();
                info = JObject.Parse(responseBody);
            }

            // A reply with no type becomes an empty string and is rejected as well.
            string type = (string)info["type"] ?? string.Empty;
            if (!type.Equals("Classification", StringComparison.OrdinalIgnoreCase) &&
                !type.Equals("Regression", StringComparison.OrdinalIgnoreCase))
            {
                throw new Exception("Only Regression and Classification Fitted Models are supported for Power BI at this time.");
            }

            // column names plus RASON data column names, in data mapping order
            var roles = new JArray();
            var names = new JArray();
            // Without a features array the visual gets no roles, but it still keeps its data
            // mappings because HasData stays true.
            foreach (var feature in info["features"] ?? new JArray())
            {
                string column = feature["name"].ToString();
                
                // private column name can have any characters, which is what we want
                // public needs to be text characters so convert anything non text to _
                string roleName = Regex.Replace(column, @"\W", "_");
                visual.Roles.Add(new KeyValuePair<string, string>(roleName, column));
                // featureRoles and featureNames are parallel arrays, so position i in one matches
                // position i in the other.
                roles.Add(roleName);
                names.Add(column);
            }

            // With no model JSON, only an explicit model name can provide the display name.
            string modelDisplayName = ModelDisplayName(null, modelName);
            if (!string.IsNullOrEmpty(modelDisplayName))
            {
                visual.Description = "Scores with fitted model '" + modelDisplayName + "'";
            }

            // No model body is embedded here, only the model name and the target column, since the
            // service already holds the fitted model.
            visual.Config = new JObject
            {
                { "server", rasonServer ?? string.Empty },
                { "token", token ?? string.Empty },
                { "modelName", modelName ?? string.Empty },
                { "displayName", modelDisplayName },
                { "target", (string)info["targetName"] ?? string.Empty },
                { "featureRoles", roles },
                { "featureNames", names }
            };
            return visual;
        }

        /// <summary>
        /// Writes a ready-to-load pbiviz package by replacing package and resource
        /// metadata in the buildable base package.
        /// </summary>
        static void WritePackage(string basePath, Visual visual, string outputPath)
        {
            string packageConfigJson;
            string resourceConfigJson;
            // The base package is read fully and closed before the output is created, so the two
            // paths never hold files open at the same time.
            using (var input = new ZipArchive(File.OpenRead(basePath), ZipArchiveMode.Read))
            {
                var packageConfig = input.GetEntry("package.json");
                // The first resources entry ending in .pbiviz.json is used, and its name is not
                // checked against the GUID.
                var resourceConfig = input.Entries.FirstOrDefault(e => e.FullName.StartsWith("resources/") && e.FullName.EndsWith(".pbiviz.json"));
                if (packageConfig == null || resourceConfig == null)
                {
                    throw new InvalidDataException("'" + basePath + "' is not a visual package");
                }

                packageConfigJson = ReadEntry(packageConfig);
                resourceConfigJson = ReadEntry(resourceConfig);
            }

            // The GUID is replaced in the raw text before parsing, so every property name or value
            // that carries it changes too.
            var package = JObject.Parse(packageConfigJson.Replace(BaseGuid, visual.Guid));
            var resource = JObject.Parse(resourceConfigJson.Replace(BaseGuid, visual.Guid));

            SetVisual((JObject)package["visual"], visual);
            SetVisual((JObject)resource["visual"], visual);
            SetCapabilities((JObject)resource["capabilities"], visual);
            
            var content = (JObject)resource["content"];
            var js = content["js"].ToString();
            // The compact config is turned into a quoted and escaped string literal by
            // JsonConvert.ToString, and it replaces the quoted placeholder, so the script receives
            // the config as a string.
            js = ReplaceOnce(js, ConfigPlaceholder, JsonConvert.ToString(visual.Config.ToString(Formatting.None)), basePath);
            // The base display name must appear exactly once in the script, written as
            // displayName: followed by the quoted name with no space after the colon.
            js = ReplaceOnce(js, "displayName:" + JsonConvert.ToString(BaseDisplayName), "displayName:" + JsonConvert.ToString(visual.DisplayName), basePath);
            content["js"] = js;
            // The new package holds only the package.json entry, a resources folder entry and the
            // resource file; anything else in the base package is not carried over.
            using (var output = new ZipArchive(File.Create(outputPath), ZipArchiveMode.Create))
            {
                WriteEntry(output, "package.json", package.ToString());
                output.CreateEntry("resources/");
                // The resource file is named after the new GUID so that it matches the rewritten
                // metadata.
                WriteEntry(output, "resources/" + visual.Guid + ".pbiviz.json", resource.ToString(Formatting.None));
            }
        }

        /// <summary>
        /// Writes an unpacked source project, including pbiviz.json and dependencies,
        /// so the visual can still be edited or rebuilt.
        /// </summary>
        static void WriteSource(string templateDir, Visual visual, string sourceDir)
        {
            // The trailing separator makes Substring yield a clean relative path, so root "C:\t\"
            // and file "C:\t\src\visual.ts" give "src/visual.ts" (root "/t/" on Mono).
            string root = Path.GetFullPath(templateDir).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            foreach (var file in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
            {
                string relative = file.Substring(root.Length).Replace('\\', '/');
                // Base packages, dependencies and build output are not copied; visual-fitted.ts is
                // left out because for fitted visuals its content is written as src/visual.ts.
                if (relative.StartsWith("base/") || relative.StartsWith("node_modules/") ||
                    relative.StartsWith("dist/") || relative.StartsWith(".tmp/") ||
                    relative == "src/visual-fitted.ts") { continue; }

                string target = Path.Combine(sourceDir, relative.Replace('/', '\\'));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                if (relative == "src/visual.ts")
                {
                    string source = visual.Fitted
                        ? File.ReadAllText(Path.Combine(root, "src", "visual-fitted.ts"))
                        : File.ReadAllText(file);
                    // Indented JSON keeps the config readable in the source, and
                    // JsonConvert.ToString escapes its line breaks, so the literal still stays on
                    // one line.
                    WriteText(target, ReplaceOnce(source,
                        ConfigPlaceholder,
                        JsonConvert.ToString(visual.Config.ToString(Formatting.Indented)),
                        relative));
                }
                else if (relative == "capabilities.json")
                {
                    var capabilities = JObject.Parse(File.ReadAllText(file));
                    SetCapabilities(capabilities, visual);
                    WriteText(target, capabilities.ToString());
                }
                else if (relative == "pbiviz.json")
                {
                    var pbiviz = JObject.Parse(File.ReadAllText(file));
                    SetVisual((JObject)pbiviz["visual"], visual);
                    WriteText(target, pbiviz.ToString());
                }
                else { File.Copy(file, target, true); }
            }
        }

        /// <summary>
        /// Injects one model's visual identity into package and resource metadata.
        /// </summary>
        static void SetVisual(JObject jVisual, Visual visual)
        {
            jVisual["name"] = visual.Name;
            // An empty display name falls back to the safe name, and without a description the
            // template's own description is kept.
            jVisual["displayName"] = string.IsNullOrEmpty(visual.DisplayName) ? visual.Name : visual.DisplayName;
            jVisual["guid"] = visual.Guid;
            if (!string.IsNullOrEmpty(visual.Description)) { jVisual["description"] = visual.Description; }
        }

        static void SetCapabilities(JObject capabilities, Visual visual)
        {
            // Web access is added before the data check, so visuals without data can still reach
            // the model service.
            AddWebAccess(capabilities, visual.Server);

            if (!visual.HasData)
            {
                // Removing both sections leaves a visual that accepts no fields.
                capabilities.Remove("dataRoles");
                capabilities.Remove("dataViewMappings");
                return;
            }

            // The template must provide dataRoles, a first mapping with a first condition and
            // table.rows.select, or these casts and indexes throw.
            var roles = (JArray)capabilities["dataRoles"];
            var mapping = (JObject)capabilities["dataViewMappings"][0];
            var condition = (JObject)mapping["conditions"][0];
            var tableRows = (JArray)mapping["table"]["rows"]["select"];
            foreach (var role in visual.Roles)
            {
                // A repeated role name is skipped, so the first table's display name wins for that
                // role.
                if (roles.Any(r => (string)r["name"] == role.Key)) { continue; }
                tableRows.Add(new JObject { { "for", new JObject { { "in", role.Key } } } });
                roles.Add(new JObject { { "name", role.Key }, { "displayName", role.Value }, { "kind", "GroupingOrMeasure" } });
                // Each role accepts at most one field, unless the template already defines a
                // condition for that role.
                if (condition[role.Key] == null) { condition[role.Key] = new JObject { { "max", 1 } }; }
            }
        }

        /// <summary>
        /// Power BI blocks runtime access unless the model service origin is allowed.
        /// </summary>
        static void AddWebAccess(JObject capabilities, string rasonServer)
        {
            if (string.IsNullOrWhiteSpace(rasonServer) || !Uri.TryCreate(rasonServer, UriKind.Absolute, out var server)) { return; }
            // Only the scheme, host and any non-default port are kept, because Power BI allows
            // access per origin and not per path.
            string origin = server.GetLeftPart(UriPartial.Authority);

            if (!(capabilities["privileges"] is JArray privileges)) { return; }
            foreach (var privilege in privileges)
            {
                var parameters = privilege["parameters"] as JArray;
                if ((string)privilege["name"] == "WebAccess" && parameters != null)
                {
                    // The comparison ignores case, so an origin that the template already lists is
                    // not added twice.
                    if (!parameters.Any(p => string.Equals(p.ToString(), origin, StringComparison.OrdinalIgnoreCase)))
                    {
                        parameters.Add(origin);
                    }
                    // Only the first WebAccess privilege that has a parameters array is updated.
                    return;
                }
            }
        }

        /// <summary>
        /// Replaces exactly one expected source marker so a stale template fails loudly
        /// rather than creating a package with missing visual-specific behavior.
        /// </summary>
        static string ReplaceOnce(string text, string find, string replacement, string where)
        {
            int start = text.IndexOf(find, StringComparison.Ordinal);
            // The second search starts after the end of the first match, so "abcabc" with "abc"
            // throws, while zero matches throws as well.
            if (start < 0 || text.IndexOf(find, start + find.Length, StringComparison.Ordinal) >= 0)
            {
                throw new InvalidDataException("'" + where + "' needs exactly one " + find + "; rebuild the base packages with BuildPowerBIBase.ps1");
            }
            return text.Substring(0, start) + replacement + text.Substring(start + find.Length);
        }

        static string ReadEntry(ZipArchiveEntry entry)
        {
            // Template entries are read as UTF-8 text.
            using (var input = new StreamReader(entry.Open(), Encoding.UTF8)) { return input.ReadToEnd(); }
        }

        static void WriteEntry(ZipArchive zip, string name, string text)
        {
            var entry = zip.CreateEntry(name, CompressionLevel.Optimal);
            // Entries are written without a byte-order mark so the JSON starts with its first
            // character.
            using (var output = new StreamWriter(entry.Open(), new UTF8Encoding(false))) { output.Write(text); }
        }

        static void WriteText(string path, string text)
        {
            File.WriteAllText(path, text, new UTF8Encoding(false));
        }

        static JObject ReadJsonFile(string jsonFilePath)
        {
            try
            {
                // An empty path, a missing file, invalid JSON or a root that is not an object all
                // end in the null return below.
                return JObject.Parse(File.ReadAllText(jsonFilePath));
            }
            catch (Exception e)
            {
                Console.WriteLine("Unable to read json file '" + jsonFilePath + "'");
                Console.WriteLine(e);
            }
            return null;
        }

        // keeps a generated display-name identifier safe for RASON and local paths
        static string SafeName(string name)
        {
            string safe = Regex.Replace(name ?? string.Empty, "[^A-Za-z0-9_]", "_");
            // Only the check ignores underscores, so "***" becomes "___", which has nothing left,
            // and returns "Visual"; "_a_" is returned as it is.
            return safe.Trim('_').Length == 0 ? "Visual" : safe;
        }

        /// <summary>
        /// Explicit managed model names take precedence over modelName in an embedded payload.
        /// </summary>
        static string ModelDisplayName(JObject rasonObject, string modelName)
        {
            if (!string.IsNullOrWhiteSpace(modelName)) { return modelName.Trim(); }

            // A null model, as on the fitted route, or a modelName that is not a string yields an
            // empty display name.
            JToken value = rasonObject?["modelName"];
            return value != null && value.Type == JTokenType.String ? value.ToString().Trim() : string.Empty;
        }
    }
}
