// Stands in for the spreadsheet's native loader of the add-in (001): shows the spreadsheet's main window (the
// foreground window), opens a workbook in the spreadsheet stand-in, creates the engine stand-in's root and
// RS.RSInterface, calls Init(application, resource), calls the RSInterface methods named on the command line one
// after another, as a user's sequence of commands in one session, prints what each returns (a Task is awaited while
// the message loop runs), runs the message loop while a window of the add-in is open, then calls Term.
//   AddinHost <workbook> [<method> [<argument> ...]] [-- <method> [<argument> ...]] ...
//   (arguments: strings, numbers, true/false, addresses for a range; a ref/out parameter without an argument takes its
//   default)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace AddinHost
{
    public static class Program
    {
        static ExcelStandIn.Application s_excel;

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        static extern bool SetForegroundWindow(IntPtr hWnd);

        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: AddinHost <workbook> [<method> [<argument> ...]] [-- <method> [<argument> ...]] ...");
                return 2;
            }
            ExcelStandIn.Application excel = new ExcelStandIn.Application();
            // As large as a spreadsheet's main window: the screen's working area.
            Form main = new Form { Text = "Spreadsheet", StartPosition = FormStartPosition.Manual, Bounds = Screen.PrimaryScreen.WorkingArea };
            main.Show();
            // Shown and activated, the spreadsheet's window is the foreground window, as on the real system.
            SetForegroundWindow(main.Handle);
            excel.Hwnd = (long)main.Handle;
            excel.Workbooks.Open(Path.GetFullPath(args[0]));
            RS.RSInterface rs = Load(excel);
            int status = 0;
            List<string> command = new List<string>();
            foreach (string arg in args.Skip(1).Concat(new[] { "--" }))
            {
                if (arg != "--") { command.Add(arg); continue; }
                if (command.Count == 0) continue;
                try
                {
                    Print(Call(rs, command[0], command.Skip(1).ToArray()));
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(command[0] + ": " + (e is TargetInvocationException ? e.InnerException : e));
                    status = 1;
                }
                Application.DoEvents();
                command.Clear();
            }
            while (Application.OpenForms.Cast<Form>().Any(f => f != main && f.Visible))
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            rs.Term();
            main.Close();
            return status;
        }

        /// <summary>Joins the engine and the add-in to the spreadsheet as the native loader does, and calls Init.</summary>
        public static RS.RSInterface Load(ExcelStandIn.Application excel)
        {
            s_excel = excel;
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

        /// <summary>Calls the add-in's method (instance or static) of that name taking those arguments, each converted
        /// to its parameter's type; a parameter without an argument (ref/out or optional) takes its default. A
        /// returned Task is awaited while the message loop runs. Gives the result, followed by each ref/out value.</summary>
        public static object Call(RS.RSInterface rs, string method, string[] args)
        {
            MethodInfo m = typeof(RS.RSInterface).GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                .First(mi => mi.Name == method && mi.GetParameters().Length >= args.Length
                    && mi.GetParameters().Skip(args.Length).All(p => p.IsOptional || p.ParameterType.IsByRef));
            ParameterInfo[] ps = m.GetParameters();
            object[] values = ps.Select((p, i) =>
            {
                Type t = p.ParameterType.IsByRef ? p.ParameterType.GetElementType() : p.ParameterType;
                // The spreadsheet hands its events a cell range: an address names it.
                if (i < args.Length && t == typeof(Microsoft.Office.Interop.Excel.Range))
                    return s_excel.get_Range(args[i]);
                if (i < args.Length) return Convert.ChangeType(args[i], t, CultureInfo.InvariantCulture);
                return p.HasDefaultValue ? p.DefaultValue : t.IsValueType ? Activator.CreateInstance(t) : null;
            }).ToArray();
            object result = m.Invoke(m.IsStatic ? null : rs, values);
            if (result is Task task)
            {
                while (!task.IsCompleted)
                {
                    Application.DoEvents();
                    Thread.Sleep(20);
                }
                task.GetAwaiter().GetResult();
                result = m.ReturnType.IsGenericType ? task.GetType().GetProperty("Result").GetValue(task) : null;
            }
            IEnumerable<object> byRef = ps.Where(p => p.ParameterType.IsByRef).Select(p => p.Name + " = " + values[p.Position]);
            return byRef.Any() ? new[] { result }.Concat(byRef).ToArray() : result;
        }

        /// <summary>Prints a result; the items of an array one a line.</summary>
        static void Print(object result)
        {
            if (result is Array items)
                foreach (object item in items) Console.WriteLine(item);
            else
                Console.WriteLine(result);
        }
    }
}
