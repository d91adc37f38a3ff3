/*
 * Runs a batch of numbered solve jobs on a cluster through an HPC Pack session and reports each
 * finished run to a caller-supplied notifier. Set the head node, credentials, share path and unit
 * limits before calling OpenSession, which builds the session and stores the workbook path.
 * ClusterRun then picks one of two broker paths by ExcelSDK, and CloseSession ends the session.
 * Both run methods send one request per run and count responses in a lock-guarded callback. The
 * calling thread blocks on an event until every response arrives or the notifier asks to stop,
 * then closes the broker client.
 */
using System.Collections.Generic;
using System.Threading;
using Microsoft.Hpc.Scheduler.Session;
using Microsoft.Hpc.Excel;
using Microsoft.Hpc.Excel.ExcelService;

namespace RSPClusterClient
{
    public class RSPClusterClient
    {
        /// <summary>
        /// Service names passed to SessionStartInfo; an ExcelSDK of 0 selects HPCExcelService, and
        /// any other value selects HPCSDKService.
        /// </summary>
        private const string HPCExcelService = "Microsoft.Hpc.Excel.ExcelService";
        /// <summary>
        /// Environment variable name through which the spreadsheet service receives the workbook
        /// path.
        /// </summary>
        private const string HPCWorkboothPath = "Microsoft.Hpc.Excel.WorkbookPath";
        private const string HPCSDKService = "RSPClusterService";

        /// <summary>
        /// Set by OpenSession and used by both run methods and by CloseSession, so OpenSession must
        /// be called first.
        /// </summary>
        private Session _session;
        /// <summary>
        /// Built from SharePath and the workbook name; the Excel path passes it through the session
        /// environment, the SDK path inside every request.
        /// </summary>
        private string _workbookPath;
        
        public RSPClusterClient() {}

        public string HeadNode { get; set; }
        public string NodeGroup { get; set; }
        public string LoginName { get; set; }
        public string Password { get; set; }
        public string SharePath { get; set; }
        /// <summary>
        /// Cast directly to SessionUnitType, so it must hold one of that enum's underlying values.
        /// </summary>
        public int UnitType { get; set; }
        public int MinUnits { get; set; }
        public int MaxUnits { get; set; }
        /// <summary>
        /// Zero selects the spreadsheet-calculation service and its request format; any other value
        /// selects the dedicated service.
        /// </summary>
        public int ExcelSDK { get; set; }

