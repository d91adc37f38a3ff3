// Stand-in for the cluster scheduler session API (Microsoft.Hpc.Scheduler.Session): no head node is
// reached; a session is opened for one of the services that ComputeNode answers in this process.
using System;
using System.Collections.Generic;

namespace Microsoft.Hpc.Scheduler.Session
{
    public enum SessionUnitType
    {
        Core = 0,
        Socket = 1,
        Node = 2
    }

    public class SessionStartInfo
    {
        internal readonly string headnode;
        internal readonly string serviceName;

        public SessionStartInfo(string headnode, string serviceName)
        {
            this.headnode = headnode;
            this.serviceName = serviceName;
        }

        public SessionUnitType? SessionResourceUnitType { get; set; }
        public int MinimumUnits { get; set; }
        public int MaximumUnits { get; set; }
        public bool Secure { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public List<string> NodeGroupList { get; set; }
        public Dictionary<string, string> Environments { get; } = new Dictionary<string, string>();
    }

    public class Session
    {
        internal readonly SessionStartInfo startInfo;
        internal bool closed;

        private Session(SessionStartInfo startInfo)
        {
            this.startInfo = startInfo;
        }

        /// <summary>
        /// Unlike the real API, where the scheduler starts the session, this only checks that
        /// ComputeNode hosts the named service and throws ArgumentException if not.
        /// </summary>
        public static Session CreateSession(SessionStartInfo startInfo)
        {
            if (!ComputeNode.Hosts(startInfo.serviceName))
                throw new ArgumentException("Service " + startInfo.serviceName + " is not registered on head node " + startInfo.headnode + ".");
            return new Session(startInfo);
        }

        public void Close()
        {
            closed = true;
        }
    }
}
