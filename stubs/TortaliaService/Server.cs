// Replacement of the Tortalia MT service, which cannot be had here: a small HTTP server on 127.0.0.1
// that answers the REST calls of the plug-in's TortaliaMTServiceHelper from the data file beside it.
// Its "machine translation" replaces each word that the glossary of the language pair holds.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web.Script.Serialization;
using System.Xml;
using EvraDor;

namespace TortaliaService
{
    /// <summary>
    /// Loads its accounts, engines, languages, glossaries and projects from a JSON file at
    /// start-up. It then answers requests one at a time on a single background thread, holding a
    /// lock on that data. Each request must sit under the API prefix and carry a known account,
    /// either as Basic user:key or as an apikey header. A translation takes this order: create a
    /// project from an engine's language pair, create a file in it, upload XLIFF to the file,
    /// translate it, then download it. Files live only in memory, and their ids count up from the
    /// number already made. Project ids continue after the highest loaded one.
    /// </summary>
    public class Account
    {
        public string user;
        public string key;
    }

    public class Data
    {
        public List<Account> accounts = new List<Account>();
        public List<GroupItem> groups = new List<GroupItem>();
        public List<EngineItem> engines = new List<EngineItem>();
        public List<StockEngineItem> stock = new List<StockEngineItem>();
        public List<TortaliaLanguage> languages = new List<TortaliaLanguage>();
        public Dictionary<string, Dictionary<string, string>> glossaries = new Dictionary<string, Dictionary<string, string>>();
        public List<GlProject> projects = new List<GlProject>();
    }

    public class TranslationFile
    {
        public string id;
        public int project;
        public string name;
        public string status;
        [ScriptIgnore]
        public string xliff;
    }

    class HttpError : Exception
    {
        public readonly int Status;

        public HttpError(int status, string message) : base(message)
        {
            Status = status;
        }
    }

    public class Server : IDisposable
    {
        private const string Api = "/api/v2.1/";
        private readonly HttpListener listener = new HttpListener();
        private readonly JavaScriptSerializer json = new JavaScriptSerializer();
        private readonly Data data;
        private readonly Dictionary<string, TranslationFile> files = new Dictionary<string, TranslationFile>();
        private int nextProjectID;

        public Server(int port, string dataFile = null)
        {
            data = json.Deserialize<Data>(File.ReadAllText(dataFile ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json")));
            nextProjectID = data.projects.Select(p => p.id).DefaultIfEmpty(0).Max() + 1;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            new Server(port, args.Length > 1 ? args[1] : null);
            Console.WriteLine("Tortalia MT service replacement on http://127.0.0.1:" + port + "/ (Ctrl+C stops it)");
            Thread.Sleep(Timeout.Infinite);
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return; // closed
                }
                try
                {
                    lock (data)
                        Answer(context);
                }
                catch (ObjectDisposedException)
                {
                    // Mono's listener has answered this request itself, such as a POST without a length.
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            int status = 200;
            string body;
            try
            {
                string path = request.Url.AbsolutePath;
                if (!path.StartsWith(Api))
                    throw new HttpError(404, "Not found");
                if (!Authorized(request))
                    throw new HttpError(401, "Wrong credentials");
                string requestBody = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
                body = Route(request.HttpMethod, path.Substring(Api.Length).TrimEnd('/'), request.QueryString, requestBody, ref status);
            }
            catch (HttpError e)
            {
                status = e.Status;
                body = json.Serialize(new { error = e.Message });
            }
            catch (Exception e)
            {
                status = 400;
                body = json.Serialize(new { error = e.Message });
            }
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = body.StartsWith("<") ? "application/xml; charset=utf-8" : "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>
        /// Basic user:key, or an apikey header when no user name is sent.
        /// </summary>
        private bool Authorized(HttpListenerRequest request)
        {
            string authorization = request.Headers["Authorization"];
            if (authorization != null && authorization.StartsWith("Basic "))
            {
                string[] pair = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6))).Split(new[] { ':' }, 2);
                return pair.Length == 2 && data.accounts.Any(a => a.user == pair[0] && a.key == pair[1]);
            }
            string apiKey = request.Headers["apikey"];
            return !string.IsNullOrEmpty(apiKey) && data.accounts.Any(a => a.key == apiKey);
        }

