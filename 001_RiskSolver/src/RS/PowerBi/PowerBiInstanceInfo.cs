/*
 * Holds the connection and descriptive details of one running Power BI Desktop instance;
 * InputDialog.PopulateDropDown can bind a list of these, showing each item's displayName.
 */
using System;
using System.Net.Sockets;

namespace RS.PowerBi
{
    public class PowerBiInstanceInfo
    {
        public int port { get; set; }
        public string workspacePath { get; set; }
        public string server { get; set; }
        public string database { get; set; }
        public string displayName { get; set; }
        public string databaseName { get; set; }
        public string modelName { get; set; }
        public int compatibilityLevel { get; set; }
        public DateTime lastUpdate { get; set; }
    }

}