        public void OpenSession(string workbookName)
        {
            //
            // Create the workbook path string
            //

            string pathEnding = SharePath.EndsWith(@"\") ? @"" : @"\";
            // A backslash is added only when SharePath lacks one, e.g. C:\Models plus Book.xlsx
            // gives C:\Models\Book.xlsx, and C:\Models\ gives the same.
            _workbookPath = SharePath + pathEnding + workbookName;
            
            //
            // Create the generic session start info, setting general properties
            //

            SessionStartInfo sessionStartInfo = new SessionStartInfo(HeadNode, ExcelSDK == 0 ? HPCExcelService : HPCSDKService);
            sessionStartInfo.SessionResourceUnitType = (SessionUnitType?)UnitType;
            sessionStartInfo.MinimumUnits = MinUnits;
            sessionStartInfo.MaximumUnits = MaxUnits;
            // Credentials are taken unchanged from the LoginName and Password properties.
            sessionStartInfo.Secure = true; sessionStartInfo.Username = LoginName; sessionStartInfo.Password = Password;
            List<string> nodeGroups = new List<string>();
            // The list always holds exactly this one entry, whatever NodeGroup contains.
            nodeGroups.Add(NodeGroup); sessionStartInfo.NodeGroupList = nodeGroups;

            //
            // For Excel specific workloads, the workbook path is communicated through an environment variable.
            //
            if (ExcelSDK == 0)
            {
                sessionStartInfo.Environments.Add(HPCWorkboothPath, _workbookPath);
            }

            //
            // Create the session
            //
            _session = Session.CreateSession(sessionStartInfo);
        }


        /// <summary>
        /// OptSim is forwarded unchanged to every request, and numRuns sets how many requests are
        /// sent, numbered 0 to numRuns-1.
        /// </summary>
        public void ClusterRun(int OptSim, int numRuns, RSPNotifier notifier)
        {
            if (ExcelSDK == 0)
            {
                ClusterRunExcel(OptSim, numRuns, notifier);
            }
            else
            {
                ClusterRunSDK(OptSim, numRuns, notifier);
            }
        }

        public void ClusterRunExcel(int OptSim, int numRuns, RSPNotifier notifier)
        {
            // Guards the response callback so counter updates and notifier calls never overlap.
            object lockObject = new object();
            int sentRequests = 0;
            int receivedResponses = 0;
            // The only handoff from the callback to the waiting thread; it is signalled once all
            // responses are counted or the notifier asks to stop.
            AutoResetEvent evt = new AutoResetEvent(false);
            
            //
            // Create a broker client using the session.
            //
            BrokerClient<IExcelService> hpcClient = new BrokerClient<IExcelService>(_session);
            //
            // Set the response handler on the client so that all responses are handled by the same handler.
            //
            
            hpcClient.SetResponseHandler<CalculateResponse>((response) =>
            {
                bool stopNow = false;

                lock (lockObject)
                {
                    //
                    // Set complete when all of our responses have been received
                    //

                    receivedResponses++;

                    //
                    // Extract the user data from the response.  The user data is the integer value of the 
                    // workitem that we sent.
                    //
                    int userdata = response.GetUserData<int>();

                    // 
                    // Extract the response from the return value. 
                    //
                    WorkItem workitem;
                    try
                    {
                        workitem = WorkItem.Deserialize(response.Result.CalculateResult);
                    }
                    catch
                    {
                        if (receivedResponses == numRuns) evt.Set();
                        throw;
                    }

                    //
                    // Grab the number of the completed run and its status
                    //

                    int runNum = (int)workitem.Get<object[]>(0)[0];
                    // The result WorkItem carries an object array at index 0 whose first two
                    // elements are the run number and status, each cast to int.
                    int runStatus = (int)workitem.Get<object[]>(0)[1];

                    //
                    // For every arriving response, respond to the progress notifier.
                    // Enable dynamic cancellation by means of having the progress notifier return 1.
                    //

                    stopNow = (0 == notifier.ClusterProgress(runNum, runStatus)) ? false : true;
                
                    // A nonzero notifier return ends the wait early, e.g. with 10 runs and a stop
                    // returned on the 3rd response, the wait ends after 3 responses.
                    if (receivedResponses == numRuns || stopNow)
                    {
                        evt.Set();
                    }
                }
            });
            
            sentRequests = 0;
            receivedResponses = 0;
            evt.Reset();
            for (int i = 0; i < numRuns; i++)
            {
                //
                // Create the CalculateRequest to send to the session. 
                // This is the specific incantation of a Broker service
                // for invoking Excel workbooks.
                //
            
                CalculateRequest request = new CalculateRequest();
                // The macro's input is a one-element WorkItem holding the pair {run index,
                // OptSim}, which the callback reads back as run number and status.
                request.macroName = "Solver.xla!HPC_Execute";
                request.inputs = WorkItem.Serialize(new WorkItem(new object[] { new object[] { i, OptSim } }));
                //
                // Send the request, along with the user data
                //
                hpcClient.SendRequest<CalculateRequest>(request, i);
                sentRequests++;
            }
            
            //
            // Indicate that we are done sending requests. As a consequence of this call, the
            // responses for all requests will eventually be handled by the previously registered Response Handler.
            //
            hpcClient.EndRequests();
            // Blocks until the callback signals completion or cancellation; with no runs no
            // response comes, so there is nothing to wait for.
            if (numRuns > 0)
                evt.WaitOne();
            
            // Passes true only when fewer responses were counted than requests sent, e.g. 10 sent
            // and 4 received after a stop.
            hpcClient.Close(receivedResponses < sentRequests);
        }

        /// <summary>
        /// Same flow as ClusterRunExcel, but with typed requests to the dedicated service, so run
        /// number and status come back as fields rather than a serialised WorkItem.
        /// </summary>
        public void ClusterRunSDK(int OptSim, int numRuns, RSPNotifier notifier)
        {
            object lockObject = new object();
            int sentRequests = 0;
            int receivedResponses = 0;
            AutoResetEvent evt = new AutoResetEvent(false);
            
            //
            // Create a broker client using the session.
            //
            BrokerClient<IRSPClusterService> hpcClient = new BrokerClient<IRSPClusterService>(_session);
            //
            // Set the response handler on the client so that all responses are handled by the same handler.
            //
            
            hpcClient.SetResponseHandler<SolveWorkbookResponse>((response) =>
            {
                bool stopNow = false;

                lock (lockObject)
                {
                    //
                    // Set complete when all of our responses have been received
                    //

                    receivedResponses++;

                    //
                    // Extract the user data from the response.  The user data is the integer value of the 
                    // workitem that we sent.
                    //
                    int userdata = response.GetUserData<int>();

                    // 
                    // Extract the number of the completed run and its status from the return value. 
                    //
                    int runNum, runStatus;
                    try
                    {
                        runNum = response.Result.SolveWorkbookResult.runNum;
                        runStatus = response.Result.SolveWorkbookResult.runStatus;
                    }
                    catch
                    {
                        if (receivedResponses == numRuns) evt.Set();
                        throw;
                    }

                    //
                    // For every arriving response, respond to the progress notifier.
                    // Enable dynamic cancellation by means of having the progress notifier return 1.
                    //

                    stopNow = (0 == notifier.ClusterProgress(runNum, runStatus)) ? false : true;
                
                    if (receivedResponses == numRuns || stopNow)
                    {
                        evt.Set();
                    }
                }
            });
            
            sentRequests = 0;
            receivedResponses = 0;
            evt.Reset();
            for (int i = 0; i < numRuns; i++)
            {
                //
                // Create a request to send to the session. 
                //
            
                SolveWorkbookRequest request = new SolveWorkbookRequest();
                request.OptSim = OptSim;
                request.runNum = i;
                // Unlike the Excel path, the workbook path travels in each request instead of the
                // session environment.
                request.workbookPath = _workbookPath;
                //
                // Send the request, along with the user data
                //
                hpcClient.SendRequest<SolveWorkbookRequest>(request, i);
                sentRequests++;
            }
            
            //
            // Indicate that we are done sending requests. As a consequence of this call, the
            // responses for all requests will eventually be handled by the previously registered Response Handler.
            //
            hpcClient.EndRequests();
            if (numRuns > 0)
                evt.WaitOne();
            
            // As in the Excel path, true is passed only after an early stop left responses
            // outstanding.
            hpcClient.Close(receivedResponses < sentRequests);
        }

        public void CloseSession()
        {
            // Ends the session opened by OpenSession; the field still refers to it afterwards.
            _session.Close();
        }
    }
}
