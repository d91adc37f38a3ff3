/*
 * The dashboard service's datasets, which the add-in's dashboard exports create and fill (its
 * DatasetsUri setting pointed at /v1.0/myorg/datasets here): each dataset is a JSON file in the
 * datasets folder of the service's folder, with its tables' columns and rows.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ModelService
{
    public partial class Server
    {
        const string DatasetsPath = @"^/v1\.0/myorg/datasets";

        string DatasetFile(string id)
        {
            return Path.Combine(modelDir, "datasets", id + ".json");
        }

        /// <summary>GET: the datasets kept, as {"value": [{"id", "name"}]}.</summary>
        object ListDatasets(HttpListenerRequest request, Match match)
        {
            string dir = Path.Combine(modelDir, "datasets");
            var all = Directory.Exists(dir) ? Directory.GetFiles(dir, "*.json").Select(f => JObject.Parse(File.ReadAllText(f))) : Enumerable.Empty<JObject>();
            return new JObject { { "value", new JArray(all.Select(d => new JObject { { "id", d["id"] }, { "name", d["name"] } })) } };
        }

        /// <summary>POST: a new dataset from the schema sent ({"name", "tables": [{"name", "columns"}]}), its tables empty.</summary>
        object CreateDataset(HttpListenerRequest request, Match match)
        {
            JObject dataset = JObject.Parse(Encoding.UTF8.GetString(ReadBody(request)));
            if (string.IsNullOrEmpty((string)dataset["name"]) || !(dataset["tables"] is JArray tables))
            {
                throw new ServiceException(HttpStatusCode.BadRequest, "A dataset needs a name and tables.");
            }
            dataset["id"] = Guid.NewGuid().ToString();
            foreach (JObject table in tables) { table["rows"] = new JArray(); }
            Directory.CreateDirectory(Path.Combine(modelDir, "datasets"));
            File.WriteAllText(DatasetFile((string)dataset["id"]), dataset.ToString(Formatting.Indented));
            return new Reply { Status = HttpStatusCode.Created, Body = new UTF8Encoding(false).GetBytes(new JObject { { "id", dataset["id"] }, { "name", dataset["name"] } }.ToString(Formatting.None)) };
        }

        /// <summary>POST adds the rows sent ({"rows": [...]}) to a table; DELETE empties it.</summary>
        object TableRows(HttpListenerRequest request, Match match)
        {
            string file = DatasetFile(match.Groups["id"].Value);
            if (!File.Exists(file)) { throw new ServiceException(HttpStatusCode.NotFound, "No dataset " + match.Groups["id"].Value + "."); }
            JObject dataset = JObject.Parse(File.ReadAllText(file));
            var table = dataset["tables"].OfType<JObject>().FirstOrDefault(t => (string)t["name"] == Uri.UnescapeDataString(match.Groups["table"].Value));
            if (table == null) { throw new ServiceException(HttpStatusCode.NotFound, "The dataset has no table " + match.Groups["table"].Value + "."); }
            if (request.HttpMethod == "DELETE") { table["rows"] = new JArray(); }
            else
            {
                JArray rows = JObject.Parse(Encoding.UTF8.GetString(ReadBody(request)))["rows"] as JArray;
                if (rows == null) { throw new ServiceException(HttpStatusCode.BadRequest, "No rows were sent."); }
                ((JArray)table["rows"]).Merge(rows);
            }
            File.WriteAllText(file, dataset.ToString(Formatting.Indented));
            return new JObject();
        }
    }
}
