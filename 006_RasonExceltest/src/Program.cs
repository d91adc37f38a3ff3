/*
 * Starts the Windows Forms main window, opening it on the workbook and project paths given on the
 * command line, if any.
 */
using System;
using System.Windows.Forms;

namespace RasonExceltest
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            // The model to show. Deploy Model passes its paths as command line arguments,
            // so the window opens on the model that was just deployed.
            string strWorkbook = "";
            string strProject = "";
            bool bProjectFolder = false;
            // Apart from /project, which may appear anywhere, arguments are positional: the first
            // is the workbook, the second the project, and later ones are ignored. For example,
            // "a.xlsx /project b" sets both paths and the flag.
            foreach (string strArg in args)
            {
                if (string.Equals(strArg, "/project", StringComparison.OrdinalIgnoreCase))
                {
                    bProjectFolder = true;   // Deploy Model > Solver SDK passes a folder
                }
                else if (strWorkbook == "")
                {
                    strWorkbook = strArg;
                }
                else if (strProject == "")
                {
                    strProject = strArg;
                }
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FormMain(strWorkbook, strProject, bProjectFolder));
        }
    }
}
