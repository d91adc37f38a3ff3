// Stands in for the spreadsheet's native loader of the add-in (001): opens a workbook in the spreadsheet stand-in,
// creates the engine stand-in's root and RS.RSInterface, calls Init(application, resource), calls the RSInterface
// method named on the command line, prints what it returns, runs the message loop while a window of the add-in is
// open, then calls Term.
//   AddinHost <workbook> [<method> [<argument> ...]]   (arguments: strings, numbers, true/false)
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace AddinHost
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: AddinHost <workbook> [<method> [<argument> ...]]");
                return 2;
            }
            ExcelStandIn.Application excel = new ExcelStandIn.Application();
            Form main = new Form { Text = "Spreadsheet" };
            main.Show();
            excel.Hwnd = (long)main.Handle;
            excel.Workbooks.Open(Path.GetFullPath(args[0]));
            RS.RSInterface rs = Load(excel);
            if (args.Length > 1)
                Console.WriteLine(Call(rs, args[1], args.Skip(2).ToArray()));
            while (Application.OpenForms.Cast<Form>().Any(f => f != main && f.Visible))
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            rs.Term();
            main.Close();
            return 0;
        }

        /// <summary>Joins the engine and the add-in to the spreadsheet as the native loader does, and calls Init.</summary>
        public static RS.RSInterface Load(ExcelStandIn.Application excel)
        {
            RSEngine.Resources engine = new RSEngine.Resources();
            RS.RSInterface rs = new RS.RSInterface();
            excel.UserFunction = engine.CallFunction;
            excel.Calculated += engine.OnCalculate;
            engine.Application = excel;
            engine.AddIn = rs;
            rs.Init(excel, engine);
            // With the engine's functions in place, the open workbooks' Psi cells recalculate.
            excel.Calculate();
            return rs;
        }

        /// <summary>Calls the add-in's method of that name and argument count, each argument converted to its parameter's type.</summary>
        public static object Call(RS.RSInterface rs, string method, string[] args)
        {
            MethodInfo m = typeof(RS.RSInterface).GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .First(mi => mi.Name == method && mi.GetParameters().Length == args.Length);
            object[] values = m.GetParameters()
                .Select((p, i) => Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
            return m.Invoke(rs, values);
        }
    }
}
