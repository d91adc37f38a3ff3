/*
 * Stands in for the remote modelling service: an HttpListener on 127.0.0.1 answering the service's
 * REST paths (under /api) from the model files in one folder. Each endpoint is one entry of the
 * route table built in the constructor; later endpoints are added there. A GET that no endpoint
 * answers is served from the file of that path in the folder (update checks, examples).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ModelService
{
    public partial class Server
    {
        /// <summary>
        /// An error reply: the status code and the message sent back as {"error": message}, or as the
        /// chat service's own {"error": {"code", "message"}} by its endpoints.
        /// </summary>
        public class ServiceException : Exception
        {
            public HttpStatusCode Status;
            public ServiceException(HttpStatusCode status, string message) : base(message) { Status = status; }
        }

        class Route
        {
            public string Method;
            public Regex Path;
            public Func<HttpListenerRequest, Match, object> Handler;
            public bool Chat;
        }

        /// <summary>
        /// A reply other than a JSON body with status 200: its status, Location and body.
        /// </summary>
        class Reply
        {
            public HttpStatusCode Status = HttpStatusCode.OK;
            public string Location;
            public string ContentType = "application/json";
            public byte[] Body;
        }

        readonly HttpListener listener = new HttpListener();
        readonly List<Route> routes = new List<Route>();
        readonly string modelDir;
        Thread thread;

        public string BaseAddress { get; }

        public Server(int port, string modelDir)
        {
            this.modelDir = modelDir;
            BaseAddress = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(BaseAddress);

            Add("GET", @"^/api/model/(?<name>[^/]+)/fitted-info$", FittedInfo);
            Add("POST", @"^/api/datautil/0/GetRasonModel$", GetRasonModel);
            Add("PUT", @"^/api/model/(?<name>[^/]+)$", PutModel);
            Add("GET", @"^/api/model/(?<name>[^/]+)/solve$", Solve);
            Add("GET", @"^/api/model/(?<name>[^/]+)/status$", Status);
            Add("POST", @"^/api/model/(?<name>[^/]+)/stop$", Stop);
            Add("GET", @"^/api/model/(?<name>[^/]+)/result$", Result);
            Add("DELETE", @"^/api/model/(?<name>[^/]+)$", DeleteModel);
            Add("GET", @"^/Templates/Tableau/(?<file>[^/]+)$", TableauTemplate);
            Add("GET", @"^/v1\.0/me/joinedTeams$", JoinedTeams, true);
            Add("GET", @"^/v1\.0/teams/(?<team>[^/]+)/channels$", TeamChannels, true);
            Add("GET", @"^/v1\.0/teams/(?<team>[^/]+)/channels/(?<channel>[^/]+)/filesFolder$", FilesFolder, true);
            Add("POST", @"^/v1\.0/teams/(?<team>[^/]+)/channels/(?<channel>[^/]+)/messages$", PostMessage, true);
            Add("POST", @"^/v1\.0/drives/(?<drive>[^/]+)/items/root:/(?<path>.+):/createUploadSession$", CreateUploadSession, true);
            Add("PUT", @"^/upload/(?<drive>[^/]+)/(?<path>.+)$", Upload, true);
            Add("POST", @"^/api/datautil/0/TeamsReport$", TeamsReport, true);
            Add("GET", DatasetsPath + "$", ListDatasets);
            Add("POST", DatasetsPath + "$", CreateDataset);
            Add("POST", DatasetsPath + @"/(?<id>[^/]+)/tables/(?<table>[^/]+)/rows$", TableRows);
            Add("DELETE", DatasetsPath + @"/(?<id>[^/]+)/tables/(?<table>[^/]+)/rows$", TableRows);
            Add("GET", @"^/(?!api/)(?<path>.+)$", StaticFile);
        }

        void Add(string method, string path, Func<HttpListenerRequest, Match, object> handler, bool chat = false)
        {
            routes.Add(new Route { Method = method, Path = new Regex(path), Handler = handler, Chat = chat });
        }

        public void Start()
        {
            listener.Start();
            thread = new Thread(Listen) { IsBackground = true };
            thread.Start();
        }

        public void Stop()
        {
            listener.Stop();
            listener.Close();
        }

        void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (HttpListenerException) { return; }
                catch (ObjectDisposedException) { return; }
                catch (InvalidOperationException) { return; }
                Answer(context);
            }
        }

        void Answer(HttpListenerContext context)
        {
            Reply reply;
            Route route = null;
            try
            {
                string path = context.Request.Url.AbsolutePath;
                Match match = null;
                route = routes.FirstOrDefault(r => r.Method == context.Request.HttpMethod && (match = r.Path.Match(path)).Success);
                if (route == null) { throw new ServiceException(HttpStatusCode.NotFound, "No endpoint " + context.Request.HttpMethod + " " + path); }
                if (path.StartsWith("/api/", StringComparison.Ordinal) || path.StartsWith("/v1.0/", StringComparison.Ordinal)) { RequireToken(context.Request); }
                object result = route.Handler(context.Request, match);
                reply = result as Reply ?? Json(HttpStatusCode.OK, (JToken)result);
            }
            catch (ServiceException e)
            {
                reply = Json(e.Status, Error(route, e.Status, e.Message));
            }
            catch (Exception e)
            {
                reply = Json(HttpStatusCode.InternalServerError, Error(route, HttpStatusCode.InternalServerError, e.Message));
            }

            // A client that has gone away, or a reply that cannot be written, ends this request only.
            try
            {
                context.Response.StatusCode = (int)reply.Status;
                context.Response.ContentType = reply.ContentType;
                if (reply.Location != null) { context.Response.Headers["Location"] = reply.Location; }
                context.Response.ContentLength64 = reply.Body.Length;
                context.Response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                context.Response.Close();
            }
            catch (Exception e) when (e is HttpListenerException || e is IOException || e is InvalidOperationException || e is ObjectDisposedException)
            {
                context.Response.Abort();
            }
        }

        /// <summary>An error's body: {"error": message}, or by the chat service's endpoints its own shape.</summary>
        static JObject Error(Route route, HttpStatusCode status, string message)
        {
            return new JObject { { "error", route != null && route.Chat ? new JObject { { "code", status.ToString() }, { "message", message } } : (JToken)message } };
        }

        static Reply Json(HttpStatusCode status, JToken body)
        {
            return new Reply { Status = status, Body = new UTF8Encoding(false).GetBytes(body.ToString(Formatting.None)) };
        }

        static void RequireToken(HttpListenerRequest request)
        {
            string authorization = request.Headers["Authorization"] ?? string.Empty;
            if (!authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) || authorization.Substring(7).Trim().Length == 0)
            {
                throw new ServiceException(HttpStatusCode.Unauthorized, "A bearer token is required.");
            }
        }

        /// <summary>
        /// Finds the model whose modelName, or else whose file name, is the given name.
        /// </summary>
        JObject FindModel(string name)
        {
            var files = Directory.GetFiles(modelDir, "*.json").Concat(Directory.GetFiles(modelDir, "*.rason"));
            JObject byFileName = null;
            foreach (var file in files)
            {
                JObject model;
                try { model = JObject.Parse(File.ReadAllText(file)); }
                catch (JsonException) { continue; }
                if ((string)model["modelName"] == name) { return model; }
                if (byFileName == null && Path.GetFileNameWithoutExtension(file) == name) { byFileName = model; }
            }
            if (byFileName == null) { throw new ServiceException(HttpStatusCode.NotFound, "Model '" + name + "' not found."); }
            return byFileName;
        }

        /// <summary>
        /// GET /api/model/{name}/fitted-info: the type, target and features of the model fitted by
        /// the named model's fit action. The type is the fit's estimator type, the target is its
        /// dataset's targetCol, and the features are the dataset's selectedCols, or else the
        /// columns of its bound csv file, less the target.
        /// </summary>
        object FittedInfo(HttpListenerRequest request, Match match)
        {
            string name = Uri.UnescapeDataString(match.Groups["name"].Value);
            JObject model = FindModel(name);

            var fit = (model["actions"] as JObject)?.Properties()
                .Select(p => p.Value as JObject)
                .FirstOrDefault(a => a != null && (string)a["action"] == "fit");
            if (fit == null) { throw new ServiceException(HttpStatusCode.BadRequest, "Model '" + name + "' has no fit action."); }

            var estimator = model["estimator"]?[(string)fit["estimator"] ?? string.Empty];
            string datasetName = (string)fit["data"] ?? (string)fit["trainData"] ?? string.Empty;
            var dataset = model["datasets"]?[datasetName];
            if (estimator == null || dataset == null)
            {
                throw new ServiceException(HttpStatusCode.BadRequest, "The fit action of model '" + name + "' names no estimator or dataset of the model.");
            }

            string target = (string)dataset["targetCol"] ?? string.Empty;
            IEnumerable<string> columns = dataset["selectedCols"] is JArray selected
                ? selected.Select(c => (string)c)
                : CsvColumns(model, (string)dataset["binding"]);

            return new JObject
            {
                { "type", (string)estimator["type"] ?? string.Empty },
                { "targetName", target },
                { "features", new JArray(columns.Where(c => c != target).Select(c => new JObject { { "name", c } })) }
            };
        }

        /// <summary>
        /// The header row of a csv datasource, read from its connection file beside the models.
        /// </summary>
        IEnumerable<string> CsvColumns(JObject model, string binding)
        {
            var source = model["datasources"]?[binding ?? string.Empty];
            string connection = (string)source?["connection"];
            if (source == null || (string)source["type"] != "csv" || string.IsNullOrEmpty(connection))
            {
                throw new ServiceException(HttpStatusCode.BadRequest, "Dataset binding '" + binding + "' is not a csv datasource.");
            }
            string header = File.ReadLines(Path.Combine(modelDir, connection)).FirstOrDefault() ?? string.Empty;
            return header.Split(',').Select(c => c.Trim().Trim('"'));
        }
    }
}
