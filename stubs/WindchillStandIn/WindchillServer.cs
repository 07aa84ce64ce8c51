// Stand-in for a Windchill PLM server, which cannot be had here. It serves only the calls that the
// DataImporter makes, each answer computed from a folder of object files and the request:
// Basic authentication, the CSRF nonce with its session cookie, the WebAPI ZIP of all objects, the
// saved searches and their results, the REST object query with $top, and the 2D thumbnail of the
// visualization service.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace WindchillStandIn
{
    /// <summary>
    /// Objects are the *.json files (one JSON object of attributes each) in the folder and its
    /// subfolders, ids OR:wt.part.WTPart:1, 2, ... in the order of their paths. A subfolder is the
    /// saved search of its name, and its objects are that search's results. name.png beside
    /// name.json is the object's thumbnail; the file's last write time is its modify stamp.
    /// </summary>
    public sealed class WindchillServer : IDisposable
    {
        private const string Root = "/Windchill";
        private const string NonceKey = "CSRF_NONCE";
        private const string SearchId = "OR:wt.query.SavedQuery:";
        private readonly HttpListener listener = new HttpListener();
        private readonly string folder;
        private readonly string credentials;

        /// <summary>Nonce handed out per session, keyed by the JSESSIONID cookie.</summary>
        private readonly Dictionary<string, string> nonces = new Dictionary<string, string>();

        public WindchillServer(int port, string folder, string user, string password)
        {
            this.folder = folder;
            credentials = user + ":" + password;
            listener.Prefixes.Add("http://127.0.0.1:" + port + Root + "/");
        }

        public void Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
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
                    return;
                }

                try
                {
                    Answer(context.Request, context.Response);
                }
                catch (Exception e)
                {
                    Reply(context.Response, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message));
                }
            }
        }

        private void Answer(HttpListenerRequest request, HttpListenerResponse response)
        {
            string body = new StreamReader(request.InputStream).ReadToEnd();
            string authorization = request.Headers["Authorization"] ?? "";
            if (!authorization.StartsWith("Basic ") || Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6))) != credentials)
            {
                response.AddHeader("WWW-Authenticate", "Basic realm=\"Windchill\"");
                Reply(response, 401, "text/plain", Encoding.UTF8.GetBytes("Login required"));
                return;
            }

            string path = Uri.UnescapeDataString(request.Url.AbsolutePath).Substring(Root.Length);
            string[] select = (request.QueryString["$select"] ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            List<WcObject> objects = Objects();
            const string searches = "/servlet/rest/search/saved-searches";
            const string visualization = "/servlet/rest/visualization/objects/";

            if (path == "/servlet/rest/security/csrf")
            {
                string session = Guid.NewGuid().ToString("N");
                nonces[session] = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
                response.AddHeader("Set-Cookie", "JSESSIONID=" + session + "; Path=" + Root);
                ReplyItems(response, new[] { new JObject { ["attributes"] = new JObject { ["nonce"] = nonces[session], ["nonce_key"] = NonceKey } } });
            }
            else if (path == "/wtcore/jsp/solrino/GET.jsp" && request.QueryString["action"] == "GetAllObjectsZipped")
            {
                using (MemoryStream memory = new MemoryStream())
                {
                    using (ZipArchive zip = new ZipArchive(memory, ZipArchiveMode.Create, true))
                    using (StreamWriter writer = new StreamWriter(zip.CreateEntry("objects.json").Open()))
                    {
                        JArray all = new JArray(objects.Select(o => o.Attributes));
                        writer.Write(new JObject { ["objects"] = new JObject { ["object"] = all } }.ToString());
                    }
                    Reply(response, 200, "application/zip", memory.ToArray());
                }
            }
            else if (path == searches && request.HttpMethod == "GET")
            {
                ReplyItems(response, Searches().Select((name, i) => Item(SearchId + (i + 1), new JObject { ["name"] = name }, select)));
            }
            else if (path.StartsWith(searches + "/") && path.EndsWith("/results") && request.HttpMethod == "POST")
            {
                string id = path.Substring(searches.Length + 1, path.Length - searches.Length - 1 - "/results".Length);
                Cookie session = request.Cookies["JSESSIONID"];
                string nonce;
                if (session == null || !nonces.TryGetValue(session.Value, out nonce) || request.Headers[NonceKey] != nonce)
                {
                    Reply(response, 403, "text/plain", Encoding.UTF8.GetBytes("CSRF nonce or session missing"));
                    return;
                }

                List<string> names = Searches();
                int number;
                if (!id.StartsWith(SearchId) || !int.TryParse(id.Substring(SearchId.Length), out number) || number < 1 || number > names.Count)
                {
                    Reply(response, 404, "text/plain", Encoding.UTF8.GetBytes("No saved search " + id));
                    return;
                }

                string searchFolder = Path.Combine(folder, names[number - 1]) + Path.DirectorySeparatorChar;
                int maxResults = (int?)JObject.Parse(body)["maxResults"] ?? int.MaxValue;
                ReplyItems(response, objects.Where(o => o.File.StartsWith(searchFolder)).Take(maxResults).Select(o => Item(o.Id, o.Attributes, select)));
            }
            else if (path == "/servlet/rest/objects")
            {
                int top = int.Parse(request.QueryString["$top"] ?? "0");
                IEnumerable<WcObject> newestFirst = objects.OrderByDescending(o => o.Stamp);
                ReplyItems(response, (top > 0 ? newestFirst.Take(top) : newestFirst).Select(o => Item(o.Id, o.Attributes, select,
                    new JProperty("thePersistInfo.modifyStamp", o.Stamp.ToString("yyyy-MM-ddTHH:mm:ssZ")))));
            }
            else if (path.StartsWith(visualization) && objects.Any(o => o.Id == path.Substring(visualization.Length)))
            {
                string png = Path.ChangeExtension(objects.First(o => o.Id == path.Substring(visualization.Length)).File, ".png");
                JArray representations = new JArray();
                if (File.Exists(png))
                {
                    representations.Add(new JObject { ["attributes"] = new JObject { ["twodthumbnail"] = Convert.ToBase64String(File.ReadAllBytes(png)) } });
                }
                ReplyJson(response, new JObject { ["attributes"] = new JObject { ["representations"] = representations } });
            }
            else
            {
                Reply(response, 404, "text/plain", Encoding.UTF8.GetBytes("Not served: " + request.HttpMethod + " " + request.Url.PathAndQuery));
            }
        }

        /// <summary>Every object file with its id, attributes and modify stamp, in path order.</summary>
        private List<WcObject> Objects()
        {
            return Directory.GetFiles(folder, "*.json", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
                .Select((file, i) => new WcObject
                {
                    Id = "OR:wt.part.WTPart:" + (i + 1),
                    File = file,
                    Stamp = File.GetLastWriteTimeUtc(file),
                    Attributes = JObject.Parse(File.ReadAllText(file)),
                }).ToList();
        }

        /// <summary>The saved searches: the names of the subfolders, in order.</summary>
        private List<string> Searches()
        {
            return Directory.GetDirectories(folder).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToList();
        }

        /// <summary>One REST item; with a $select list only the attributes named in it are kept.</summary>
        private static JObject Item(string id, JObject attributes, string[] select, params JProperty[] extra)
        {
            JObject kept = new JObject(attributes.Properties().Where(p => select.Length == 0 || select.Contains(p.Name)).Select(p => new JProperty(p)));
            foreach (JProperty property in extra.Where(p => select.Length == 0 || select.Contains(p.Name)))
            {
                kept.Add(property);
            }
            return new JObject { ["id"] = id, ["attributes"] = kept };
        }

        private static void ReplyItems(HttpListenerResponse response, IEnumerable<JObject> items)
        {
            ReplyJson(response, new JObject { ["items"] = new JArray(items) });
        }

        private static void ReplyJson(HttpListenerResponse response, JObject json)
        {
            Reply(response, 200, "application/json", Encoding.UTF8.GetBytes(json.ToString()));
        }

        private static void Reply(HttpListenerResponse response, int status, string contentType, byte[] content)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = content.Length;
            response.OutputStream.Write(content, 0, content.Length);
            response.Close();
        }

        private sealed class WcObject
        {
            public string Id;
            public string File;
            public DateTime Stamp;
            public JObject Attributes;
        }
    }
}
