/*
 * Parses the command-line switches and checks that a model path and a token were given. It expands
 * a wildcard in the model path into matching files and calls VizCreator.CreatePbiVisual once per
 * file, or once with an empty path when nothing matches. Argument problems are printed to the
 * console with the usage text. Exceptions thrown while building a visual are shown in a message
 * box.
 */
using System;
using System.Windows.Forms;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace rason2pbi

{
    class Program
    {
        /// <summary>
        /// getParameter rejects any value that occurs anywhere in this string, so "-n", "-s-n" or a
        /// bare "n" count as switches and the default is kept.
        /// </summary>
        static String FLAGS = "-s-n-o-r-t-m-a-b";

        // switches
        // -s save
        // -n name
        // -o output directory
        // -r rason file
        // -t token
        // -m model name
        // -a rason server url
        // -b fitted Model
        static void Main(string[] args)
        {
            // from args
            String rasonFile = null;
            // Defaults for absent switches: -o falls back to "visuals" when its value is missing,
            // while -n, -r, -t, -m and -a fall back to null, so an -a with no usable value sets
            // baseUrl to null.
            String outputDir = "visuals";
            string vizName = null;
            string rasonToken = null;
            bool saveWorkDir = false;
            String modelName = null;
            string baseUrl = "https://rason.net/api";
            bool fittedModel = false;
            
            if (args.Length == 0)
            {
                usage("Too few arguments.");
                return;
            }

            // Switch values are also visited by this loop, but they match no case unless they look
            // like a switch, so they are passed over harmlessly.
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "-s":
                        saveWorkDir = true;
                        break;
                    case "-n":
                        vizName = getParameter(args, i + 1, null);
                        break;
                    case "-o":
                        outputDir = getParameter(args, i + 1, "visuals");
                        break;
                    case "-r":
                        rasonFile = getParameter(args, i + 1, null);
                        break;
                    case "-t":
                        rasonToken = getParameter(args, i + 1, null);
                        break;
                    case "-m":
                        modelName = getParameter(args, i + 1, null);
                        break;
                    case "-a":
                        baseUrl = getParameter(args, i + 1, null);
                        break;
                    case "-b":
                        // Only the word "true", in any letter case, turns this on; "-b yes" or a
                        // bare trailing "-b" leaves it false.
                        fittedModel = String.Equals(getParameter(args, i + 1, null), "true", StringComparison.OrdinalIgnoreCase);
                        break;
                }
            }

            if (string.IsNullOrWhiteSpace(rasonFile))
            {
                usage("RASON File not specified.");
                return;
            }

            if (String.IsNullOrWhiteSpace(rasonToken))
            {
                usage("RASON token not specified.");
                return;
            }

            bool nameGiven = !string.IsNullOrWhiteSpace(vizName);
            if (string.IsNullOrWhiteSpace(vizName))
            {
                // The default name comes from the path as typed, so "C:\m\Plan.rason" gives
                // "Plan"; when the path matches files it is replaced by the matched names below.
                vizName = Path.GetFileNameWithoutExtension(rasonFile);
            }

            // A null result means the lookup itself failed, while an empty array means the pattern
            // matched no file.
            string[] rasonFiles = getRasonFiles(rasonFile);
            if (rasonFiles != null)
            {
                try
                {                  
                    // The empty path only leads to output for a fitted model (-b true), which
                    // never reads a file; otherwise ReadJsonFile fails on the empty path, logs,
                    // and CreatePbiVisual returns without writing anything.
                    if (rasonFiles.Length == 0)
                    {
                        // model embedded in visual
                        VizCreator.CreatePbiVisual("", vizName, outputDir, saveWorkDir, rasonToken, modelName, baseUrl, fittedModel);
                    } 
                    else if (rasonFiles.Length == 1)
                    {
                        // single file only passed on to process
                        if (!nameGiven) { vizName = Path.GetFileNameWithoutExtension(rasonFiles[0]); }
                        VizCreator.CreatePbiVisual(rasonFiles[0], vizName, outputDir, saveWorkDir, rasonToken, modelName, baseUrl, fittedModel);
                    }
                    else
                    {
                        // shell model names to dir for visual names
                        foreach(string file in rasonFiles)
                        {
                            // Each visual is named after its own file, so -n is ignored here;
                            // "Plan*.rason" matching PlanA and PlanB writes PlanA.pbiviz and
                            // PlanB.pbiviz rather than one overwriting the other.
                            vizName = Path.GetFileNameWithoutExtension(file);
                            VizCreator.CreatePbiVisual(file, vizName, outputDir, saveWorkDir, rasonToken, modelName, baseUrl, fittedModel);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Preparation errors such as an unsupported fitted model type or an unreadable
                    // service reply arrive here with their own message, and the first failure ends
                    // the loop for the remaining files.
                    String msg = e.Message;
                    String caption = "Create Power BI Custom Visual";
                    MessageBoxButtons buttons = MessageBoxButtons.OK;
                    MessageBox.Show(msg, caption, buttons);
                }
            } else
            {
                usage("Unable to locate RASON models at '" + rasonFile + "'.");
            }
        }

        /// <summary>
        /// Get rason files given a un expanded list of files or it seems C# does not offer that.
        /// </summary> 
        /// <param name="rasonFile">file path with potential wild card names (i.e. Filename*.rason)</param>
        static String[] getRasonFiles(String rasonFile)
        {
            String[] foundFiles = null;

            try
            {
                // Only the file-name part may hold wildcards; "Plan*.rason" has no directory, so
                // it becomes directory "." with filter "Plan*.rason".
                String dir = Path.GetDirectoryName(rasonFile);
                if (String.IsNullOrEmpty(dir)) { dir = "."; }
                String filter = Path.GetFileName(rasonFile);
                foundFiles = Directory.GetFiles(dir, filter);
            }
            catch (Exception e)
            {
                // Any failure, such as a missing directory, is printed and null is returned, which
                // Main reports as being unable to locate the models.
                Console.WriteLine(e);
            }

            return foundFiles;
         }

        /// <summary>
        /// Gets the parameter for the given flag position.
        /// </summary>
        /// <returns>The parameter.</returns>
        /// <param name="args">Arguments list.</param>
        /// <param name="index">Index position of desired parameter.</param>
        /// <param name="dfltVal">Default Value.</param>
        static String getParameter(String[] args, int index, String dfltVal)
        {
            String val = dfltVal;

            // A switch that is the last argument has no value, so the default is returned; a
            // trailing "-o" therefore still yields "visuals".
            if (index < args.Length)
            {
                String foundVal = args[index];

                // just to double make sure, we do not find a flag for the next parameter
                if (FLAGS.IndexOf(foundVal) == -1)
                {
                    val = foundVal;
                }
            }

            return val;
        }

        /// <summary>
        /// Output the usage text.
        /// </summary>
        static void usage(String msg)
        {
            String usageMsg = "Usage: rason2pbi [options]\n" +
                 "  where options are:\n" +
                 "    -r <rason file path>    (required.)\n" +
                 "    -t <rason token>        (required. You can get this from rason.com)\n" +
                 "    -n <Name of the visual> (optional. no spaces.)\n" +
                 "    -o <output path.>       (optional. directory where to put the generated custom visual.)\n" +
                 "    -s                      (optional. add this flag to save the power bi custom visual project.)\n" +
                 "    -m <model name.>        (optional. model name if you want to used a managed model.)";

            // The specific problem is printed first, and only when one was given, before the
            // general usage text.
            if (!string.IsNullOrWhiteSpace(msg))
            {
                Console.WriteLine(msg);
            }

            Console.WriteLine(usageMsg);
        }
    }
}
