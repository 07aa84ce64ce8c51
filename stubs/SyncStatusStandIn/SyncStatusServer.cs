// Stand-in for the status service of GARDENOR's main sync server (<main server>:8092), which
// cannot be had here. It serves only the call the Configurator makes: GET /api/status/satInfo,
// answered with the JSON list of the satellite servers it was given at its start, each with its
// name, displayname and share.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace SyncStatusStandIn
{
    /// <summary>
    /// A satellite is given as name, display name and share; it is listed under the keys the
    /// Configurator reads.
    /// </summary>
    public sealed class SyncStatusServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string satellites;

        public SyncStatusServer(int port, IEnumerable<string[]> satellites)
        {
            this.satellites = JsonConvert.SerializeObject(satellites.Select(x => new Dictionary<string, string>
            {
                ["name"] = x[0], ["displayname"] = x[1], ["share"] = x[2]
            }));
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/api/status/");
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

                var found = context.Request.HttpMethod == "GET" && context.Request.Url.AbsolutePath == "/api/status/satInfo";
                var body = Encoding.UTF8.GetBytes(found ? satellites : "not found");
                context.Response.StatusCode = found ? 200 : 404;
                context.Response.ContentType = found ? "application/json" : "text/plain";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }
    }
}
