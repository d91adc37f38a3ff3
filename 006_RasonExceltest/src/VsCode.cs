/*
 * Locates the editor's executable, checks whether the RASON extension is present, installs it and
 * opens files in the editor. FindExe supplies the executable path that InstallExtension and Open
 * both take, and InstallExtension derives the bin\code.cmd script from it. HasExtension only
 * inspects the user's extensions folder, so a caller can skip the install when a version is
 * already there.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace RasonExceltest
{
    /// <summary>The Visual Studio Code install the app opens a model file's source in,
    /// and the RASON extension for it.</summary>
    static class VsCode
    {
        /// <summary>Publisher + name of the RASON extension.</summary>
        public const string ExtensionId = "TeldazoSystems.rason";
        /// <summary>Its Visual Studio Marketplace listing.</summary>
        public const string MarketplaceUrl = "https://marketplace.visualstudio.com/items?itemName=TeldazoSystems.rason";

        /// <summary>
        /// Where VS Code is installed, or "". Looks in the per-user and per-machine install
        /// folders first, then one step up from a bin\code.cmd found on PATH.
        /// </summary>
        public static string FindExe()
        {
            // Checked in order: the per-user install, ProgramFiles (the x86 folder under a 32-bit
            // process), then ProgramW6432 for the 64-bit folder; an unset ProgramW6432 yields a
            // path relative to the current directory.
            foreach (string strDir in new[]
                     {
                         Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Programs", "Microsoft VS Code"),
                         Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Microsoft VS Code"),
                         Path.Combine(Environment.GetEnvironmentVariable("ProgramW6432") ?? "", "Microsoft VS Code"),
                     })
            {
                string strExe = Path.Combine(strDir, "Code.exe");
                if (File.Exists(strExe)) return strExe;
            }

            foreach (string strDir in (Environment.GetEnvironmentVariable("PATH") ?? "").Split(Path.PathSeparator))
            {
                try
                {
                    if (strDir.Trim() == "" || !File.Exists(Path.Combine(strDir.Trim(), "code.cmd"))) continue;
                    // code.cmd lives in the install's bin folder, so the executable is one level
                    // up: D:\Editor\bin\code.cmd leads to D:\Editor\Code.exe.
                    string strExe = Path.GetFullPath(Path.Combine(strDir.Trim(), "..", "Code.exe"));
                    if (File.Exists(strExe)) return strExe;
                }
                catch (ArgumentException) { }   // a PATH entry with characters such as '"' in it
            }
            return "";
        }

        /// <summary>Whether the RASON extension is already installed for this user.</summary>
        /// <remarks>
        /// VS Code keeps one folder per extension version under %USERPROFILE%\.vscode\extensions,
        /// named "&lt;publisher&gt;.&lt;name&gt;-&lt;version&gt;".
        /// </remarks>
        public static bool HasExtension()
        {
            string strDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
                                         ".vscode", "extensions");
            try
            {
                // The pattern is the lower-cased extension id followed by -*, so any installed
                // version counts.
                return Directory.Exists(strDir)
                    && Directory.GetDirectories(strDir, ExtensionId.ToLowerInvariant() + "-*").Length > 0;
            }
            catch (IOException) { return false; }
            catch (UnauthorizedAccessException) { return false; }
        }

        /// <summary>
        /// Installs the RASON extension into VS Code through "code --install-extension",
        /// returning "" on success or the error text.
        /// </summary>
        /// <remarks>
        /// The process is waited on and its output read back. It goes through cmd.exe
        /// because code.cmd is a batch file.
        /// </remarks>
        public static string InstallExtension(string strCodeExe)
        {
            // Expects the script in a bin folder beside the executable; without it, the install is
            // refused with a message instead of an exception.
            string strCodeCmd = Path.Combine(Path.GetDirectoryName(strCodeExe), "bin", "code.cmd");
            if (!File.Exists(strCodeCmd)) return "VS Code's command line (bin\\code.cmd) is missing.";

            // cmd /c strips one pair of outer quotes, so the whole command is wrapped once more to
            // keep the quoted script path, which may contain spaces, intact.
            ProcessStartInfo si = new ProcessStartInfo("cmd.exe",
                "/c \"\"" + strCodeCmd + "\" --install-extension " + VsCode.ExtensionId + "\"");
            si.UseShellExecute = false; si.CreateNoWindow = true;
            si.RedirectStandardOutput = true; si.RedirectStandardError = true;

            using (Process p = Process.Start(si))
            {
                // Both streams are read to the end while waiting, and the combined text becomes
                // the error message on a nonzero exit code.
                var tOut = p.StandardOutput.ReadToEndAsync();
                var tErr = p.StandardError.ReadToEndAsync();
                // 180000 ms is a three-minute limit.
                if (!p.WaitForExit(180000)) return "VS Code took too long to install the extension.";
                string strOut = tOut.Result + tErr.Result;
                return p.ExitCode == 0 ? "" : strOut.Trim();
            }
        }

        /// <summary>Opens the file in VS Code.</summary>
        public static void Open(string strCodeExe, string strFile)
        {
            // The path is quoted so spaces don't split it; the editor is started and not waited
            // on.
            Process.Start(new ProcessStartInfo(strCodeExe, "\"" + strFile + "\"")
                              { UseShellExecute = false });
        }
    }
}