        private string Route(string method, string route, NameValueCollection query, string requestBody, ref int status)
        {
            Match file = Regex.Match(route, @"^translation-files/([^/]+)(/translate|/download)?$");
            Match project = Regex.Match(route, @"^projects/(\d+)$");

            if (method == "GET" && route == "")
                return ""; // the login check
            if (method == "GET" && route == "groups")
                return json.Serialize(data.groups);
            if (method == "GET" && route == "languages")
                return json.Serialize(data.languages);
            if (method == "GET" && route == "engines" && query["groups"] != null)
                return json.Serialize(data.engines.Where(x => x.group.ToString() == query["groups"]).ToList());
            if (method == "GET" && route == "engines" && query["source"] != null && query["target"] != null)
            {
                List<object> engines = data.engines.Where(x => SamePair(x.source_language, x.target_language, query["source"], query["target"])).ToList<object>();
                engines.AddRange(data.stock.Where(x => SamePair(x.source_language, x.target_language, query["source"], query["target"])));
                return json.Serialize(engines);
            }
            if (method == "GET" && route == "projects")
                return json.Serialize(data.projects);
            if (method == "POST" && route == "projects")
                return json.Serialize(CreateProject(json.Deserialize<Dictionary<string, object>>(requestBody)));
            if (method == "DELETE" && project.Success)
            {
                if (data.projects.RemoveAll(x => x.id.ToString() == project.Groups[1].Value) == 0)
                    throw new HttpError(404, "No such project");
                return "";
            }
            if (method == "POST" && route == "translation-files")
            {
                Dictionary<string, object> fields = json.Deserialize<Dictionary<string, object>>(requestBody);
                int projectID = Convert.ToInt32(fields["project"]);
                if (!data.projects.Any(x => x.id == projectID))
                    throw new HttpError(404, "No such project");
                TranslationFile created = new TranslationFile { id = "file-" + (files.Count + 1), project = projectID, name = (string)fields["name"], status = "new" };
                files.Add(created.id, created);
                return json.Serialize(created);
            }
            if (file.Success)
            {
                TranslationFile translationFile;
                if (!files.TryGetValue(file.Groups[1].Value, out translationFile))
                    throw new HttpError(404, "No such translation file");
                string action = file.Groups[2].Value;
                if (method == "POST" && action == "")
                {
                    translationFile.xliff = requestBody;
                    translationFile.status = "uploaded";
                    status = 201;
                    return json.Serialize(translationFile);
                }
                if (method == "POST" && action == "/translate" && translationFile.xliff != null)
                {
                    GlProject owner = data.projects.FirstOrDefault(x => x.id == translationFile.project);
                    if (owner == null)
                        throw new HttpError(404, "No such project");
                    translationFile.xliff = Translate(translationFile.xliff, owner.source_language, owner.target_language);
                    translationFile.status = "translated";
                    return json.Serialize(translationFile);
                }
                if (method == "GET" && action == "")
                    return json.Serialize(translationFile);
                if (method == "GET" && action == "/download" && translationFile.status == "translated")
                    return translationFile.xliff;
            }
            throw new HttpError(404, "Not found");
        }

        /// <summary>
        /// The project takes the language pair of its engine, which must be known and ready.
        /// </summary>
        private GlProject CreateProject(Dictionary<string, object> fields)
        {
            string source = (string)fields["source-language"];
            string target = (string)fields["target-language"];
            GlProject created = new GlProject
            {
                id = nextProjectID,
                name = (string)fields["name"],
                group = Convert.ToInt32(fields["group"]),
                status = "new",
                created_at = DateTime.Now
            };
            if (fields["engine"] as string == "stock")
            {
                StockEngineItem stock = data.stock.FirstOrDefault(x => SamePair(x.source_language, x.target_language, source, target));
                if (stock == null)
                    throw new HttpError(422, "No stock engine for " + source + " > " + target);
                created.source_language = stock.source_language;
                created.target_language = stock.target_language;
            }
            else
            {
                EngineItem engine = data.engines.FirstOrDefault(x => x.id.ToString() == fields["engine"].ToString());
                if (engine == null || !engine.ready)
                    throw new HttpError(422, "Engine " + fields["engine"] + " is unknown or not ready");
                created.source_language = engine.source_language;
                created.target_language = engine.target_language;
            }
            nextProjectID++;
            data.projects.Add(created);
            return created;
        }

        /// <summary>
        /// Fills each trans-unit's target with its source, whose words the glossary of the base
        /// language pair replaces; inline tags are copied unchanged.
        /// </summary>
        private string Translate(string xliff, string source, string target)
        {
            Dictionary<string, string> glossary;
            data.glossaries.TryGetValue(BaseLanguage(source) + ">" + BaseLanguage(target), out glossary);
            glossary = new Dictionary<string, string>(glossary ?? new Dictionary<string, string>(), StringComparer.OrdinalIgnoreCase);

            XmlDocument doc = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
            doc.LoadXml(xliff);
            foreach (XmlElement unit in doc.SelectNodes("//*[local-name()='trans-unit']"))
            {
                XmlNode sourceNode = unit.SelectSingleNode("*[local-name()='source']");
                XmlElement targetNode = (XmlElement)unit.SelectSingleNode("*[local-name()='target']")
                    ?? (XmlElement)unit.AppendChild(doc.CreateElement("target", unit.NamespaceURI));
                targetNode.IsEmpty = true;
                foreach (XmlNode node in sourceNode.ChildNodes)
                {
                    XmlNode copy = node.CloneNode(true);
                    if (copy is XmlText)
                        copy.Value = Regex.Replace(copy.Value, @"\p{L}+", m => glossary.ContainsKey(m.Value) ? glossary[m.Value] : m.Value);
                    targetNode.AppendChild(copy);
                }
                targetNode.SetAttribute("state", "translated");
            }
            return doc.OuterXml;
        }

        private static bool SamePair(string source, string target, string wantedSource, string wantedTarget)
        {
            return string.Equals(source, wantedSource, StringComparison.OrdinalIgnoreCase) && string.Equals(target, wantedTarget, StringComparison.OrdinalIgnoreCase);
        }

        private static string BaseLanguage(string code)
        {
            return (code ?? "").Split('-')[0].ToLowerInvariant();
        }
    }
}
