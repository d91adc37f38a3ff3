/*
 * Runs add-in jobs that call a remote modelling service against a local ModelService.Server,
 * started once for the class on a loopback port that ServiceSettings chooses and writes into the
 * machine registry before the add-in loads. Each test gets a fresh spreadsheet host with a shown
 * main window, a copy of Plan.xlsx opened, and the add-in loaded; Dispose terminates the add-in,
 * closes the window and deletes the copy. Jobs that return tasks are driven by Await, which pumps
 * the message loop so that continuations posted to the Windows Forms context run. Dialogs the jobs
 * open are answered through HostJobsTests.AsUser, and results are checked in the service's folder,
 * in the cells, or through the add-in's own query methods.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Xunit;

namespace RiskSolver.Tests
{
    static class ServiceSettings
    {
        /// <summary>The port of this machine where RemoteServiceTests starts the modelling service. Reading it first
        /// records the add-in's machine settings as an installer would, before the add-in loads and reads them: the
        /// remote addresses point at that port, the examples folder at the one the build fills beside the tests.</summary>
        internal static readonly int Port = Record();

        /// <summary>
        /// Listening on port 0 makes the system choose a free loopback port, which is released at
        /// once so the service can bind it.
        /// </summary>
        static int Record()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // CreateSubKey opens the key or creates it, so a rerun overwrites the values left by
            // the one before.
            using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\TeldazoSystems\AnalyticSolverPlatform\17.0"))
            {
                // The four domain settings are written without a trailing slash; the Tableau test
                // expects exactly this form in its script.
                foreach (string name in new[] { "AnalyticSolverAddinDomain", "AnalyticSolverDomain", "RasonDomain", "RasonServerDomain" })
                    key.SetValue(name, "http://127.0.0.1:" + port);
                key.SetValue("UpdateDomain", "http://127.0.0.1:" + port + "/");
                key.SetValue("DatasetsUri", "http://127.0.0.1:" + port + "/v1.0/myorg/datasets");
                key.SetValue("GraphDomain", "http://127.0.0.1:" + port + "/");
                key.SetValue("ExamplesDir", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Examples"));
            }
            return port;
        }
    }

    // The add-in's jobs that call the remote modelling service, against the local stand-in (stubs/ModelService) started
    // here on a free port of 127.0.0.1; the add-in's address settings point at it as an installer would set them.
    [Collection("add-in host")]
    public class RemoteServiceTests : IDisposable
    {
        /// <summary>
        /// The service's root folder: uploaded models, update files, datasets, teams and examples
        /// all land under it, which is where the tests look for them.
        /// </summary>
        static readonly string s_folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        static readonly ModelService.Server s_service;

        /// <summary>
        /// Runs once, before the class is first used, so every test shares one service; reading
        /// ServiceSettings.Port here makes Record write the registry first.
        /// </summary>
        static RemoteServiceTests()
        {
            // The update subfolder is created up front because
            // UpdateCheckAndDefaultsComeFromTheService writes files straight into it.
            Directory.CreateDirectory(Path.Combine(s_folder, "update"));
            s_service = new ModelService.Server(ServiceSettings.Port, s_folder);
            s_service.Start();
        }

        /// <summary>
        /// These fields are built anew for each test, because xUnit creates a new instance of the
        /// class for every test.
        /// </summary>
        readonly ExcelStandIn.Application _excel = new ExcelStandIn.Application();
        readonly Form _main = new Form { Text = "Spreadsheet" };
        readonly RS.RSInterface _rs;
        readonly string _path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx");

        public RemoteServiceTests()
        {
            // Showing the form creates its handle, which is then given to the host as its window
            // handle.
            _main.Show();
            _excel.Hwnd = (long)_main.Handle;
            // Data/Plan.xlsx: make chairs (B2) and tables (C2) for 15 and 25 in 40 hours, at most 6 chairs.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Plan.xlsx"), _path);
            // The workbook is opened before Load, so the add-in starts with Plan.xlsx active.
            _excel.Workbooks.Open(_path);
            // The interface returned here is what the tests call, and Dispose terminates it.
            _rs = AddinHost.Program.Load(_excel);
            // As in the host, the jobs' continuations come back to the thread of the windows.
            System.Threading.SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
        }

        public void Dispose()
        {
            _rs.Term();
            _main.Close();
            File.Delete(_path);
        }

        /// <summary>
        /// Reads Value2 from the active sheet; the tests cast the numbers it returns to double.
        /// </summary>
        object Cell(string address) { return _excel.ActiveSheet.get_Range(address, Type.Missing).Value2; }

        /// <summary>Awaits a job as the host does, with the message loop running for its continuations.</summary>
        static void Await(System.Threading.Tasks.Task job)
        {
            while (!job.IsCompleted) Application.DoEvents();
            // GetResult rethrows the job's own exception rather than one wrapped in an
            // AggregateException.
            job.GetAwaiter().GetResult();
        }

        /// <summary>
        /// A one-line JSON model longer than 40 characters; the first create-model test splits it
        /// into two cells at character 40.
        /// </summary>
        const string Mix = "{\"modelName\":\"Mix\",\"variables\":{\"x\":{\"lower\":0,\"upper\":4}},\"objective\":{\"f\":{\"type\":\"maximize\",\"formula\":\"3*x\"}}}";

        [Fact]
        public void GetRasonModelGivesTheWorkbooksModel()
        {
            // The model is built from the workbook: B7 is the objective to maximize, and B6 holds
            // the 40 hours.
            JObject model = JObject.Parse(_rs.GetRasonModel("token", false));
            Assert.Equal("maximize", (string)model["objective"]["Plan_B7"]["type"]);
            Assert.Equal(40, (double)model["data"]["Plan_B6"]["value"]);
        }

        [Fact]
        public void RunOnRasonServerLoadsTheServersSolution()
        {
            // The job sends the workbook's model to the service and writes the solution it gets
            // back into the cells.
            Await(_rs.RunOnRasonServer("token", "", 0, 0, ""));
            // 15 x + 25 y with 2 x + 5 y <= 40 and x <= 6: x = 6, y = 5.6, profit 230.
            Assert.Equal(6, (double)Cell("B2"), 6);
            Assert.Equal(5.6, (double)Cell("C2"), 6);
            Assert.Equal(230, (double)Cell("B7"), 6);
            // The model sent to the service is removed there once its solution is in.
            Assert.False(File.Exists(Path.Combine(s_folder, Path.GetFileNameWithoutExtension(_path) + ".xlsx")));
        }

        [Fact]
        public void RunOnRasonServerLoadsASimulationsOutputs()
        {
            // Data/Risk.xlsx: demand =PsiNormal(100,10) and price =PsiUniform(8,12); the outputs are the revenue (B3)
            // and the revenue less 800 (B5).
            string book = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Risk.xlsx"), book);
            _excel.Workbooks.Open(book);
            // Queues a click on "Yes" for the next message box the job shows.
            HostJobsTests.AsUser("MessageBoxForm", box => HostJobsTests.Click(box, "Yes"));
            Await(_rs.RunOnRasonServer("token", "", 0, 1, ""));
            // The server's trials are the workbook's simulation: means near 100 * 10 and 1000 - 800.
            foreach (var output in new[] { Tuple.Create(3, 1000.0), Tuple.Create(5, 200.0) })
                Assert.InRange((double)JObject.Parse(_rs.Output_GetData("{\"cell\":\"Risk!B" + output.Item1 + "\"}"))["simResults"]["0"]["outputs"]
                    ["'Risk'!$B$" + output.Item1]["statistics"]["mean"], output.Item2 - 20, output.Item2 + 20);
            // The status bar is cleared once the job ends.
            Assert.Equal("", _excel.StatusBar);
            // The uploaded workbook has been removed from the service's folder.
            Assert.False(File.Exists(Path.Combine(s_folder, Path.GetFileName(book))));
            File.Delete(book);
        }

        [Fact]
        public void UpdateCheckAndDefaultsComeFromTheService()
        {
            // The service's defaults file sets ParameterAnalysis, and getMaxDefault returns that
            // value.
            File.WriteAllText(Path.Combine(s_folder, "update", "defaults.txt"), "{\"ParameterAnalysis\": 5000}");
            Assert.Equal(5000, _rs.getMaxDefault());
            // The published version against the add-in's own (27.0.0.0): the same, the same major and minor, or not.
            File.WriteAllText(Path.Combine(s_folder, "update", "RSP.txt"), "V27.0.0.0");
            // 0 when the published version is the add-in's own.
            Assert.Equal(0, _rs.UpdateProduct_OnAction());
            string version = typeof(RS.RSInterface).Assembly.GetName().Version.ToString();
            File.WriteAllText(Path.Combine(s_folder, "update", "RSP.txt"), "v" + version.Substring(0, 4) + "9.9.9");
            Assert.Equal(1, _rs.UpdateProduct_OnAction());
            File.WriteAllText(Path.Combine(s_folder, "update", "RSP.txt"), "v99.9.9.9");
            // A different major version gives 2.
            Assert.Equal(2, _rs.UpdateProduct_OnAction());
        }
    
        [Fact]
        public void CreateModelAsyncStoresTheModelHeldInTheCells()
        {
            // The model is split across E1 and E2; the stored file must equal Mix, so the cells'
            // texts are joined in order with nothing between them.
            _excel.ActiveSheet.get_Range("E1", Type.Missing).Value2 = Mix.Substring(0, 40);
            _excel.ActiveSheet.get_Range("E2", Type.Missing).Value2 = Mix.Substring(40);
            Await(_rs.CreateModelAsync("Mix", "Plan!E1:E2", "token", false, ""));
            Assert.Equal(Mix, File.ReadAllText(Path.Combine(s_folder, "Mix.json")));
        }

        [Fact]
        public void CreateModelAsyncStoresAnAccentedModelUnchanged()
        {
            // File.ReadAllText decodes UTF-8 by default, so equality shows that the accented
            // letters and the euro sign survive the upload unchanged.
            string accented = Mix.Replace("\"Mix\",", "\"Mix\",\"comment\":\"Coût à 5 €\",");
            _excel.ActiveSheet.get_Range("E1", Type.Missing).Value2 = accented;
            Await(_rs.CreateModelAsync("Mix", "Plan!E1:E1", "token", false, ""));
            Assert.Equal(accented, File.ReadAllText(Path.Combine(s_folder, "Mix.json")));
        }

        [Fact]
        public void UploadModeltoRasonStoresTheModelWithItsData()
        {
            // The model's CSV shares its base name (Mix.csv) and is uploaded along with it.
            string model = Path.Combine(Path.GetTempPath(), "Mix.json");
            File.WriteAllText(model, Mix);
            File.WriteAllText(Path.ChangeExtension(model, ".csv"), "x\n1\n");
            // The model is stored before the sign-in to open it in the editor, which reports in a box here.
            HostJobsTests.AsUser("MessageBoxForm", box => box.Close());
            _rs.UploadModeltoRason(model, "token", "Mix", true);
            Assert.Equal(Mix, File.ReadAllText(Path.Combine(s_folder, "Mix.json")));
            Assert.Equal("x\n1\n", File.ReadAllText(Path.Combine(s_folder, "Mix.csv")));
        }
    
        [Fact]
        public void ExamplesAreOpenedAndDownloadedFromTheService()
        {
            // The folder layout under the service's root from which the add-in fetches examples.
            string examples = Path.Combine(s_folder, "v21.5", "common", "webaddins", "CommonApp", "Examples");
            Directory.CreateDirectory(examples);
            // Overwrite is on, so a rerun can copy over the file again.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Examples", "Examples.book"), Path.Combine(examples, "Inventory.book"), true);
            _rs.openExample("Inventory.book");
            Assert.Equal("Inventory.book", _excel.ActiveWorkbook.Name);

            // Deleted first, so a copy left by an earlier run can't satisfy the comparison below.
            string downloaded = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads", "Inventory.book");
            File.Delete(downloaded);
            bool told = false;
            HostJobsTests.AsUser("MessageBoxForm", box => { told = true; box.Close(); });
            _rs.downloadZip("Inventory.book");
            // The confirmation box marks the end of the download; the loop pumps messages for
            // about 10 seconds (1000 × 10 ms) at most, and the comparison then fails if nothing
            // arrived.
            for (int i = 0; i < 1000 && !told; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(10); }
            Assert.Equal(File.ReadAllText(Path.Combine(examples, "Inventory.book")), File.ReadAllText(downloaded));
            File.Delete(downloaded);
        }
    
        [Fact]
        public void TableauAddinWritesTheExtensionWithTheModelFilledIn()
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory, output = Path.Combine(s_folder, "out");
            foreach (string file in Directory.GetFiles(Path.Combine(bin, "TableauExtension"), "*", SearchOption.AllDirectories))
            {
                // Cutting off the base-directory prefix leaves the path relative to it, and the
                // files are mirrored under the service's root with the same layout.
                string copy = Path.Combine(s_folder, file.Substring(bin.Length).TrimStart('/'));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy, true);
            }
            string model = Path.Combine(s_folder, "Mix.rason");
            File.WriteAllText(model, Mix);
            HostJobsTests.AsUser("MessageBoxForm", box => box.Close());
            // Fills the extension's script from the model file and writes it, along with the
            // extension's files, to output.
            Await(_rs.TableauAddin(model, output, "customer", bin, ""));
            string script = File.ReadAllText(Path.Combine(output, "solver.js"));
            Assert.Contains("var model = {", script);
            Assert.Contains("\"upper\": 4", script);
            Assert.Contains("var optimization = true;", script);
            // The domain comes from the registry value written without a trailing slash.
            Assert.Contains("var domain = \"http://127.0.0.1:" + ServiceSettings.Port + "\";", script);
            Assert.True(File.Exists(Path.Combine(output, "Extensions", "solver.trex")));

            // A fitted model: its target and features come from the service.
            File.WriteAllText(Path.Combine(s_folder, "Houses.json"), "{\"modelName\":\"Houses\",\"estimator\":{\"e\":{\"type\":\"regression\"}}," +
                "\"datasets\":{\"d\":{\"targetCol\":\"Price\",\"selectedCols\":[\"Area\",\"Rooms\",\"Price\"]}}," +
                "\"actions\":{\"a\":{\"action\":\"fit\",\"estimator\":\"e\",\"data\":\"d\"}}}");
            HostJobsTests.AsUser("MessageBoxForm", box => box.Close());
            // An empty model path with the model name "Houses" makes the job take the model from
            // the service.
            Await(_rs.TableauAddin("", output, "customer", bin, "Houses", true));
            script = File.ReadAllText(Path.Combine(output, "solver.js"));
            Assert.Contains("var target = \"Price\";", script);
            // The feature columns are selectedCols without the target column Price.
            Assert.Contains("var columns = [\"Area\",\"Rooms\"];", script);
        }
    
        [Fact]
        public void TestConnectionFindsTheServerAtItsAddressAndPort()
        {
            string answer = null;
            // AsUser calls nest: the inner handler is registered inside the outer one before
            // "Add..." is clicked, so the dialog that click opens gets answered too.
            HostJobsTests.AsUser("SolverServers", manager =>
            {
                HostJobsTests.AsUser("FrmAddEditServer", server =>
                {
                    ((RadioButton)server.Controls.Find("rbSDK", true)[0]).Checked = true;
                    server.Controls.Find("tbAddress", true)[0].Text = "127.0.0.1";
                    server.Controls.Find("tbPort", true)[0].Text = ServiceSettings.Port.ToString();
                    HostJobsTests.Click(server, "Test Connection");
                    // The connection result is read before Cancel closes the dialog.
                    answer = server.Controls.Find("tbConnect", true)[0].Text;
                    HostJobsTests.Click(server, "Cancel");
                });
                HostJobsTests.Click(manager, "Add...");
                HostJobsTests.Click(manager, "Close");
            });
            // Opens the server manager, which the queued handlers then drive.
            _rs.SolverServerManager();
            Assert.StartsWith("Success", answer);
        }

        [Fact]
        public void DashboardExportsPutTheLastRunsInDatasetsOfTheService()
        {
            // The sign-in stand-in signs the user in; the add-in then takes its token from its cache.
            string token = SignIn.Program.Issue("user@example.org");
            // The token cached by the sign-in is the one the add-in returns.
            Assert.Equal(token, _rs.GetMsftAccessToken(""));
            string book = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".book");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Profit.book"), book);
            _excel.Workbooks.Open(book);
            // The simulation results can be read right after this call returns, as the next line
            // does.
            _rs.SimButton_Action();
            double mean = (double)JObject.Parse(_rs.Output_GetData("{\"cell\":\"Model!B5\"}"))["simResults"]["0"]["outputs"]["'Model'!$B$5"]["statistics"]["mean"];
            HostJobsTests.AsUser("frmDataSets", dlg => { dlg.Controls.Find("txtDataSet", true)[0].Text = "Profit run"; HostJobsTests.Click(dlg, "OK"); });
            HostJobsTests.AsUser("MessageBoxForm", box => box.Close());
            Await(_rs.ExportSimPowerBI());
            // The service saves each dataset as a JSON file under datasets; Single fails unless
            // exactly one of them carries this name.
            JObject dataset = Directory.GetFiles(Path.Combine(s_folder, "datasets")).Select(f => JObject.Parse(File.ReadAllText(f))).Single(d => (string)d["name"] == "Profit run");
            JArray stats = (JArray)dataset["tables"].Single(t => (string)t["name"] == "OutputStatistics")["rows"];
            Assert.Equal(mean, (double)stats[0]["Mean"], 6);
            // Two optimizations of the profit (its objective) over the fixed cost, then their export.
            _excel.ActiveSheet.get_Range("B4", Type.Missing).Formula = "=PsiOptParam(100,200)";
            _excel.ActiveWorkbook.Names.Add("Model!solver_opt", "=Model!$B$5");
            // "major":2 asks for two optimizations over the fixed cost in B4.
            _rs.ParamAnalysis_Run("{\"kind\":\"opt\",\"results\":[\"Model!$B$5\"],\"params\":[\"Model!$B$4\"],\"major\":2}");
            HostJobsTests.AsUser("frmDataSets", dlg => { dlg.Controls.Find("txtDataSet", true)[0].Text = "Profit plan"; HostJobsTests.Click(dlg, "OK"); });
            HostJobsTests.AsUser("MessageBoxForm", box => box.Close());
            Await(_rs.ExportOptPowerBI());
            dataset = Directory.GetFiles(Path.Combine(s_folder, "datasets")).Select(f => JObject.Parse(File.ReadAllText(f))).Single(d => (string)d["name"] == "Profit plan");
            JArray objective = (JArray)dataset["tables"].Single(t => (string)t["name"] == "Objective")["rows"];
            // The two objective values differ by exactly 100, the step of the fixed cost from 100
            // to 200.
            Assert.Equal(new[] { 266.67, 166.67 }, objective.Select(r => Math.Round((double)r["Value"], 2)));
            // Clearing the cache deletes the sign-in's cache file.
            _rs.ClearTeamsLoginCache();
            Assert.False(File.Exists(SignIn.Program.CachePath));
            File.Delete(book);
        }

        [Fact]
        public void MessageTeamsPostsTheWorkbooksCellsAndReportToAChannel()
        {
            // The service lists one team, t1, with a single channel, c1, named General.
            File.WriteAllText(Path.Combine(s_folder, "teams.json"), "{\"value\":[{\"id\":\"t1\",\"displayName\":\"Planning\",\"channels\":[{\"id\":\"c1\",\"displayName\":\"General\"}]}]}");
            SignIn.Program.Issue("user@example.org");
            string book = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".book");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Profit.book"), book);
            _excel.Workbooks.Open(book);
            _rs.SimButton_Action();
            bool sent = false;
            HostJobsTests.AsUser("MessageBoxForm", box => { sent = true; box.Close(); });
            Await(_rs.MessageTeams(true));
            // Pumps messages for at most about 10 seconds (500 × 20 ms) until the confirmation box
            // shows.
            for (int i = 0; i < 500 && !sent; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(20); }
            // The last entry in the channel's messages.json is the newest post.
            JObject message = (JObject)JArray.Parse(File.ReadAllText(Path.Combine(s_folder, "teams", "t1", "c1", "messages.json"))).Last;
            Assert.Contains("<td>Model!$B$5</td>", (string)message["body"]["content"]);
            string report = Path.GetFileNameWithoutExtension(book) + ".xlsx";
            Assert.Equal(report, (string)message["attachments"][0]["name"]);
            // The attached report is stored under the channel's display name rather than its id.
            Assert.True(File.Exists(Path.Combine(s_folder, "teams", "t1", "General", report)));
            _rs.ClearTeamsLoginCache();
            File.Delete(book);
        }

        [Fact]
        public void InputDialogExportsAModelIntoTheRunningReportDesignersEngine()
        {
            // The report designer stand-in opens a report, with its engine in a workspace under a root of this test's.
            Environment.SetEnvironmentVariable("ANALYSIS_WORKSPACES", Path.Combine(s_folder, "workspaces"));
            string designer = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/PowerBiDesktop/bin/PBIDesktop"));
            // Each designer is started on a .pbix under the service's root, with standard output
            // redirected; the first line it prints is the data folder of its engine.
            Func<string, System.Diagnostics.Process> open = pbix => System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(designer,
                "\"" + Path.Combine(s_folder, pbix) + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
            var report = open("Plan.pbix");
            // Another report whose engine is still starting: its port file is still empty.
            var starting = open("Starting.pbix");
            try
            {
                string data = report.StandardOutput.ReadLine(), empty = Path.Combine(starting.StandardOutput.ReadLine(), "msmdsrv.port.txt");
                // Waits at most about 5 seconds (100 × 50 ms) for the open report's port file to
                // appear.
                for (int i = 0; i < 100 && !File.Exists(Path.Combine(data, "msmdsrv.port.txt")); i++) System.Threading.Thread.Sleep(50);
                for (int i = 0; i < 100 && !(File.Exists(empty) && File.ReadAllText(empty) != ""); i++) System.Threading.Thread.Sleep(50);
                // This port file is emptied after it has been filled, so the second engine's port
                // can't be known when the dialog looks.
                File.WriteAllText(empty, "");
                using (var dlg = new RS.PowerBi.InputDialog(Mix, "user@example.org", "u1", "Mix"))
                {
                    string listed = null;
                    // The dialog's first combo box lists the running reports; its text is read and
                    // then OK is clicked.
                    HostJobsTests.AsUser("InputDialog", f => { var list = All(f).OfType<ComboBox>().First(); listed = list.Text; HostJobsTests.Click(f, "OK"); });
                    Assert.Equal(DialogResult.OK, dlg.ShowDialog());
                    // Only the report whose engine has a port is listed.
                    Assert.Equal(Path.Combine(s_folder, "Plan.pbix"), listed);
                }
                // The model's annotations, its content among them, are saved in the engine's database.
                string database = File.ReadAllText(Path.Combine(data, "database.json"));
                Assert.Contains("RasonModelContent", database);
                Assert.Contains("3*x", database);
            }
            finally
            {
                // Both designers are killed in the finally, even if an assertion failed.
                report.Kill();
                starting.Kill();
            }
        }

        /// <summary>
        /// Returns every descendant control of c, depth first, each parent before its children.
        /// </summary>
        static System.Collections.Generic.IEnumerable<Control> All(Control c)
        {
            return c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));
        }
    }
}
