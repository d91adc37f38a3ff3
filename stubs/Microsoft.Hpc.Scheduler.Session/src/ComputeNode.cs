// Stand-in for the cluster scheduler session API (Microsoft.Hpc.Scheduler.Session): plays the compute
// nodes, answering in this process each request of a session for the two services it knows.
using System;
using System.IO;
using System.Reflection;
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
        /// The spreadsheet service reads the workbook named in the session environment and runs the
        /// requested macro on the inputs; no spreadsheet runs here, so the answer is the run number
        /// and status pair that the inputs hold.
        /// </summary>
        private static CalculateResponse Calculate(SessionStartInfo startInfo, CalculateRequest request)
        {
            File.ReadAllBytes(startInfo.Environments[WorkbookPathVariable]);
            object[] run = WorkItem.Deserialize(request.inputs).Get<object[]>(0);
            return new CalculateResponse { CalculateResult = WorkItem.Serialize(new WorkItem(new object[] { new object[] { run[0], run[1] } })) };
        }

        /// <summary>
        /// The dedicated service reads the workbook the request names and returns that run's number
        /// and, as its status, the request's OptSim.
        /// </summary>
        private static object SolveWorkbook(object request, Type responseType)
        {
            Type requestType = request.GetType();
            File.ReadAllBytes((string)requestType.GetField("workbookPath").GetValue(request));
            FieldInfo resultField = responseType.GetField("SolveWorkbookResult");
            object result = Activator.CreateInstance(resultField.FieldType);
            resultField.FieldType.GetProperty("runNum").SetValue(result, requestType.GetField("runNum").GetValue(request));
            resultField.FieldType.GetProperty("runStatus").SetValue(result, requestType.GetField("OptSim").GetValue(request));
            object response = Activator.CreateInstance(responseType);
            resultField.SetValue(response, result);
            return response;
        }
    }
}
