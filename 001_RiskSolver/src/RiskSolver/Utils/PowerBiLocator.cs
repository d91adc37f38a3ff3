/*
 * Finds running analysis engines by process name rather than by folder, and pairs each one with
 * the report file of the desktop process that started it. For every msmdsrv process it reads the
 * command line through WMI, takes the quoted workspace path after -s and reads the port file in
 * that folder. It then asks WMI for the parent process and takes the report from the parent's
 * command line or, failing that, from its window title. Only engines whose report could be named
 * are returned.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AnalysisServices.Tabular;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Server = Microsoft.AnalysisServices.Tabular.Server;

namespace RiskSolver.Utils
{
    /// <summary>
    /// Represents a found Power BI / Analysis Services instance,
    /// along with the Desktop PID and the .pbix file path.
    /// </summary>
    public class PowerBiInstance
    {
        public int DesktopPid { get; set; }
        public string PbixPath { get; set; }
        /// <summary>
        /// Port read from the workspace's port file, in the range 0–65535.
        /// </summary>
        public int Port { get; set; }
        public string WorkspaceDir { get; set; }
        /// <summary>
        /// Holds the same text as PbixPath, which is either a full path from the command line or a
        /// window title.
        /// </summary>
        public string displayName { get; set; }
    }

    /// <summary>
    /// Locates all running Power BI Desktop instances and maps each
    /// Analysis Services port to its corresponding .pbix file.
    /// </summary>
    public static class PowerBiLocator
    {
        /// <summary>
        /// Returns all active Power BI Desktop instances.
        /// </summary>
        public static List<PowerBiInstance> GetRunningInstances()
        {
            var results = new List<PowerBiInstance>();

            // Each msmdsrv.exe process represents one AS instance
            foreach (var msmd in Process.GetProcessesByName("msmdsrv"))
            {
                string cmdline = GetCommandLine(msmd);
                if (string.IsNullOrEmpty(cmdline))
                    continue;

                string workspacePath = ExtractWorkspacePath(cmdline);
                if (string.IsNullOrEmpty(workspacePath))
                    continue;

                // A port file that cannot be read or whose text does not parse throws here; that
                // engine is skipped and the scan goes on.
                int port;
                try
                {
                    port = ReadPortFromWorkspace(workspacePath);
                }
                catch (Exception)
                {
                    continue;
                }
                if (port <= 0)
                    continue;

                // Find the Desktop parent to determine the .pbix
                var desktop = GetParentProcess(msmd.Id);
                string pbixPath = null;

                // The parent's name must contain PBIDesktop before its command line is searched
                // for a report path.
                if (desktop != null && desktop.ProcessName.IndexOf("PBIDesktop", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    // Prefer command-line parsing (not localized)
                    pbixPath = ExtractPbixFromCommandLine(GetCommandLine(desktop));
                }

                // Fallback to window title if needed
                if (pbixPath == null && desktop != null)
                    pbixPath = ExtractPbixName(desktop.MainWindowTitle);

                // Engines whose parent is missing, or yields neither a path nor a title, are left
                // out of the result.
                if (pbixPath != null)
                {
                    results.Add(new PowerBiInstance
                    {
                        DesktopPid = desktop?.Id ?? 0,
                        PbixPath = pbixPath,
                        Port = port,
                        WorkspaceDir = workspacePath,
                        displayName = pbixPath
                    });
                }
            }

            return results;
        }

        /// <summary>
        /// Retrieves the process’s command line via WMI.
        /// </summary>
        private static string GetCommandLine(Process process)
        {
            // The process id is a number, so concatenating it yields a valid WQL filter. The
            // CommandLine of the first row is returned, or null when there is no row or the value
            // is not a string.
            string query = "SELECT CommandLine FROM Win32_Process WHERE ProcessId = " + process.Id;

            using (var searcher = new ManagementObjectSearcher(query))
            using (var results = searcher.Get())
            {
                foreach (ManagementObject obj in results)
                {
                    return obj["CommandLine"] as string;
                }
            }

            return null;
        }

        /// <summary>
        /// Extracts the workspace path from the -s argument in the msmdsrv.exe command line.
        /// </summary>
        private static string ExtractWorkspacePath(string cmd)
        {
            // Example: for a command line ending in -s "C:\Work\Data", the first quote after the
            // flag and the next quote bound the result C:\Work\Data. Only the first "-s " counts,
            // and a missing quote pair after it gives null.
            int flagIndex = cmd.IndexOf("-s ", StringComparison.OrdinalIgnoreCase);
            if (flagIndex < 0)
                return null;

            int firstQuote = cmd.IndexOf('"', flagIndex);
            int secondQuote = cmd.IndexOf('"', firstQuote + 1);
            if (firstQuote < 0 || secondQuote < 0)
                return null;

            return cmd.Substring(firstQuote + 1, secondQuote - firstQuote - 1);
        }

        /// <summary>
        /// Reads the TCP port number from the msmdsrv.port.txt file in the workspace folder.
        /// </summary>
        private static int ReadPortFromWorkspace(string workspace)
        {
            // The workspace here is the folder named after -s, so the port file is read straight
            // from it. A missing file gives -1, which the caller skips, while content that does
            // not parse throws in the branches below.
            string portFile = Path.Combine(workspace, "msmdsrv.port.txt");
            if (!File.Exists(portFile))
                return -1;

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
            if (ushort.TryParse(s3, out var p3)) return (int)p3;
            throw new Exception($"Invalid UTF‑8 port file: '{s3}'");
        }

        /// <summary>
        /// Finds the parent process of the given process ID using WMI.
        /// </summary>
        private static Process GetParentProcess(int pid)
        {
            // Returns null when WMI has no row for the id or when the parent has already exited,
            // since GetProcessById then throws.
            string query = "SELECT ParentProcessId FROM Win32_Process WHERE ProcessId = " + pid;

            using (var searcher = new ManagementObjectSearcher(query))
            using (var results = searcher.Get())
            {
                foreach (ManagementObject obj in results)
                {
                    int ppid = Convert.ToInt32(obj["ParentProcessId"]);
                    try
                    {
                        return Process.GetProcessById(ppid);
                    }
                    catch
                    {
                        return null;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Extracts the PBIX file name from the Desktop window title.
        /// Typical format: "MyReport.pbix - Power BI Desktop".
        /// </summary>
        private static string ExtractPbixName(string title)
        {
            if (string.IsNullOrWhiteSpace(title))
                return null;

            if (title.EndsWith(" - Power BI Desktop", StringComparison.OrdinalIgnoreCase))
            {
                title = title.Substring(0, title.Length - " - Power BI Desktop".Length);
            }

            return title.Trim();
        }

        /// <summary>
        /// Splits on double quotes and returns the first trimmed segment ending in .pbix. Example:
        /// "C:\App\PBIDesktop.exe" "C:\Reports\Sales.pbix" splits into an empty segment, the exe
        /// path, a space, the report path and an empty segment, and the report path is returned.
        /// Null or empty input, or no such segment, gives null.
        /// </summary>
        private static string ExtractPbixFromCommandLine(string cmd)
        {
            if (string.IsNullOrEmpty(cmd))
                return null;

            // Split by quotes and look for .pbix
            string[] parts = cmd.Split('"');
            foreach (var part in parts)
            {
                string p = part.Trim();
                if (p.EndsWith(".pbix", StringComparison.OrdinalIgnoreCase))
                    return p;
            }

            return null;
        }
    }
}
