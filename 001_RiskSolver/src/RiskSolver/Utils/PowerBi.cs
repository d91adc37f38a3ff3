/*
 * Finds local Analysis Services engines started by the report-design app and names each one after
 * the report open in the window that started it. It also writes a solver model onto a chosen
 * engine's data model as annotations. Discovery scans known workspace roots for port files and
 * connects to each port. To get a name, it goes from the port to the owning process through the
 * native TCP table, then to that process's parent through the native process query, and then to
 * the parent's window title. Export serializes the model once, hashes that exact text and stores
 * the content, hash metadata and name in one save. All members are static and keep no shared
 * state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Timers;
using Microsoft.AnalysisServices;
using Microsoft.AnalysisServices.Tabular;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Server = Microsoft.AnalysisServices.Tabular.Server;
using Annotation = Microsoft.AnalysisServices.Tabular.Annotation;

namespace RiskSolver.Utils
{
    static class PowerBi
    {
        /// <summary>
        /// Address family and table class passed to GetExtendedTcpTable: IPv4 only, with the owning
        /// process id in every row. An engine bound only to IPv6 is never matched.
        /// </summary>
        const int AF_INET = 2;
        const int TCP_TABLE_OWNER_PID_ALL = 5;

        [DllImport("iphlpapi.dll", SetLastError = true)]
        static extern uint GetExtendedTcpTable(IntPtr pTcpTable,
            ref int dwOutBufLen,
            bool sort, int ipVersion,
            int tblClass, uint reserved = 0);

        /// <summary>
        /// Mirrors one row of that table as six 32-bit values, 24 bytes in all, which is also the
        /// step used to walk the buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct MIB_TCPROW_OWNER_PID
        {
            public uint state, localAddr, localPort, remoteAddr, remotePort, owningPid;
        }

        [DllImport("ntdll.dll")]
        static extern int NtQueryInformationProcess(
            IntPtr processHandle,
            int processInformationClass,
            ref PROCESS_BASIC_INFORMATION processInformation,
            int processInformationLength,
            out int returnLength);

        /// <summary>
        /// Six pointer-sized fields, so the size passed to the query matches the native layout in
        /// both 32- and 64-bit processes. Only InheritedFromUniqueProcessId, the parent's id, is
        /// read.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct PROCESS_BASIC_INFORMATION
        {
            public IntPtr Reserved1;
            public IntPtr PebBaseAddress;
            public IntPtr Reserved2_0;
            public IntPtr Reserved2_1;
            public IntPtr UniqueProcessId;
            public IntPtr InheritedFromUniqueProcessId;
        }

        /// <summary>
        /// Returns the port stored in an engine's port file by trying three decodings in turn:
        /// UTF-16 with a byte-order mark, then UTF-16 when any zero byte appears, then UTF-8. Each
        /// branch throws instead of returning a default. Parsing as ushort limits the result to
        /// 0–65535, so "70000" throws. Example: "52100" written as UTF-16 without a mark has a zero
        /// byte after every digit, so it takes the second branch.
        /// </summary>
        static int ReadPortFromFile(string portFile)
        {
            // Read the raw bytes, not a text‑stream that might mistakenly decode as UTF‑8
            byte[] raw = File.ReadAllBytes(portFile);

            // 1) BOM → UTF‑16 LE
            if (raw.Length >= 2 && raw[0] == 0xFF && raw[1] == 0xFE)
            {
                var s = Encoding.Unicode.GetString(raw, 2, raw.Length - 2).Trim();
                if (ushort.TryParse(s, out var p1)) return p1;
                throw new Exception($"Invalid UTF‑16 port file (with BOM): '{s}'");
            }

            // 2) No BOM but contains NULs → still UTF‑16 LE
            if (raw.Any(b => b == 0))
            {
                var s = Encoding.Unicode.GetString(raw).Trim();
                if (ushort.TryParse(s, out var p2)) return p2;
                throw new Exception($"Invalid UTF‑16 port file (no BOM): '{s}'");
            }

            // 3) Fallback to UTF‑8 (or whatever runtime default) for normal text files
            var s3 = Encoding.UTF8.GetString(raw).Trim();
            // Plain ASCII digits such as "52100" contain no zero byte and land here. Trim removes
            // surrounding whitespace and line breaks before parsing.
            if (ushort.TryParse(s3, out var p3)) return (int)p3;
            throw new Exception($"Invalid UTF‑8 port file: '{s3}'");
        }

        /// <summary>
        /// Lazily yields a port and workspace folder for every subfolder under the known roots
        /// whose Data folder holds msmdsrv.port.txt. Nothing is read until the caller enumerates,
        /// and a port file that fails to parse, such as one still being written, is skipped.
        /// </summary>
        static IEnumerable<(int port, string workspacePath)> FindAllPowerBIInstances()
        {
            var userProf = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            var possibleWorkspaceRoots = new[]
            {
                // 1) Classic Win32 Power BI Desktop
                Path.Combine(userProf,
                    "AppData", "Local",
                    "Microsoft", "Power BI Desktop",
                    "AnalysisServicesWorkspaces"),

                // 2) Win32‑x64 variant (on some Windows installs)
                Path.Combine(userProf,
                    "AppData", "Local",
                    "Microsoft", "Power BI Desktop (x64)",
                    "AnalysisServicesWorkspaces"),

                // 3) New “Power BI Desktop RS” flavor
                Path.Combine(userProf,
                    "AppData", "Local",
                    "Microsoft", "Power BI Desktop RS",
                    "AnalysisServicesWorkspaces"),

                // 4) Microsoft Store (MSIX) version
                Path.Combine(userProf, 
                    "AppData", "Local", 
                    "Packages", 
                    "Microsoft.MicrosoftPowerBIDesktop_8wekyb3d8bbwe", 
                    "LocalState",
                    "AnalysisServicesWorkspaces"),

                // 5) Store‑App fallback (older MS‑registered packages)
                Path.Combine(userProf, "Microsoft", "Power BI Desktop Store App", "AnalysisServicesWorkspaces")
            };


            // Roots are scanned in the listed order and missing roots are skipped, so a machine
            // with several installs yields the workspaces of each.
            foreach (var workspaceRoot in possibleWorkspaceRoots)
            {
                if (!Directory.Exists(workspaceRoot))
                    continue;

                foreach (var dir in Directory.GetDirectories(workspaceRoot))
                {
                    // The port file sits in the workspace's Data subfolder, and a folder without
                    // it yields nothing.
                    var portFile = Path.Combine(dir, "Data", "msmdsrv.port.txt");
                    if (!File.Exists(portFile))
                        continue;

                    int port;
                    try { port = ReadPortFromFile(portFile); }
                    catch (Exception) { continue; }
                    yield return (port: port, workspacePath: dir);
                }
            }
        }

        /// <summary>
        /// Returns the id of the process that owns the given local IPv4 TCP port, or -1 when the
        /// table cannot be read or no row matches. The first call, with a null buffer, only reports
        /// the size needed. If the table grows before the second call, that call returns nonzero
        /// and the result is -1.
        /// </summary>
        static int FindEnginePidForPort(int port)
        {
            // first call: get required buffer size (in bytes)
            int size = 0;
            GetExtendedTcpTable(IntPtr.Zero, ref size, true, AF_INET, TCP_TABLE_OWNER_PID_ALL);
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                if (GetExtendedTcpTable(buffer, ref size, true, AF_INET, TCP_TABLE_OWNER_PID_ALL) != 0)
                    return -1;

                // NumEntries
                int num = Marshal.ReadInt32(buffer);
                // The buffer starts with a 4-byte row count, and the rows follow right after it.
                IntPtr row = buffer + 4;

                for (int i = 0; i < num; i++)
                {
                    var tr = Marshal.PtrToStructure<MIB_TCPROW_OWNER_PID>(row);
                    // The port is kept in network byte order in the low 16 bits, so its two bytes
                    // are swapped. Example: port 52100 is 0xCB84, stored as bytes CB 84, read on a
                    // little-endian machine as 0x84CB and swapped back to 0xCB84.
                    ushort localPort = (ushort)(tr.localPort & 0xFFFF);
                    ushort hostPort = (ushort)((localPort >> 8) | (localPort << 8));
                    if (hostPort == port)
                        return (int)tr.owningPid;

                    // Advance by the 24-byte row size to the next entry.
                    row += Marshal.SizeOf<MIB_TCPROW_OWNER_PID>();
                }

                return -1;
            }
            finally
            {
                // Freed on every path, including the early -1 returns.
                Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>
        /// Returns the parent process id read through the native basic-information query (class 0).
        /// It returns -1 when the query reports a nonzero status or when any step throws, for
        /// example when the process has exited or cannot be opened.
        /// </summary>
        static int GetParentProcessId(int pid)
        {
            try
            {
                using (var proc = Process.GetProcessById(pid))
                {
                    var pbi = new PROCESS_BASIC_INFORMATION();
                    int returnLength;
                    int status = NtQueryInformationProcess(
                        proc.Handle,
                        0, // ProcessBasicInformation = 0
                        ref pbi,
                        Marshal.SizeOf(pbi),
                        out returnLength);

                    if (status != 0)
                        return -1;

                    return pbi.InheritedFromUniqueProcessId.ToInt32();
                }
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Strips the app's title suffix and surrounding spaces: "Sales - Power BI Desktop" gives
        /// "Sales". A title without the suffix is only trimmed, and an empty or blank title gives
        /// null.
        /// </summary>
        static string ExtractPbixName(string title)
        {
            if (string.IsNullOrWhiteSpace(title))
                return null;
            if (title.EndsWith(" - Power BI Desktop", StringComparison.OrdinalIgnoreCase))
                title = title.Substring(0, title.Length - " - Power BI Desktop".Length);
            return title.Trim();
        }

        /// <summary>
        /// Maps an engine port to the report name shown by the desktop window that started the
        /// engine. It returns null when any link is missing: no owning process, no parent, a parent
        /// that is not PBIDesktop, or no window title. Any exception while reading the parent
        /// process also becomes null.
        /// </summary>
        static string GetPbixNameForPort(int port)
        {
            // find the PID that owns that port
            var enginePid = FindEnginePidForPort(port);
            if (enginePid <= 0)
                return null;

            // step up to the real PBIDesktop.exe
            var desktopPid = GetParentProcessId(enginePid);
            if (desktopPid <= 0)
                return null;

            try
            {
                var p = Process.GetProcessById(desktopPid);
                // Rejects a parent that is some other host, whose title would not be a report
                // title.
                if (!p.ProcessName.Equals("PBIDesktop", StringComparison.OrdinalIgnoreCase))
                    return null;

                return ExtractPbixName(p.MainWindowTitle);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Computes the SHA-256 hash of the given input string.
        /// </summary>
        /// <param name="input">The TMSL (JSON) model as a string.</param>
        /// <returns>Lower-case hex SHA-256 hash of the input.</returns>
        private static string Sha256Hash(string input)
        {
            // The hash covers the UTF-8 bytes of the exact string, so the same model serialized
            // with different spacing or property order gives a different 64-character hex result.
            using (var sha256 = SHA256.Create())
            {
                // Convert the string into bytes using UTF8
                byte[] bytes = Encoding.UTF8.GetBytes(input);

                // Compute the hash
                byte[] hash = sha256.ComputeHash(bytes);

                // Build hex string
                var sb = new StringBuilder();
                foreach (var b in hash)
                {
                    sb.Append(b.ToString("x2")); // "x2" = lowercase hex
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Writes or replaces a Rason annotation on the given model.
        /// </summary>
        /// <param name="model">The Tabular model object.</param>
        /// <param name="annotationName">The name of the annotation to write (e.g., <c>RasonModelMetadata</c>).</param>
        /// <param name="annotationValue">Value of the Annotation</param>
        private static void WriteRasonAnnotation(Model model, string annotationValue, string annotationName)
        {
            // Looks up the annotation by name and reuses it if present, so repeated exports
            // overwrite instead of adding duplicates. Changes stay local until the caller saves
            // the model. Note that callers pass the value before the name.
            Annotation exists = model.Annotations.Find(annotationName);

            if (exists == null)
            {
                exists = new Annotation { Name = annotationName };
                model.Annotations.Add(exists);
            }

            exists.Value = annotationValue;
        }

        //========================================================================================
        // Required methods for RasonAPI - Power BI DLL Imports and Helpers
        //========================================================================================

        /// <summary>
        /// Discover all running Power BI / AS instances and return basic info.
        /// </summary>
        /// <returns>A list of <see cref="PowerBiInstanceInfo"/> representing each running instance.</returns>
        /// <remarks>
        /// This method reads likely workspace roots, inspects port files, validates server and model access,
        /// and returns a list of model metadata useful for presenting a selectable list to the user.
        /// </remarks>
        internal static List<RS.PowerBi.PowerBiInstanceInfo> DiscoverPbiInstances()
        {
            List<RS.PowerBi.PowerBiInstanceInfo> instances = new List<RS.PowerBi.PowerBiInstanceInfo>();

            // Enumeration runs outside the try below, so a port file that cannot be parsed ends
            // discovery with that exception instead of being skipped.
            foreach (var (port, workspacePath) in FindAllPowerBIInstances())
            {
                try
                {
                    using (var server = new Microsoft.AnalysisServices.Server())
                    {
                        // Each port gets a fresh connection; an engine that refuses it throws and
                        // is skipped by the catch.
                        server.Connect($"localhost:{port}");
                        // Only the engine's first database is read; an engine with no database
                        // throws here and is skipped.
                        var db = server.Databases[0];

                        var fromDesktop = GetPbixNameForPort(port);
                        // Name preference is the report name from the desktop window, then the
                        // model name, then a made-up name. For port 52100 with neither of the
                        // first two available, the result is "Model_52100".
                        var friendlyName = fromDesktop ?? db.Model?.Name ?? $"Model_{port}";

                        instances.Add(new RS.PowerBi.PowerBiInstanceInfo
                        {
                            port = port,
                            workspacePath = workspacePath,
                            server = $"localhost:{port}",
                            database = db.Name,
                            displayName = friendlyName,
                            databaseName = db.Name,
                            modelName = db.Model?.Name,
                            compatibilityLevel = db.CompatibilityLevel,
                            lastUpdate = db.LastUpdate
                        });
                    }
                }
                catch (Exception)
                {
                    // Skip ports that don't respond or aren't valid server endpoints.
                }
            }

            return instances;
        }

        /// <summary>
        /// Exports a Rason model (TMSL JSON) to a specific running Power BI / AS instance by writing Rason annotations.
        /// </summary>
        /// <param name="userName">The username of the person attempting to extract the model.</param>
        /// <param name="userId">The user id of the person attempting to extract the model.</param>
        /// <param name="modelName">The model name to be written in the annotation file.</param>
        /// <param name="model">The model as a serialized JSON (TMSL) object to be written in the annotation file.</param>
        /// <param name="selectedPbiInstance">The user selected PowerBi instance to write to.</param>
        internal static void ExportRasonModelToPowerBi(
            string userName,
            string userId,
            string modelName,
            JObject model,
            PowerBiInstance selectedPbiInstance)
        {
            // Connects to the selected instance's port, writes three annotations onto the first
            // database's model and commits them with one save. Any connection or save failure
            // propagates to the caller.
            using (var server = new Server())
            {

                server.Connect($"Provider=MSOLAP;Data Source=localhost:{selectedPbiInstance.Port};");

                // Convert the JSON model to a string
                string modelString = model.ToString(Formatting.None);

                // Generate the model hash
                string modelHash = Sha256Hash(modelString);

                // Create metadata object
                ModelAnnotation metadata = new ModelAnnotation
                {
                    modelHash = modelHash,
                    exportedBy = userName,
                    exportedByUserId = userId,
                    exportedAtUtc = DateTime.UtcNow.ToString("o")
                };

                // Serialize metadata to JSON
                string metadataJson = JsonConvert.SerializeObject(metadata, Newtonsoft.Json.Formatting.None);

                // Write annotation to API Server
                WriteRasonAnnotation(server.Databases[0].Model, metadataJson, "RasonModelMetadata");
                WriteRasonAnnotation(server.Databases[0].Model, modelName, "RasonModelName");
                WriteRasonAnnotation(server.Databases[0].Model, modelString, "RasonModelContent");
                // One save sends all three annotation changes to the engine together.
                server.Databases[0].Model.SaveChanges();
            }
        }
    }
}
