/*
 * Runs rason2pbi.exe as a child process under Mono on models written to a fresh temporary folder,
 * then opens the .pbiviz packages it writes and checks their names, GUIDs, data roles and embedded
 * script. Each test instance has its own work folder, created in the constructor and deleted with
 * its contents in Dispose. Run starts the tool and waits for it, ReadPackage unzips package.json
 * and the resource file it points to, and Roles reads one field from every data role. The
 * fitted-model test also starts a local model service on a free loopback port for the tool to
 * query.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Rason2pbi.Tests
{
    public class PackageTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens, so each test instance gets a folder
        /// of its own.
        /// </summary>
        readonly string work = Path.Combine(Path.GetTempPath(), "r2p-" + Guid.NewGuid().ToString("N"));

        public PackageTests() { Directory.CreateDirectory(work); }

        public void Dispose() { Directory.Delete(work, true); }

        /// <summary>
        /// Two datasources with one index column and one value column each; the tests expect four
        /// data roles from them, in the order Part, Unit Cost, Product, Profit.
        /// </summary>
        const string ProductMix = @"{
  ""modelName"": ""productMix"",
  ""datasources"": {
    ""partsSrc"": { ""type"": ""excel"", ""connection"": ""mix.xlsx"", ""indexCols"": [""Part""], ""valueCols"": [""Unit Cost""] },
    ""profitSrc"": { ""type"": ""csv"", ""connection"": ""profit.csv"", ""indexCols"": [""Product""], ""valueCols"": [""Profit""] }
  },
  ""variables"": { ""x"": { ""dimensions"": [""Product""], ""lower"": 0 } },
  ""objective"": { ""total"": { ""type"": ""maximize"", ""formula"": ""sumproduct(x, profit)"" } }
}";

        // Runs rason2pbi.exe under Mono from its own folder, where the build put vizTemplate.
        static string Run(params string[] args)
        {
            // The test folder (not a shadow copy) holds rason2pbi.exe and vizTemplate.
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "rason2pbi.exe");
            // Each argument is wrapped in double quotes, so names with spaces, such as "Product
            // Mix", reach the tool as one argument; quotes inside an argument are not escaped.
            var info = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                WorkingDirectory = Path.GetDirectoryName(exe),
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            // MONO_IOMAP=all makes Mono resolve file paths regardless of letter case and of the
            // kind of separator.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var process = Process.Start(info))
            {
                // Standard output is drained asynchronously before the wait, so the child can't
                // block on a full pipe while the test waits for it to exit.
                var output = process.StandardOutput.ReadToEndAsync();
                // A failure while building would wait on its message box.
                if (!process.WaitForExit(60000)) { process.Kill(); throw new TimeoutException("rason2pbi did not finish"); }
                // The process has exited by now, so Result returns the whole output without
                // blocking.
                return output.Result;
            }
        }

        // The package's package.json and its resource file, which must be named after the visual's GUID.
        static (JObject package, JObject resource) ReadPackage(string path)
        {
            using (var zip = ZipFile.OpenRead(path))
            {
                var package = JObject.Parse(new StreamReader(zip.GetEntry("package.json").Open()).ReadToEnd());
                // The entry name is built from the GUID in package.json, so if the two GUIDs
                // differ, GetEntry returns null and Assert.NotNull fails.
                var entry = zip.GetEntry("resources/" + (string)package["visual"]["guid"] + ".pbiviz.json");
                Assert.NotNull(entry);
                return (package, JObject.Parse(new StreamReader(entry.Open()).ReadToEnd()));
            }
        }

        static string[] Roles(JObject capabilities, string field)
        {
            // Keeps the order of the data roles, because the tests compare whole arrays.
            return capabilities["dataRoles"].Select(r => (string)r[field]).ToArray();
        }

        [Fact]
        public void ModelFileGivesPackageWithNameGuidAndTableRoles()
        {
            File.WriteAllText(Path.Combine(work, "mix.json"), ProductMix);
            string output = Path.Combine(work, "out");

            // "-n" sets the display name; the package file and the visual name replace its space
            // with an underscore, as the assertions below show.
            Run("-r", Path.Combine(work, "mix.json"), "-t", "tok", "-n", "Product Mix", "-o", output, "-a", "http://127.0.0.1:9/api");

            var (package, resource) = ReadPackage(Path.Combine(output, "Product_Mix.pbiviz"));
            Assert.Equal("Product_Mix", (string)package["visual"]["name"]);
            Assert.Equal("Product Mix", (string)resource["visual"]["displayName"]);
            Assert.Matches("^PBI_CV_[0-9a-f]{32}$", (string)package["visual"]["guid"]);
            Assert.Equal((string)package["visual"]["guid"], (string)resource["visual"]["guid"]);
            var capabilities = (JObject)resource["capabilities"];
            // Role names swap spaces for underscores, so "Unit Cost" becomes "Unit_Cost", while
            // the display names keep the space.
            Assert.Equal(new[] { "Part", "Unit_Cost", "Product", "Profit" }, Roles(capabilities, "name"));
            Assert.Equal(new[] { "Part", "Unit Cost", "Product", "Profit" }, Roles(capabilities, "displayName"));
            string js = (string)resource["content"]["js"];
            // The template's %RASON_CONFIG% marker must be gone from the script, replaced by
            // configuration that holds the display name and a data file name.
            Assert.DoesNotContain("%RASON_CONFIG%", js);
            Assert.Contains("displayName:\"Product Mix\"", js);
            Assert.Contains("DataFile_1.csv", js);
        }

        [Fact]
        public void WildcardGivesOnePackageAndSourceProjectPerFile()
        {
            File.WriteAllText(Path.Combine(work, "PlanA.json"), ProductMix);
            File.WriteAllText(Path.Combine(work, "PlanB.json"), ProductMix);
            string output = Path.Combine(work, "out");

            // "-s" also writes a source project folder for each model (PlanA, PlanB) containing
            // pbiviz.json, capabilities.json and src/visual.ts, which the assertions below read.
            Run("-r", Path.Combine(work, "Plan*.json"), "-t", "tok", "-o", output, "-s", "-a", "http://127.0.0.1:9/api");

            var a = ReadPackage(Path.Combine(output, "PlanA.pbiviz"));
            var b = ReadPackage(Path.Combine(output, "PlanB.pbiviz"));
            Assert.Equal("PlanB", (string)b.package["visual"]["name"]);
            // The two models have identical content, yet each package gets a GUID of its own.
            Assert.NotEqual((string)a.package["visual"]["guid"], (string)b.package["visual"]["guid"]);
            var pbiviz = JObject.Parse(File.ReadAllText(Path.Combine(output, "PlanA", "pbiviz.json")));
            Assert.Equal((string)a.package["visual"]["guid"], (string)pbiviz["visual"]["guid"]);
            var capabilities = JObject.Parse(File.ReadAllText(Path.Combine(output, "PlanA", "capabilities.json")));
            Assert.Equal(new[] { "Part", "Unit_Cost", "Product", "Profit" }, Roles(capabilities, "name"));
            // Inside visual.ts the token sits in an escaped JSON string, which is why the expected
            // text includes backslash-quote pairs.
            Assert.Contains("\\\"token\\\": \\\"tok\\\"", File.ReadAllText(Path.Combine(output, "PlanB", "src", "visual.ts")));
            // This model is not fitted, so no visual-fitted.ts is written.
            Assert.False(File.Exists(Path.Combine(output, "PlanA", "src", "visual-fitted.ts")));

            // A pattern that matches one file names the visual after that file too.
            File.WriteAllText(Path.Combine(work, "SoloA.json"), ProductMix);
            // There is no "-n" here, so the display name can only come from the file name.
            Run("-r", Path.Combine(work, "Solo*.json"), "-t", "tok", "-o", output, "-a", "http://127.0.0.1:9/api");
            var solo = ReadPackage(Path.Combine(output, "SoloA.pbiviz"));
            Assert.Equal("SoloA", (string)solo.resource["visual"]["displayName"]);
        }

        [Fact]
        public void ModelWithoutDatasourcesGivesVisualWithoutDataRoles()
        {
            File.WriteAllText(Path.Combine(work, "plain.json"), @"{ ""variables"": { ""x"": { ""lower"": 0 } } }");
            string output = Path.Combine(work, "out");

            Run("-r", Path.Combine(work, "plain.json"), "-t", "tok", "-o", output, "-a", "http://127.0.0.1:9/api");

            var capabilities = (JObject)ReadPackage(Path.Combine(output, "plain.pbiviz")).resource["capabilities"];
            // With no datasources, capabilities leaves out dataRoles and dataViewMappings entirely
            // rather than holding them empty.
            Assert.Null(capabilities["dataRoles"]);
            Assert.Null(capabilities["dataViewMappings"]);
        }

        [Fact]
        public void FittedModelTakesFeaturesFromTheModelService()
        {
            string models = Path.Combine(work, "models");
            Directory.CreateDirectory(models);
            File.WriteAllText(Path.Combine(models, "houses.json"), @"{
  ""modelName"": ""housePrices"",
  ""modelType"": ""datamining"",
  ""datasources"": { ""houseSrc"": { ""type"": ""csv"", ""connection"": ""houses.csv"" } },
  ""datasets"": { ""myData"": { ""binding"": ""houseSrc"", ""targetCol"": ""Price"" } },
  ""estimator"": { ""priceRegression"": { ""type"": ""regression"", ""algorithm"": ""linearRegression"" } },
  ""actions"": { ""priceRegressionModel"": { ""data"": ""myData"", ""estimator"": ""priceRegression"", ""action"": ""fit"" } }
}");
            File.WriteAllText(Path.Combine(models, "houses.csv"), "Rooms,Floor Area,Price\n3,80,210000\n4,110,320000\n");
            string output = Path.Combine(work, "out");

            // Listening on port 0 makes the system pick a free port, which is read and released at
            // once so the service can bind it; another process could take it before the service
            // does.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var server = new ModelService.Server(port, models);
            server.Start();
            try
            {
                // Here "-r none" with "-m housePrices" names a model held by the service instead
                // of a file, and "-a" points the tool at that service.
                Run("-b", "true", "-m", "housePrices", "-r", "none", "-t", "tok", "-n", "Houses", "-o", output, "-a", "http://127.0.0.1:" + port + "/api");
            }
            finally { server.Stop(); }

            var resource = ReadPackage(Path.Combine(output, "Houses.pbiviz")).resource;
            var capabilities = (JObject)resource["capabilities"];
            // The roles are the CSV's columns without the target column Price, in file order:
            // Rooms, then Floor Area.
            Assert.Equal(new[] { "Rooms", "Floor_Area" }, Roles(capabilities, "name"));
            Assert.Equal(new[] { "Rooms", "Floor Area" }, Roles(capabilities, "displayName"));
            // The service's origin must appear among the visual's privilege parameters.
            Assert.Contains("http://127.0.0.1:" + port, capabilities["privileges"][0]["parameters"].Select(p => (string)p));
            // The fitted model's target column is written into the script as escaped JSON.
            Assert.Contains("\\\"target\\\":\\\"Price\\\"", (string)resource["content"]["js"]);
        }
    }
}
