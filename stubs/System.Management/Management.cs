// Stands in for System.Management (WMI), which Mono does not implement: only the members the add-in calls, answering
// its process queries ("SELECT <properties> FROM Win32_Process WHERE ProcessId = <id>") from /proc. A process's
// CommandLine is written as the system writes one, options bare and other arguments quoted; ParentProcessId is its
// parent's id.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObjectSearcher : IDisposable
    {
        static readonly Regex s_query = new Regex(@"^\s*SELECT\s+(?<props>.+?)\s+FROM\s+Win32_Process\s+WHERE\s+ProcessId\s*=\s*(?<pid>\d+)\s*$", RegexOptions.IgnoreCase);
        readonly string _query;

        public ManagementObjectSearcher(string queryString)
        {
            _query = queryString;
        }

        /// <summary>The process of the query, when it runs.</summary>
        public ManagementObjectCollection Get()
        {
            Match m = s_query.Match(_query);
            if (!m.Success) throw new NotSupportedException("Only process queries by id are answered: " + _query);
            string dir = "/proc/" + m.Groups["pid"].Value;
            var found = new List<ManagementObject>();
            if (Directory.Exists(dir))
            {
                var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                string[] args = File.ReadAllText(dir + "/cmdline").Split(new[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
                values["CommandLine"] = string.Join(" ", args.Select(a => a.StartsWith("-") ? a : "\"" + a + "\""));
                // stat: pid (name) state ppid ...; the name may hold spaces, so fields are counted after its ')'.
                string stat = File.ReadAllText(dir + "/stat");
                values["ParentProcessId"] = uint.Parse(stat.Substring(stat.LastIndexOf(')') + 2).Split(' ')[1]);
                values["ProcessId"] = uint.Parse(m.Groups["pid"].Value);
                found.Add(new ManagementObject(m.Groups["props"].Value.Split(',').Select(p => p.Trim())
                    .ToDictionary(p => p, p => values.ContainsKey(p) ? values[p] : null, StringComparer.OrdinalIgnoreCase)));
            }
            return new ManagementObjectCollection(found);
        }

        public void Dispose() { }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        readonly List<ManagementObject> _items;
        internal ManagementObjectCollection(List<ManagementObject> items) { _items = items; }
        public IEnumerator GetEnumerator() { return _items.GetEnumerator(); }
        public void Dispose() { }
    }

    public class ManagementObject
    {
        readonly Dictionary<string, object> _properties;
        internal ManagementObject(Dictionary<string, object> properties) { _properties = properties; }
        public object this[string propertyName] { get { return _properties[propertyName]; } }
    }
}
