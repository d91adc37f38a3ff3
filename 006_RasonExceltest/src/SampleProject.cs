/*
 * Produces a complete console project for a deployed model and writes it into a folder without
 * overwriting files edited by hand. Write is the entry point: it loads the hidden hash record and
 * copies the model in. It then has Generate, GenerateProject and GenerateSolution build their
 * texts and passes each to WriteGenerated, which either replaces the file or writes a .new copy,
 * and finally saves the updated record. The project GUID lives in the same record under the key
 * guid, so the .csproj and .sln agree across deployments. ProjectName supplies the one identifier
 * used for the namespace, assembly and file names.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace RasonExceltest
{
    /// <summary>
    /// Writes the project folder that Deploy Model > Solver SDK hands to Visual Studio:
    /// the model itself, a Program.cs that loads it through Solver SDK, fills in its input
    /// cells, solves it and prints the results by cell range, and the project and solution
    /// files. The model comes along beside the program (it is what the program loads) and
    /// gets its own lines in the .csproj.
    /// </summary>
    internal static class SampleProject
    {
        /// <summary>
        /// Records, for each file the tool generated, the hash of what it wrote. A file
        /// whose contents still match its record was never changed by hand, and the next
        /// deployment replaces it. A file that has been opened and edited no longer
        /// matches, and the new version is written next to it as Program.cs.new for the
        /// modeler to merge in, instead of overwriting their work. The record lives in a
        /// hidden file. Files with no record at all (for instance, folders deployed
        /// before records existed) are checked against what their model would generate,
        /// so that editing Program.cs now is still safe from the next deployment.
        /// </summary>
        private const string HashFile = ".analyticsolver";

        /// <summary>
        /// The generated Program.cs names a cell range one line per range only while it
        /// has up to this many cells; bigger ranges come with a for loop written out, so
        /// a 2,000 x 5 block of decision variables doesn't make 10,000 lines.
        /// </summary>
        private const int MaxLiteralElements = 100;   // print one line per cell only up to this size

        /// <summary>
        /// And they print under at most this many names; a trailing "...and N more
        /// ranges" comment stands for the rest.
        /// </summary>
        private const int MaxPrintedRanges = 10;      // print this many ranges

        /// <summary>
        /// A C# namespace, class and file name for the model. Excel workbook names can run to
        /// 255 characters and use letters digits and most punctuation marks, so fall back to
        /// SolverModel when characters other than A-Z, a-z, 0-9 and _ would remain.
        /// </summary>
        public static string ProjectName(SdkModel model)
        {
            // Only the file name without its extension is used. For example, "Q3 Plan (v2).xlsx"
            // gives "Q3_Plan_v2_" after each run of other characters becomes one underscore, and
            // trimming the ends leaves "Q3_Plan_v2".
            string name = Path.GetFileNameWithoutExtension(model.WorkbookName);
            name = Regex.Replace(name, "[^A-Za-z0-9_]+", "_").Trim('_');   // spaces and punctuation become underscores
            if (name == "")   // a workbook named of only punctuation loses all of it above
            {
                name = "SolverModel";
            }
            // The name is never empty here. "3 Plants", for example, becomes "Model_3_Plants".
            if (char.IsDigit(name[0]))   // a C# identifier cannot start with one
            {
                name = "Model_" + name;
            }
            return name;
        }

        /// <summary>
        /// Backslashes are doubled before quotes are escaped, so the backslash added for a quote is
        /// not doubled again. For example, C:\m.json becomes "C:\\m.json".
        /// </summary>
        private static string Quote(string str)
        {
            return "\"" + str.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        /// <summary>
        /// A C# literal for a cell's value: numbers keep all 17 significant digits so they
        /// reload exactly, anything else is written as its text.
        /// </summary>
        private static string Literal(object val)
        {
            // The invariant culture always writes a dot as the decimal separator; a comma-decimal
            // culture would write 2,5, which the generated C# would read as two values.
            if (val is double)
            {
                return ((double)val).ToString("R", CultureInfo.InvariantCulture);   // round-trips
            }
            // Concatenating with an empty string turns null into an empty string instead of
            // throwing; any other value uses its ToString.
            return "" + val;
        }

        /// <summary>
        /// The Program.cs next to the model. It is what Visual Studio opens, and what a user
        /// is expected to change.
        /// </summary>
        public static string Generate(SdkModel model, Func<ModelInput, int, int, object> getValue)
        {
            // The generated program loads the model by bare file name and relies on the .csproj
            // copying it beside the executable.
            string file = Path.GetFileName(model.FileName);
            // Excel workbooks load in the SDK's Excel format, and any other model loads as RASON
            // JSON.
            string format = model.IsExcelFile ? "File_Format.XLStd" : "File_Format.JSON";
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("// " + ProjectName(model) + ": a Solver SDK program for the model in " + model.WorkbookName);
            sb.AppendLine("//");
            sb.AppendLine("// Analytic Solver wrote this file when you clicked Deploy Model > Solver SDK. The program");
            sb.AppendLine("// loads your model, plugs data into its input cells, solves it, and prints the results by");
            sb.AppendLine("// cell range. Build and run it in Visual Studio with Debug > Start Without Debugging.");
            sb.AppendLine("//");
            sb.AppendLine("// Change it as you like. Once you have, deploying again leaves this file alone and writes");
            sb.AppendLine("// the new version to Program.cs.new.");
            sb.AppendLine();
            sb.AppendLine("using System;");
            sb.AppendLine("using SolverPlatform;");
            // Calculation models use JSONCalculator from the DAG namespace and the other kinds use
            // Problem, so only calculations get this extra using.
            if (model.Kind == ModelKind.Calculation)
            {
                sb.AppendLine("using SolverPlatform.DAG;");
            }
            sb.AppendLine();
            sb.AppendLine("namespace " + ProjectName(model));
            sb.AppendLine("{");
            sb.AppendLine("    class Program");
            sb.AppendLine("    {");
            sb.AppendLine("        static void Main(string[] args)");
            sb.AppendLine("        {");
            if (model.Kind == ModelKind.Calculation)
            {
                sb.AppendLine("            using (JSONCalculator model = new JSONCalculator())");
                sb.AppendLine("            {");
                sb.AppendLine("                model.Open(" + Quote(file) + ");");
            }
            else
            {
                sb.AppendLine("            using (Problem problem = new Problem())");
                sb.AppendLine("            {");
                sb.AppendLine("                problem.Load(" + Quote(file) + ", " + format + ");");
            }

            sb.AppendLine();

            // The loaded model's variable is named model for calculations and problem otherwise,
            // and all input and output lines below must use the matching name.
            string inputData = model.Kind == ModelKind.Calculation ? "model.InputData" : "problem.InputData";
            if (model.Inputs.Count == 0)
            {
                sb.AppendLine("                // This model has no input cells. To plug in your own data, mark cells with");
                sb.AppendLine("                // Identify Inputs in Analytic Solver and deploy again. They then appear in");
                sb.AppendLine("                // " + inputData + ", by cell range.");
                sb.AppendLine();
            }
            foreach (ModelInput input in model.Inputs)
            {
                sb.AppendLine("                // Input cells " + input.Display + ". Fill them from any source your program can reach:");
                sb.AppendLine("                // a database, a file, a web service.");
                // A small range of numbers gets its workbook values inline as a 2-D initializer; a
                // 2 x 2 range, for example, gives new double[,] { { 1, 2 }, { 3, 4 } }. From 101
                // cells up, or with a blank or text cell, a loop is emitted instead.
                if (input.Rows * input.Columns <= MaxLiteralElements &&
                    Enumerable.Range(0, input.Rows * input.Columns).All(k => getValue(input, k / input.Columns, k % input.Columns) is double))
                {
                    sb.Append("                " + inputData + "[" + Quote(input.Name) + "].Value.Array = new double[,] { ");
                    for (int row = 0; row < input.Rows; row++)
                    {
                        sb.Append(row > 0 ? ", { " : "{ ");
                        for (int col = 0; col < input.Columns; col++)
                        {
                            sb.Append((col > 0 ? ", " : "") + Literal(getValue(input, row, col)));
                        }
                        sb.Append(" }");
                    }
                    sb.AppendLine(" };");
                }
                else
                {
                    // Naming the local by the input's position keeps names distinct when several
                    // large ranges appear, for example data0 and data2.
                    string inputName = "data" + model.Inputs.IndexOf(input);
                    sb.AppendLine("                InputData " + inputName + " = " + inputData + "[" + Quote(input.Name) + "];   // " + input.Rows + " rows x " + input.Columns + " columns");
                    sb.AppendLine("                for (int r = 0; r < " + inputName + ".Rows; r++)");
                    sb.AppendLine("                    for (int c = 0; c < " + inputName + ".Columns; c++)");
                    // The emitted loop assigns each cell its current value, leaving a statement
                    // for the user to replace with their own data.
                    sb.AppendLine("                        " + inputName + ".Value[r, c] = " + inputName + ".Value[r, c];   // your value here");
                }
                sb.AppendLine();
            }

            // Optimization prints the status, the objective when the model names one, and then the
            // decision variables. Simulation prints the status with the trial count and each
            // output's mean and standard deviation. A calculation saves its results as JSON and
            // echoes that file.
            if (model.Kind == ModelKind.Optimization)
            {
                sb.AppendLine("                problem.Solver.Optimize();");
                sb.AppendLine("                Console.WriteLine(problem.Solver.OptimizeStatusText);");
                sb.AppendLine();
                // An empty name means there is no objective cell, and its lines are left out.
                string objective = model.ObjectiveName();
                if (objective != "")
                {
                    sb.AppendLine("                // The objective, cell " + CellNames.Display(objective));
                    sb.AppendLine("                Console.WriteLine(" + Quote("Objective " + CellNames.Display(objective) + " = ") + " + problem.Functions[" + Quote(objective) + "].FinalValue[0]);");
                    sb.AppendLine();
                }
                AppendRanges(sb, model.OutputRanges(), "decision variables",
                    "Variable", "problem.Variables", "FinalValue[i]", "");
            }
            else if (model.Kind == ModelKind.Simulation)
            {
                sb.AppendLine("                problem.Solver.Simulate();");
                sb.AppendLine("                Console.WriteLine(problem.Solver.SimulateStatusText + \"  (\" + problem.Solver.NumTrials + \" trials)\");");
                sb.AppendLine();
                AppendRanges(sb, model.OutputRanges(), "uncertain outputs",
                    "Function", "problem.Functions", "Statistics.Mean[i]", "Statistics.StdDev[i]");
            }
            else
            {
                sb.AppendLine("                model.Calculate();");
                sb.AppendLine("                Console.WriteLine(model.StatusText);");
                sb.AppendLine();
                sb.AppendLine("                // The calculated results, as RASON JSON");
                sb.AppendLine("                model.SaveResults(\"results.json\");");
                sb.AppendLine("                Console.WriteLine(System.IO.File.ReadAllText(\"results.json\"));");
            }

            // Closing the using block disposes the problem or calculator before the program waits
            // for Enter.
            sb.AppendLine("            }");
            sb.AppendLine();
            // The pause keeps the console window open after a run started from Visual Studio. It
            // is skipped when input is redirected, so a scripted run does not block.
            sb.AppendLine("            if (!Console.IsInputRedirected)");
            sb.AppendLine("            {");
            sb.AppendLine("                Console.WriteLine();");
            sb.AppendLine("                Console.WriteLine(\"Press Enter to close.\");");
            sb.AppendLine("                Console.ReadLine();");
            sb.AppendLine("            }");
            sb.AppendLine("        }");
            sb.AppendLine("    }");
            sb.AppendLine("}");
            return sb.ToString();
        }

        private static void AppendRanges(StringBuilder sb, List<KeyValuePair<string, int>> ranges,
            string strWhat, string strType, string strCollection, string strValue, string strSecond)
        {
            // With 25 output ranges, for example, 10 blocks are written, followed by a note about
            // the other 15.
            int nPrint = Math.Min(ranges.Count, MaxPrintedRanges);
            for (int i = 0; i < nPrint; i++)
            {
                string name = ranges[i].Key;
                // Locals are numbered from one by position: x1, x2 for variables and f1, f2 for
                // functions.
                string id = (strType == "Variable" ? "x" : "f") + (i + 1);
                if (i > 0)
                {
                    sb.AppendLine();
                }
                string sheetCell = CellNames.Display(name);
                // Each pair's Value is the range's cell count. A single cell is printed directly
                // at index 0, and a larger range through a loop over its Size.
                bool bScalar = ranges[i].Value == 1;
                sb.AppendLine("                // The " + strWhat + ", cell" + (bScalar ? " " : "s ") + sheetCell);
                sb.AppendLine("                " + strType + " " + id + " = " + strCollection + "[" + Quote(name) + "];");
                string ind = "                ";
                string label = Quote(sheetCell + ": ");
                if (bScalar)
                {
                    // Rewriting [i] as [0] lets a single cell's value be read without a loop
                    // variable.
                    strValue = strValue.Replace("[i]", "[0]");
                    strSecond = strSecond.Replace("[i]", "[0]");
                }
                else
                {
                    sb.AppendLine("                for (int i = 0; i < " + id + ".Size; i++)");
                    ind += "    ";
                    // Inside the loop each line is labeled with the range's display name and a
                    // 1-based position, so the second cell shows 2.
                    label = Quote(sheetCell + " ") + " + (i + 1) + \": \"";
                }
                // When a second expression is given, mean and standard deviation print together;
                // otherwise one value is printed.
                if (strSecond != "")
                {
                    sb.AppendLine(ind + "Console.WriteLine(" + label + " + \"mean \" + "
                        + id + "." + strValue + " + \", std dev \" + " + id + "." + strSecond + ");");
                }
                else
                {
                    sb.AppendLine(ind + "Console.WriteLine(" + label + " + " + id + "." + strValue + ");");
                }
            }
            if (ranges.Count > nPrint)
            {
                sb.AppendLine();
                sb.AppendLine("                // ...and " + (ranges.Count - nPrint) + " more ranges of " + strWhat + ". "
                    + strCollection + " has them all.");
            }
        }

        private static string GenerateProject(SdkModel model, string strGuid)
        {
            string strName = ProjectName(model);
            string fileName = Path.GetFileName(model.FileName);
            // The SDK assembly itself, wherever this installation put it.
            string strSdk = typeof(SolverPlatform.Problem).Assembly.Location;
            // The SDK reference points at the assembly this process loaded, so the generated
            // program targets the same bitness.
            string platform = Environment.Is64BitProcess ? "x64" : "x86";
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n"
                + "<Project ToolsVersion=\"15.0\" DefaultTargets=\"Build\" xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\">\r\n"
                + "  <Import Project=\"$(MSBuildExtensionsPath)\\$(MSBuildToolsVersion)\\Microsoft.Common.props\" Condition=\"Exists('$(MSBuildExtensionsPath)\\$(MSBuildToolsVersion)\\Microsoft.Common.props')\" />\r\n"
                + "  <PropertyGroup>\r\n"
                + "    <Configuration Condition=\" '$(Configuration)' == '' \">Debug</Configuration>\r\n"
                + "    <Platform Condition=\" '$(Platform)' == '' \">AnyCPU</Platform>\r\n"
                + "    <ProjectGuid>{" + strGuid + "}</ProjectGuid>\r\n"
                + "    <OutputType>Exe</OutputType>\r\n"
                + "    <RootNamespace>" + strName + "</RootNamespace>\r\n"
                + "    <AssemblyName>" + strName + "</AssemblyName>\r\n"
                + "    <TargetFrameworkVersion>v4.7.2</TargetFrameworkVersion>\r\n"
                + "    <PlatformTarget>" + platform + "</PlatformTarget>\r\n"   // the same bitness as this process
                + "    <Prefer32Bit>false</Prefer32Bit>\r\n"
                + "  </PropertyGroup>\r\n"
                + "  <PropertyGroup Condition=\" '$(Configuration)|$(Platform)' == 'Debug|AnyCPU' \">\r\n"
                + "    <DebugSymbols>true</DebugSymbols>\r\n"
                + "    <DebugType>full</DebugType>\r\n"
                + "    <Optimize>false</Optimize>\r\n"
                + "    <OutputPath>bin\\Debug\\</OutputPath>\r\n"
                + "  </PropertyGroup>\r\n"
                + "  <PropertyGroup Condition=\" '$(Configuration)|$(Platform)' == 'Release|AnyCPU' \">\r\n"
                + "    <DebugType>pdbonly</DebugType>\r\n"
                + "    <Optimize>true</Optimize>\r\n"
                + "    <OutputPath>bin\\Release\\</OutputPath>\r\n"
                + "  </PropertyGroup>\r\n"
                + "  <ItemGroup>\r\n"
                + "    <!-- Solver SDK, from the Analytic Solver installation -->\r\n"
                + "    <Reference Include=\"SolverSDKNet40\">\r\n"
                + "      <HintPath>" + strSdk + "</HintPath>\r\n"
                + "    </Reference>\r\n"
                + "    <Reference Include=\"System\" />\r\n"
                + "  </ItemGroup>\r\n"
                + "  <ItemGroup>\r\n"
                + "    <Compile Include=\"Program.cs\" />\r\n"
                + "  </ItemGroup>\r\n"
                + "  <ItemGroup>\r\n"
                + "    <!-- The model. It is copied next to the program, which loads it by name. -->\r\n"
                + "    <None Include=\"" + System.Security.SecurityElement.Escape(fileName) + "\">\r\n"
                + "      <CopyToOutputDirectory>PreserveNewest</CopyToOutputDirectory>\r\n"
                + "    </None>\r\n"
                + "  </ItemGroup>\r\n"
                + "  <Import Project=\"$(MSBuildToolsPath)\\Microsoft.CSharp.targets\" />\r\n"
                + "</Project>\r\n";
        }

        private static string GenerateSolution(SdkModel model, string strGuid)
        {
            string name = ProjectName(model);
            // The project line must carry the same GUID as the ProjectGuid in the .csproj; Write
            // ensures this by passing one value to both generators.
            return "\r\n"
                + "Microsoft Visual Studio Solution File, Format Version 12.00\r\n"
                + "# Visual Studio Version 17\r\n"
                + "MinimumVisualStudioVersion = 10.0.40219.1\r\n"
                + "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"" + name + "\", \"" + name + ".csproj\", \"{" + strGuid + "}\"\r\n"
                + "EndProject\r\n"
                + "Global\r\n"
                + "\tGlobalSection(SolutionConfigurationPlatforms) = preSolution\r\n"
                + "\t\tDebug|Any CPU = Debug|Any CPU\r\n"
                + "\t\tRelease|Any CPU = Release|Any CPU\r\n"
                + "\tEndGlobalSection\r\n"
                + "\tGlobalSection(ProjectConfigurationPlatforms) = postSolution\r\n"
                + "\t\t{" + strGuid + "}.Debug|Any CPU.ActiveCfg = Debug|Any CPU\r\n"
                + "\t\t{" + strGuid + "}.Debug|Any CPU.Build.0 = Debug|Any CPU\r\n"
                + "\t\t{" + strGuid + "}.Release|Any CPU.ActiveCfg = Release|Any CPU\r\n"
                + "\t\t{" + strGuid + "}.Release|Any CPU.Build.0 = Release|Any CPU\r\n"
                + "\tEndGlobalSection\r\n"
                + "EndGlobal\r\n";
        }

        private static string GenerateReadme(SdkModel model)
        {
            string name = ProjectName(model);
            string fileName = Path.GetFileName(model.FileName);
            // Only the line describing the model file changes, depending on whether the model is a
            // workbook or RASON.
            return name + ": Solver SDK program\r\n"
                + "\r\n"
                + "Analytic Solver wrote this folder when you clicked Deploy Model > Solver SDK for " + model.WorkbookName + ".\r\n"
                + "\r\n"
                + "  " + fileName + (model.IsExcelFile
                    ? "   your workbook. Solver SDK reads the model from it without Excel.\r\n"
                    : "   your model, translated into RASON (JSON).\r\n")
                + "  Program.cs      a C# program that loads the model, plugs data into its input cells,\r\n"
                + "                  solves it and prints the results by cell range.\r\n"
                + "  " + name + ".sln   open this in Visual Studio, then Debug > Start Without Debugging.\r\n"
                + "\r\n"
                + "Input cells are the ones you marked with Identify Inputs in Analytic Solver. To plug data\r\n"
                + "into more cells, mark them too and deploy again.\r\n"
                + "\r\n"
                + "To build and run the program you need a Solver SDK license; see the Solver SDK\r\n"
                + "documentation.\r\n"
                + "\r\n"
                + "Deploying again replaces the model and this file. It replaces Program.cs and the project\r\n"
                + "only if you have not changed them; otherwise the new versions are saved with .new added.\r\n";
        }

        /// <summary>
        /// Writes the project folder and returns the generated files that had been changed by
        /// hand; their new versions were written beside them with ".new" added.
        /// </summary>
        public static List<string> Write(SdkModel model, string strFolder, Func<ModelInput, int, int, object> getValue)
        {
            string name = ProjectName(model);
            Dictionary<string, string> hashes = ReadHashes(strFolder);
            List<string> kept = new List<string>();

            string projectGuid;
            // The GUID is stored in the hash record under the key guid, so every deployment reuses
            // it. A new one is made only when the folder has no such entry.
            if (!hashes.TryGetValue("guid", out projectGuid))
            {
                projectGuid = Guid.NewGuid().ToString().ToUpperInvariant();   // a project needs a GUID; reuse the one it had
            }
            hashes["guid"] = projectGuid;

            // The model goes next to the program, unless it already is there.
            string modelPath = Path.Combine(strFolder, Path.GetFileName(model.FileName));
            // Full paths are compared without case, as Windows paths are. File.Copy throws when
            // the source and destination are the same file, which happens when the model already
            // lives in this folder.
            if (!string.Equals(Path.GetFullPath(model.FileName), Path.GetFullPath(modelPath), StringComparison.OrdinalIgnoreCase))
            {
                File.Copy(model.FileName, modelPath, true);
            }

            // Only these three files are protected by hashes. README.txt is rewritten every time,
            // and the model copy above is always overwritten.
            WriteGenerated(strFolder, "Program.cs", Generate(model, getValue), hashes, kept);
            WriteGenerated(strFolder, name + ".csproj", GenerateProject(model, projectGuid), hashes, kept);
            WriteGenerated(strFolder, name + ".sln", GenerateSolution(model, projectGuid), hashes, kept);
            File.WriteAllText(Path.Combine(strFolder, "README.txt"), GenerateReadme(model), Encoding.UTF8);

            // Saving after all writes makes the record hold the hashes of the files now on disk,
            // along with any other entries it was read with.
            WriteHashes(strFolder, hashes);
            return kept;
        }

        /// <summary>
        /// Writes a generated file into the project folder, or, if the folder already has
        /// one that is not what this tool wrote, next to it with ".new" added.
        /// </summary>
        private static void WriteGenerated(string strFolder, string strFile, string strText,
            Dictionary<string, string> hashes, List<string> kept)
        {
            string path = Path.Combine(strFolder, strFile);

            if (File.Exists(path))
            {
                string strWritten;
                // No hash is on file for folders deployed before hashes were recorded. For
                // those, unchanged means unchanged from what this very tool would generate.
                if ((!hashes.TryGetValue(strFile, out strWritten) || strWritten != Hash(File.ReadAllText(path))) && File.ReadAllText(path) != strText)
                {
                    File.WriteAllText(path + ".new", strText, Encoding.UTF8);
                    kept.Add(strFile);
                    return;
                }
            }

            // This point is reached by a missing file, by one matching its record, and by one
            // identical to the new text.
            File.WriteAllText(path, strText, Encoding.UTF8);
            // Hashing the text read back, rather than strText, records exactly what is on disk. A
            // kept file's old entry is left untouched, so it stays marked as edited on the next
            // deployment.
            hashes[strFile] = Hash(File.ReadAllText(path));   // what is on disk now
        }

        private static string Hash(string strText)
        {
            // The SHA-256 of the UTF-8 bytes is stored as Base64, so it fits on one tab-separated
            // line of the record.
            using (SHA256 sha = SHA256.Create())
            {
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(strText)));
            }
        }

        private static Dictionary<string, string> ReadHashes(string strFolder)
        {
            // Keys compare without case, so Program.cs and program.cs share one entry, matching
            // Windows file names.
            Dictionary<string, string> result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string path = Path.Combine(strFolder, HashFile);
            if (File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path))
                {
                    int tab = line.IndexOf('\t');
                    // Lines with no tab, or starting with one, are skipped; everything after the
                    // first tab is the value.
                    if (tab > 0)
                    {
                        result[line.Substring(0, tab)] = line.Substring(tab + 1);
                    }
                }
            }
            return result;
        }

        private static void WriteHashes(string strFolder, Dictionary<string, string> hashes)
        {
            string path = Path.Combine(strFolder, HashFile);
            List<string> lines = new List<string>();
            // Each entry becomes one key-tab-value line, the format ReadHashes parses.
            foreach (KeyValuePair<string, string> kv in hashes)
            {
                lines.Add(kv.Key + "\t" + kv.Value);
            }
            if (File.Exists(path))
            {
                File.SetAttributes(path, FileAttributes.Normal);   // a hidden file cannot be written over
            }
            File.WriteAllLines(path, lines);
            File.SetAttributes(path, FileAttributes.Hidden);   // invisible in Explorer
        }
    }
}
