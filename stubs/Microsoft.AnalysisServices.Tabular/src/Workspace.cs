// Stand-in for the report designer's local tabular engine (Microsoft.AnalysisServices.Tabular): the
// engine a running report keeps in its workspace folder. An engine is found by the port written in
// <workspace>/Data/msmdsrv.port.txt under the workspace root, and its database is kept in
// <workspace>/Data/database.json, read on Connect and written by Model.SaveChanges.
// The root is the ANALYSIS_WORKSPACES variable when set, else the folder the add-in scans first.
using System;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;

namespace Microsoft.AnalysisServices.Tabular
{
    internal static class Workspace
    {
        internal const string PortFileName = "msmdsrv.port.txt";
        internal const string DatabaseFileName = "database.json";

        internal static string Root()
        {
            string root = Environment.GetEnvironmentVariable("ANALYSIS_WORKSPACES");
            if (!string.IsNullOrEmpty(root))
                return root;
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
                "AppData", "Local", "Microsoft", "Power BI Desktop", "AnalysisServicesWorkspaces");
        }

        /// <summary>
        /// The Data folder of the workspace whose port file holds the port of the connection string
        /// ("localhost:52100" or "Provider=MSOLAP;Data Source=localhost:52100;"). Only this machine's
        /// engines can be reached.
        /// </summary>
        internal static string DataFolder(string connectionString)
        {
            string source = connectionString.Trim();
            foreach (string part in connectionString.Split(';'))
            {
                int i = part.IndexOf('=');
                if (i > 0 && part.Substring(0, i).Trim().Equals("Data Source", StringComparison.OrdinalIgnoreCase))
                    source = part.Substring(i + 1).Trim();
            }
            int colon = source.LastIndexOf(':');
            int port;
            if (colon < 0 || !int.TryParse(source.Substring(colon + 1), out port))
                throw new ArgumentException("The connection string names no engine port: " + connectionString);
            string host = source.Substring(0, colon);
            if (!host.Equals("localhost", StringComparison.OrdinalIgnoreCase) && host != "127.0.0.1" && host != ".")
                throw new InvalidOperationException("Only a local engine can be reached, not " + host + ".");

            string root = Root();
            if (Directory.Exists(root))
            {
                foreach (string dir in Directory.GetDirectories(root))
                {
                    string data = Path.Combine(dir, "Data");
                    string portFile = Path.Combine(data, PortFileName);
                    if (File.Exists(portFile) && ReadPort(portFile) == port)
                        return data;
                }
            }
            throw new InvalidOperationException("No connection could be made: no engine listens on port " + port + ".");
        }

        // The engine writes its port as UTF-16 text; plain text is read too.
        static int ReadPort(string portFile)
        {
            byte[] raw = File.ReadAllBytes(portFile);
            string text = raw.Any(b => b == 0) ? Encoding.Unicode.GetString(raw) : Encoding.UTF8.GetString(raw);
            int port;
            return int.TryParse(text.Trim().TrimStart('\uFEFF'), out port) ? port : -1;
        }

        /// <summary>
        /// The database kept in the folder; a workspace whose report has not saved a database yet
        /// holds an empty one named after the workspace.
        /// </summary>
        internal static Database Load(string dataFolder)
        {
            string file = Path.Combine(dataFolder, DatabaseFileName);
            Database db;
            if (File.Exists(file))
                db = JsonConvert.DeserializeObject<Database>(File.ReadAllText(file));
            else
                db = new Database { Name = Path.GetFileName(Path.GetDirectoryName(dataFolder)), CompatibilityLevel = 1550, LastUpdate = DateTime.Now, Model = new Model { Name = "Model" } };
            db.Attach(dataFolder);
            return db;
        }

        internal static void Save(Database db, string dataFolder)
        {
            File.WriteAllText(Path.Combine(dataFolder, DatabaseFileName), JsonConvert.SerializeObject(db, Formatting.Indented));
        }
    }
}
