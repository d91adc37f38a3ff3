// Stand-in for the cluster scheduler session API (Microsoft.Hpc.Scheduler.Session): plays the compute
// nodes, answering in this process each request of a session for the two services it knows. A node runs
// its run of the workbook on the share through the engine stand-in, in a spreadsheet of its own, and leaves
// the run's result file beside the workbook.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.Hpc.Excel;
using Microsoft.Hpc.Excel.ExcelService;

namespace Microsoft.Hpc.Scheduler.Session
{
    internal static class ComputeNode
    {
        private const string ExcelServiceName = "Microsoft.Hpc.Excel.ExcelService";
        private const string WorkbookPathVariable = "Microsoft.Hpc.Excel.WorkbookPath";
        private const string ClusterServiceName = "RSPClusterService";

        internal static bool Hosts(string serviceName)
        {
            return serviceName == ExcelServiceName || serviceName == ClusterServiceName;
        }

        internal static object Answer(SessionStartInfo startInfo, object request, Type responseType)
        {
            if (startInfo.serviceName == ExcelServiceName)
                return Calculate(startInfo, (CalculateRequest)request);
            return SolveWorkbook(request, responseType);
        }

        /// <summary>
        /// The spreadsheet service runs the requested macro on the workbook named in the session
        /// environment, for the run and kind its inputs hold; the answer is that run's number and status.
        /// </summary>
        private static CalculateResponse Calculate(SessionStartInfo startInfo, CalculateRequest request)
        {
            object[] run = WorkItem.Deserialize(request.inputs).Get<object[]>(0);
            int status = Run(startInfo.Environments[WorkbookPathVariable], (int)run[0], (int)run[1]);
            return new CalculateResponse { CalculateResult = WorkItem.Serialize(new WorkItem(new object[] { new object[] { run[0], status } })) };
        }

        /// <summary>
        /// The dedicated service runs the run of the workbook the request names; the answer is that
        /// run's number and status.
        /// </summary>
        private static object SolveWorkbook(object request, Type responseType)
        {
            Type requestType = request.GetType();
            int runNum = (int)requestType.GetField("runNum").GetValue(request);
            int status = Run((string)requestType.GetField("workbookPath").GetValue(request), runNum, (int)requestType.GetField("OptSim").GetValue(request));
            FieldInfo resultField = responseType.GetField("SolveWorkbookResult");
            object result = Activator.CreateInstance(resultField.FieldType);
            resultField.FieldType.GetProperty("runNum").SetValue(result, runNum);
            resultField.FieldType.GetProperty("runStatus").SetValue(result, status);
            object response = Activator.CreateInstance(responseType);
            resultField.SetValue(response, result);
            return response;
        }

        /// <summary>
        /// Runs run number <paramref name="run"/> (from 0) of the workbook: its PsiSimParam cells take
        /// their value for that run, and kind 1 simulates it while kind 0 recalculates it. Writes the
        /// run's result file, RSPResult{run + 1}.xml, beside the workbook: each output's trials (kind 1)
        /// or value (kind 0). Gives the run's status: the engine's, or 999 when the workbook cannot be
        /// read or run.
        /// </summary>
        internal static int Run(string workbookPath, int run, int kind)
        {
            try
            {
                // The engine and the spreadsheet are the ones beside the caller (the add-in loads them),
                // reached by name as the add-in reaches the engine.
                string path = workbookPath.Replace('\\', '/');
                object excel = Activator.CreateInstance(Type.GetType("ExcelStandIn.Application, ExcelStandIn", true));
                object engine = Activator.CreateInstance(Type.GetType("RSEngine.Resources, RSEngine", true));
                Set(engine, "Application", excel);
                Set(engine, "CurrentSim", run);
                PropertyInfo userFunction = excel.GetType().GetProperty("UserFunction");
                userFunction.SetValue(excel, Delegate.CreateDelegate(userFunction.PropertyType, engine, engine.GetType().GetMethod("CallFunction")));
                object workbook = Call(Get(excel, "Workbooks"), "Open", path, new object[0]);
                object problem = Call(engine, "CreateProblem");
                Call(problem, "RSInit", workbook, null);
                object solver = Get(problem, "Solver"), model = Get(problem, "Model");
                int status = 0;
                if (kind == 1)
                {
                    Call(solver, "Simulate", 0, 0);
                    status = (int)Get(solver, "SimulateStatus");
                }
                else
                    Call(excel, "Calculate");
                var file = new XElement("RSPResult", new XAttribute("workbook", Get(workbook, "Name")),
                    new XAttribute("run", run + 1), new XAttribute("kind", kind), new XAttribute("status", status));
                for (int i = 0; i < (int)Get(model, "NumFunctions", 0); i++)
                {
                    object f = Get(model, "IndexFunction", i);
                    string name = (string)Get(f, "Name");
                    double[] values = kind == 1 ? (double[])Get(Get(f, "AllTrials"), "InternalValues")
                        : new[] { Convert.ToDouble(Get(Call(excel, "get_Range", name, null), "Value2"), CultureInfo.InvariantCulture) };
                    file.Add(new XElement("trials", new XAttribute("key", name.Replace("'", "").Replace("$", "").Trim().ToLowerInvariant()),
                        string.Join(" ", values.Select(v => v.ToString("R", CultureInfo.InvariantCulture)))));
                }
                file.Save(Path.Combine(Path.GetDirectoryName(path), "RSPResult" + (run + 1) + ".xml"));
                return status;
            }
            catch (Exception)
            {
                return 999;
            }
        }

        private static object Get(object o, string name, params object[] args)
        {
            return o.GetType().InvokeMember(name, BindingFlags.GetProperty, null, o, args);
        }

        private static void Set(object o, string name, object value)
        {
            o.GetType().InvokeMember(name, BindingFlags.SetProperty, null, o, new[] { value });
        }

        private static object Call(object o, string name, params object[] args)
        {
            return o.GetType().InvokeMember(name, BindingFlags.InvokeMethod, null, o, args);
        }
    }
}
