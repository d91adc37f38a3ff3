// Stand-in for the cluster scheduler session API: the spreadsheet service's client types
// (Microsoft.Hpc.Excel), kept in this assembly because its ComputeNode answers that service's requests.
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Microsoft.Hpc.Excel
{
    public class WorkItem
    {
        private readonly object[] items;

        public WorkItem(object[] items)
        {
            this.items = items;
        }

        public T Get<T>(int index)
        {
            return (T)items[index];
        }

        public static byte[] Serialize(WorkItem workItem)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, workItem.items);
                return stream.ToArray();
            }
        }

        public static WorkItem Deserialize(byte[] data)
        {
            using (MemoryStream stream = new MemoryStream(data))
                return new WorkItem((object[])new BinaryFormatter().Deserialize(stream));
        }
    }
}

namespace Microsoft.Hpc.Excel.ExcelService
{
    public interface IExcelService
    {
        CalculateResponse Calculate(CalculateRequest request);
    }

    public class CalculateRequest
    {
        public string macroName;
        public byte[] inputs;
    }

    public class CalculateResponse
    {
        public byte[] CalculateResult;
    }
}
