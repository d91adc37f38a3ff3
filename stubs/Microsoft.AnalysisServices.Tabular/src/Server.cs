// Stand-in for the report designer's local tabular engine (Microsoft.AnalysisServices / .Tabular):
// a connection to an engine found by its port (see Workspace.cs), holding that engine's database.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.AnalysisServices
{
    public class Server : IDisposable
    {
        private readonly Tabular.DatabaseCollection _databases = new Tabular.DatabaseCollection();

        public Tabular.DatabaseCollection Databases { get { return _databases; } }

        /// <summary>
        /// Reads the database of the engine that listens on the port the connection string names;
        /// throws when no engine listens there.
        /// </summary>
        public void Connect(string connectionString)
        {
            string dataFolder = Tabular.Workspace.DataFolder(connectionString);
            _databases.Clear();
            _databases.Add(Tabular.Workspace.Load(dataFolder));
        }

        public void Dispose()
        {
            _databases.Clear();
        }
    }
}

namespace Microsoft.AnalysisServices.Tabular
{
    public class Server : Microsoft.AnalysisServices.Server
    {
    }

    public class DatabaseCollection : IEnumerable<Database>
    {
        private readonly List<Database> _items = new List<Database>();

        public int Count { get { return _items.Count; } }
        public Database this[int index] { get { return _items[index]; } }

        internal void Add(Database db) { _items.Add(db); }
        internal void Clear() { _items.Clear(); }

        public IEnumerator<Database> GetEnumerator() { return _items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return _items.GetEnumerator(); }
    }
}
