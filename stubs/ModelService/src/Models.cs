/*
 * Part of the modelling service stand-in: the model store and its jobs. A model is put as a RASON
 * file ({name}.json) or a workbook ({name}.xlsx, the spreadsheet stand-in's format) with its data
 * files, in the model folder; solving it runs the managed solver API (007) on the stored file on a
 * thread of its own, and its result lists each variable's and function's final values (a simulation's:
 * its functions' trials).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SolverPlatform;

namespace ModelService
{
    public partial class Server
    {
        /// <summary>A solve of a stored model: running until its result is there.</summary>
        class Job
        {
            public volatile string Status = "Running";
            public string Message = "";
            public string Result;
            public bool Xml;
        }

        readonly Dictionary<string, Job> jobs = new Dictionary<string, Job>();

        /// <summary>One part of a multipart body: its field name, file name, content type and bytes.</summary>
        class Part
        {
            public string Name, FileName, ContentType;
            public byte[] Body;
        }

        static byte[] ReadBody(HttpListenerRequest request)
        {
            using (var memory = new MemoryStream())
            {
                request.InputStream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        /// <summary>The parts of a multipart/form-data body, or null when the body is not multipart.</summary>
        static List<Part> Parts(HttpListenerRequest request, byte[] body)
        {
            Match boundary = Regex.Match(request.ContentType ?? "", @"multipart/[^;]+;.*boundary=""?(?<b>[^"";]+)""?");
            if (!boundary.Success) { return null; }
            // Latin-1 keeps every byte as one character, so the parts' bytes come back unchanged.
            Encoding latin1 = Encoding.GetEncoding(28591);
            string text = latin1.GetString(body);
            var parts = new List<Part>();
            foreach (string chunk in text.Split(new[] { "--" + boundary.Groups["b"].Value }, StringSplitOptions.None).Skip(1))
            {
                int split = chunk.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (split < 0) { continue; }
                string headers = chunk.Substring(0, split);
                string content = chunk.Substring(split + 4);
                if (content.EndsWith("\r\n", StringComparison.Ordinal)) { content = content.Substring(0, content.Length - 2); }
                parts.Add(new Part
                {
                    Name = Regex.Match(headers, @"\bname=""?(?<v>[^"";\r\n]+)").Groups["v"].Value,
                    FileName = Regex.Match(headers, @"filename=""?(?<v>[^"";\r\n]+)").Groups["v"].Value,
                    ContentType = Regex.Match(headers, @"Content-Type:\s*(?<v>[^\r\n;]+)", RegexOptions.IgnoreCase).Groups["v"].Value,
                    Body = latin1.GetBytes(content)
                });
            }
            return parts;
        }

        static bool IsJsonObject(byte[] bytes)
        {
            try { return JToken.Parse(Encoding.UTF8.GetString(bytes)) is JObject; }
            catch (JsonException) { return false; }
        }

        string ModelFile(string name)
        {
            foreach (string extension in new[] { ".json", ".xlsx" })
            {
                string file = Path.Combine(modelDir, name + extension);
                if (File.Exists(file)) { return file; }
            }
            throw new ServiceException(HttpStatusCode.NotFound, "Model '" + name + "' not found.");
        }

        /// <summary>
        /// POST /api/datautil/0/GetRasonModel?sheetName=..&amp;modelName=..: the RASON model of the
        /// workbook sent as the form's file, named modelName.
        /// </summary>
        object GetRasonModel(HttpListenerRequest request, Match match)
        {
            byte[] body = ReadBody(request);
            Part workbook = (Parts(request, body) ?? new List<Part>()).FirstOrDefault(p => p.Body.Length > 0);
            if (workbook == null) { throw new ServiceException(HttpStatusCode.BadRequest, "No workbook was sent."); }
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                string file = Path.Combine(folder, (request.QueryString["modelName"] ?? "model") + ".xlsx");
                File.WriteAllBytes(file, workbook.Body);
                string rason = Path.Combine(folder, "model.json");
                using (var problem = new Problem())
                {
                    Load(problem, file);
                    problem.Name = Path.GetFileNameWithoutExtension(file);
                    problem.Save(rason, File_Format.JSON);
                }
                return JObject.Parse(File.ReadAllText(rason));
            }
            finally { Directory.Delete(folder, true); }
        }

        static void Load(Problem problem, string file)
        {
            try { problem.Load(file, File_Format.rsFF_MODEL); }
            catch (SolverException e) { throw new ServiceException(HttpStatusCode.BadRequest, e.Message); }
        }

        /// <summary>
        /// PUT /api/model/{name}: stores the model, sent as the body (RASON) or as a form whose parts
        /// are the model (RASON, or a workbook) and its data files; 201 with the model's Location.
        /// </summary>
        object PutModel(HttpListenerRequest request, Match match)
        {
            string name = Uri.UnescapeDataString(match.Groups["name"].Value);
            byte[] body = ReadBody(request);
            List<Part> parts = Parts(request, body) ?? new List<Part> { new Part { Name = "RasonModel", Body = body } };
            Part model = parts.FirstOrDefault(p => p.Name == "RasonModel" || IsJsonObject(p.Body))
                ?? parts.FirstOrDefault(p => p.ContentType.Contains("spreadsheet"));
            if (model == null) { throw new ServiceException(HttpStatusCode.BadRequest, "No model was sent."); }
            foreach (string old in new[] { ".json", ".xlsx" }) { File.Delete(Path.Combine(modelDir, name + old)); }
            File.WriteAllBytes(Path.Combine(modelDir, name + (IsJsonObject(model.Body) ? ".json" : ".xlsx")), model.Body);
            foreach (Part data in parts.Where(p => p != model && p.FileName != ""))
            {
                File.WriteAllBytes(Path.Combine(modelDir, Path.GetFileName(data.FileName)), data.Body);
            }
            lock (jobs) { jobs.Remove(name); }
            JObject answer = new JObject { { "ModelId", name } };
            return new Reply
            {
                Status = HttpStatusCode.Created,
                Location = BaseAddress + "api/model/" + Uri.EscapeDataString(name),
                Body = new UTF8Encoding(false).GetBytes(answer.ToString(Formatting.None))
            };
        }

        /// <summary>
        /// GET /api/model/{name}/solve[?response-format=XML]: starts solving the stored model
        /// (optimizing it, or simulating it when it is a simulation model).
        /// </summary>
        object Solve(HttpListenerRequest request, Match match)
        {
            string name = Uri.UnescapeDataString(match.Groups["name"].Value);
            string file = ModelFile(name);
            var job = new Job { Xml = string.Equals(request.QueryString["response-format"], "XML", StringComparison.OrdinalIgnoreCase) };
            lock (jobs) { jobs[name] = job; }
            new Thread(() => Run(job, name, file)) { IsBackground = true }.Start();
            return new JObject { { "id", name }, { "status", job.Status } };
        }

        void Run(Job job, string name, string file)
        {
            try
            {
                using (var problem = new Problem())
                {
                    problem.Load(file, File_Format.rsFF_MODEL);
                    string status;
                    bool optimized = problem.Model.Params["OptModel"].Value == 1;
                    if (optimized)
                    {
                        problem.Solver.Optimize();
                        status = problem.Solver.OptimizeStatusText;
                    }
                    else
                    {
                        problem.Solver.Simulate();
                        status = problem.Solver.SimulateStatusText;
                    }
                    // An optimization gives each variable's and function's final values, by kind and name; a simulation
                    // its functions' trials (its uncertain variables have no final value).
                    var values = new List<Tuple<string, string, double[]>>();
                    for (int i = 0; optimized && i < problem.Variables.Count; i++)
                    {
                        Variable v = problem.Variables[i];
                        values.Add(Tuple.Create("variable", v.Name, Enumerable.Range(0, v.Size).Select(k => v.FinalValue[k]).ToArray()));
                    }
                    for (int i = 0; i < problem.Functions.Count; i++)
                    {
                        Function f = problem.Functions[i];
                        values.Add(optimized ? Tuple.Create("function", f.Name, Enumerable.Range(0, f.Size).Select(k => f.FinalValue[k]).ToArray())
                            : Tuple.Create("trials", f.Name, Trials(problem, i)));
                    }
                    job.Result = job.Xml
                        ? new XElement("result", new XAttribute("model", name), new XAttribute("status", status),
                            values.Select(t => new XElement(t.Item1, new XAttribute("name", t.Item2),
                                string.Join(" ", t.Item3.Select(x => x.ToString("R", System.Globalization.CultureInfo.InvariantCulture)))))).ToString()
                        : new JObject { { "model", name }, { "status", status },
                            { "variables", new JObject(values.Where(t => t.Item1 == "variable").Select(t => new JProperty(t.Item2, new JArray(t.Item3)))) },
                            { "functions", new JObject(values.Where(t => t.Item1 == "function").Select(t => new JProperty(t.Item2, new JArray(t.Item3)))) },
                            { "trials", new JObject(values.Where(t => t.Item1 == "trials").Select(t => new JProperty(t.Item2, new JArray(t.Item3)))) } }.ToString(Formatting.None);
                    job.Message = status;
                }
                job.Status = "Complete";
            }
            catch (Exception e)
            {
                job.Message = e.Message;
                job.Result = job.Xml ? new XElement("result", new XAttribute("model", name), new XAttribute("error", e.Message)).ToString()
                    : new JObject { { "model", name }, { "error", e.Message } }.ToString(Formatting.None);
                job.Status = "Complete";
            }
        }

        /// <summary>The trials a function's cells took in the simulation, cell after cell: the managed API gives only their
        /// statistics, so they are read from the engine under it, through the problem's native object.</summary>
        static unsafe double[] Trials(Problem problem, int function)
        {
            var native = (CProblem*)Pointer.Unbox(typeof(Problem).GetMethod("InternalObject", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(problem, null));
            if (Module1.Problem_ItemTrials(native, true, function, out double[][] trials) != 0) { throw new InvalidOperationException(Module1.Error_Text()); }
            return trials.SelectMany(t => t.Take(problem.Solver.NumTrials)).ToArray();
        }

        Job JobOf(Match match)
        {
            string name = Uri.UnescapeDataString(match.Groups["name"].Value);
            lock (jobs)
            {
                if (jobs.TryGetValue(name, out Job job)) { return job; }
            }
            throw new ServiceException(HttpStatusCode.NotFound, "Model '" + name + "' is not being solved.");
        }

        /// <summary>GET /api/model/{name}/status: the job's status and its last message.</summary>
        object Status(HttpListenerRequest request, Match match)
        {
            Job job = JobOf(match);
            return new JObject { { "id", Uri.UnescapeDataString(match.Groups["name"].Value) }, { "status", job.Status },
                { "progress", new JObject { { "message", job.Message } } } };
        }

        /// <summary>POST /api/model/{name}/stop: a running job stops at its next step; this one
        /// solves in a single step, so its result stands.</summary>
        object Stop(HttpListenerRequest request, Match match)
        {
            Job job = JobOf(match);
            return new JObject { { "id", Uri.UnescapeDataString(match.Groups["name"].Value) }, { "status", job.Status } };
        }

        /// <summary>GET /api/model/{name}/result: the finished job's result, XML or JSON as asked.</summary>
        object Result(HttpListenerRequest request, Match match)
        {
            Job job = JobOf(match);
            if (job.Status != "Complete") { throw new ServiceException(HttpStatusCode.Conflict, "The model is still being solved."); }
            return new Reply { ContentType = job.Xml ? "application/xml" : "application/json", Body = new UTF8Encoding(false).GetBytes(job.Result) };
        }

        /// <summary>DELETE /api/model/{name}: removes the stored model and its job.</summary>
        object DeleteModel(HttpListenerRequest request, Match match)
        {
            string name = Uri.UnescapeDataString(match.Groups["name"].Value);
            File.Delete(ModelFile(name));
            lock (jobs) { jobs.Remove(name); }
            return new JObject { { "id", name }, { "deleted", true } };
        }

        /// <summary>
        /// GET /Templates/Tableau/{file}: the current dashboard extension templates, from the add-in's
        /// TableauExtension folder put in the model folder: solver2050.js is its solver.js and
        /// Solver.txt its Extensions/solver.trex.
        /// </summary>
        object TableauTemplate(HttpListenerRequest request, Match match)
        {
            string file = match.Groups["file"].Value;
            file = file == "solver2050.js" ? "solver.js" : file == "Solver.txt" ? Path.Combine("Extensions", "solver.trex") : file;
            return FileReply(Path.Combine("TableauExtension", file));
        }

        /// <summary>GET of any other path: the file of that path in the model folder.</summary>
        object StaticFile(HttpListenerRequest request, Match match)
        {
            return FileReply(Uri.UnescapeDataString(match.Groups["path"].Value));
        }

        Reply FileReply(string relative)
        {
            string file = Path.GetFullPath(Path.Combine(modelDir, relative));
            if (!file.StartsWith(Path.GetFullPath(modelDir), StringComparison.Ordinal) || !File.Exists(file))
            {
                throw new ServiceException(HttpStatusCode.NotFound, "No file " + relative);
            }
            return new Reply { ContentType = "application/octet-stream", Body = File.ReadAllBytes(file) };
        }
    }
}
