/*
 * Keeps the server registry file .srv_mgr_db3.fldx under WF_ROOT\.ssappd\ServerMgr in step with
 * the project's configured server. OnDo reads the existing file into the _servers queue and puts
 * the stored active server into a Velocity context, finds the configured server by name and then
 * by URL, and adds or updates it through ModifyServer. SetAutoActive decides whether the
 * configured server becomes the active one. The embedded db3.vm template is then rendered over the
 * file, and SUT_WCSRVNAME is set to the active server name. _servers is instance state, rebuilt at
 * the start of each OnDo, and ReadFile, ModifyServer and SetAutoActive all depend on it being set
 * first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using GARDENOR.Shared.DApp.Creo;
using GARDENOR.Shared.DB.DTO;
using Shared.DApp.Generic;
using Shared.Enums.SUT;
using Shared.Extensions;
using NLog;
using NVelocity;
using NVelocity.App;
using NVelocity.Context;
using Shared.Util;

namespace GARDENOR.Core.DApp.Creo.ConfigTasks
{
    internal class GTWindchillTask : GTGenericCreoTask
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private const string ServerActiveName = "serverActiveName";
        private const string Location = "location";
        private const string IsOnline = "is_online";
        private const string XPathName = "name";
        private const string Context = "context";
        private const string Workspace = "workspace";
        private const string ContextType = "context_type";
        private const string IsAvailable = "is_available";
        private const string ProType = "pro_type";
        private const string WsAvalOffline = "ws_aval_offline";
        private const string WsLocked = "ws_locked";
        private const string ServerVersion = "server_version";
        private const string HasLicense = "has_license";
        private const string AuxiliaryServer = "auxiliary_server";

        /// <summary>
        /// Each entry maps the element-name constants to text values; the queue holds the servers
        /// read from the file plus any added one and is passed to the template as "servers".
        /// </summary>
        private Queue<Dictionary<string, string>> _servers;
 
        
         public override void OnDo(
            IGTBasicProject<GTCreoProjectDto, GTTblSystemEnvDto, GTCreoLicenseContext> prj, GTCreoApp app)
        {
            try
            {
                Logger.Info("{0}", new string('-', 68));
                // The task runs only when search mode is Yes and the app is not in the Admin
                // state.
                if ( prj.Prj.TbxSearchMode != Api.Enums.SUT.GTTbxSearchMode.Yes || GTGlobals.AppStatus.Contains(global::Shared.AppStatus.GTAppStates.Admin))
                {
                    Logger.Info("Windchill not activated. Skipping");
                    return;
                }
                if(prj.Prj.SutWcSrvName.IsEmpty())
                {
                    Logger.Info("Server name is empty. Skipping.");
                    return;
                }
                
                _servers = new Queue<Dictionary<string, string>>();
                
                var context = new VelocityContext();
                var wfRoot = app.ResolveSetting(prj.Prj.PtcWfRoot);
                Logger.Info("WF_ROOT {0}", wfRoot);
                var pathWfServer = Path.Combine(wfRoot, ".ssappd", "ServerMgr");
                var wfFile = Path.Combine(pathWfServer, ".srv_mgr_db3.fldx");
                Logger.Info("wf file {0}", wfFile);
                // With no existing file, _servers stays empty and serverActiveName is absent from
                // the context until ModifyServer or SetAutoActive puts one.
                if (File.Exists(wfFile))
                    ReadFile(context, wfFile);
                Logger.Info("Found {0} servers", _servers.Count);
                if(prj.Prj.SutAutoReg != GTYesNo.Yes)
                {
                    Logger.Info("Auto registry is No. Checking activation only");
                    // With auto registry off, the file is only rewritten when the configured
                    // server can be activated here.
                    if(!SetAutoActive(prj, context)) return;
                }

                // A name match wins over a URL match, and an empty dictionary signals "not found".
                // A match is the same dictionary object held in the queue, so the edits
                // ModifyServer makes change the queued entry directly.
                var found = _servers.FirstOrDefault(x => x[XPathName] == prj.Prj.SutWcSrvName) ?? _servers.FirstOrDefault(x => x[Location] == prj.Prj.SutWcSrvUrl) ?? new Dictionary<string, string>();
                context.Put("servers", _servers);

                context.Put("hostname", Environment.MachineName);
                
                context.Put("user", Environment.UserName);
                context.Put("machinetype", Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER"));

                ModifyServer(prj, app, context, found);
                try
                {
                    // context.Get returns null when no active name was ever put, so ToString
                    // throws and the catch uses the configured name. Because ReadFile always puts
                    // a value, possibly "", this fallback is reached only when the file did not
                    // exist.
                    app.SetEnvSetting("SUT_WCSRVNAME", context.Get(ServerActiveName).ToString());
                    Logger.Info("Adding server to environment {0}", context.Get(ServerActiveName));
                }
                catch 
                {
                    app.SetEnvSetting("SUT_WCSRVNAME", prj.Prj.SutWcSrvName);
                    Logger.Info("Adding server to environment {0}", prj.Prj.SutWcSrvName);
                }
                // The count is taken after ModifyServer, so it includes a newly enqueued server.
                context.Put("serverCount", _servers.Count);
                Logger.Info("Server Count {0}", _servers.Count);

                if (!GTFileUtil.DirectoryExists(pathWfServer))
                    Directory.CreateDirectory(pathWfServer);
                Logger.Info("Writing db File {0}", wfFile);
                
                
                var velocity = new VelocityEngine();
                velocity.Init();

                // The template is evaluated against the keys put into the context above (servers,
                // serverActiveName, hostname, user, machinetype, serverCount).
                using (var writer = new StreamWriter(wfFile))
                {
                    using (var read = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("GARDENOR.Resources.db3.vm") ?? throw new InvalidOperationException()))
                    {
                        velocity.Evaluate(context, writer, null, read);
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are logged by message only and not rethrown, so the task chain continues.
                Logger.Error("Error while processing windchill settings {0}", e.Message);
            }
            finally {
                Logger.Info("Windchill finished");
                Logger.Info("");
            }
        }

        /// <summary>
        /// Only Yes maps to "1"; every other value, including No, maps to "0".
        /// </summary>
        private static string ConvertToString(GTYesNo param)
        {
            return param == GTYesNo.Yes ? "1" : "0";
        }

        /// <summary>
        /// Builds one server entry from an item node; any missing child element becomes "". The
        /// name is escaped again because InnerText decodes the entities ReadFile inserted, so
        /// "&amp;lt;srv&amp;gt;" reads back as "&lt;srv&gt;" and is stored as
        /// "&amp;lt;srv&amp;gt;".
        /// </summary>
        private static Dictionary<string, string> CreateServer(XmlNode node)
        {
            Logger.Info("Found server {0}",
                node.SelectSingleNode(XPathName)?.InnerText ?? "");
            return new Dictionary<string, string>
            {
                { XPathName, node.SelectSingleNode(XPathName)?.InnerText.Replace("<","&lt;").Replace(">","&gt;") ?? "" },
                { IsOnline, ReadInnerText(node.SelectSingleNode(IsOnline)) },
                { Context, ReadInnerText(node.SelectSingleNode(Context)) },
                { Location, ReadInnerText(node.SelectSingleNode(Location)) },
                { Workspace, ReadInnerText(node.SelectSingleNode(Workspace)) },
                { ContextType, ReadInnerText(node.SelectSingleNode(ContextType)) },
                { ProType, ReadInnerText(node.SelectSingleNode(ProType)) },
                { WsAvalOffline, ReadInnerText(node.SelectSingleNode(WsAvalOffline)) },
                { WsLocked, ReadInnerText(node.SelectSingleNode(WsLocked)) },
                { ServerVersion, ReadInnerText(node.SelectSingleNode(ServerVersion)) },
                { HasLicense, ReadInnerText(node.SelectSingleNode(HasLicense)) },
                { IsAvailable, ReadInnerText(node.SelectSingleNode(IsAvailable)) },
                { AuxiliaryServer, ReadInnerText(node.SelectSingleNode(AuxiliaryServer)) }
            };
        }

        /// <summary>
        /// An empty srv means no match: a new entry is built from the project settings and
        /// enqueued, without the pro_type, version, license and auxiliary keys. Otherwise the
        /// existing entry is updated in place.
        /// </summary>
        private void ModifyServer(IGTBasicProject<GTCreoProjectDto, GTTblSystemEnvDto, GTCreoLicenseContext> prj, GTCreoApp app,
            VelocityContext context,
            Dictionary<string, string> srv)
        {
            if (srv.Count == 0)
            {
                Logger.Info("Adding server");
                srv.Add(XPathName, prj.Prj.SutWcSrvName);
                srv.Add(IsOnline, ConvertToString(prj.Prj.SutWcSetOnline));
                srv.Add(Context, app.ResolveSetting(prj.Prj.SutWcContext));
                srv.Add(Location, prj.Prj.SutWcSrvUrl);
                srv.Add(Workspace, app.ResolveSetting(prj.Prj.SutWcWs));
                srv.Add(ContextType, ((int) prj.Prj.SutWcContextType).ToString());
                srv.Add(IsAvailable, ConvertToString(prj.Prj.SutWcSetOnline));

                _servers.Enqueue(srv);

                // A newly added server is made active only when auto registry is Yes.
                if ( prj.Prj.SutAutoReg != GTYesNo.Yes)
                    return;

                Logger.Info("Set configured server {0} as active", prj.Prj.SutWcSrvName);
                context.Put(ServerActiveName, prj.Prj.SutWcSrvName);
            }
            else
            {
                Logger.Info("Adding server");
                // The stored name is replaced only when auto rename is Yes, and that happens
                // before SetAutoActive, so its name lookup then matches this entry.
                if (prj.Prj.SutAutoRen == GTYesNo.Yes)
                    srv[XPathName] = prj.Prj.SutWcSrvName;
                if (prj.Prj.SutWcSetOnline == GTYesNo.Yes)
                    srv[IsAvailable] = ConvertToString(prj.Prj.SutWcSetOnline);
                srv[IsOnline] = ConvertToString(prj.Prj.SutWcSetOnline);
                // Existing context, workspace and context type values are kept; the project
                // settings only fill values that are empty.
                srv[Context] = srv[Context].IsEmpty() ? app.ResolveSetting(prj.Prj.SutWcContext) : srv[Context];
                srv[Workspace] = srv[Workspace].IsEmpty() ? app.ResolveSetting(prj.Prj.SutWcWs) : srv[Workspace];
                srv[ContextType] = srv[ContextType].IsEmpty()
                    ? ((int) prj.Prj.SutWcContextType).ToString()
                    : srv[ContextType];
                srv[IsAvailable] = ConvertToString(prj.Prj.SutWcSetOnline);
                // The URL is overwritten only when a non-empty one is configured.
                srv[Location] = prj.Prj.SutWcSrvUrl.IsEmpty() ? srv[Location] : prj.Prj.SutWcSrvUrl;
                // The return value is ignored here; the active server changes only if set-online
                // is Yes and the entry is found.
                SetAutoActive(prj, context);
            }
        }

        /// <summary>
        /// The file is parsed as XML after "&lt;name&gt;&lt;" and "&gt;&lt;/name&gt;" are
        /// rewritten, so a bracketed name such as "&lt;name&gt;&lt;main&gt;&lt;/name&gt;" parses as
        /// the text "&lt;main&gt;". Malformed XML throws into OnDo's catch before anything is
        /// written.
        /// </summary>
        private void ReadFile(IContext context, string file)
        {
            Logger.Info("Reading old wf file");
            XmlDocument doc = new XmlDocument();
            var temp = File.ReadAllText(file).Replace("<name><","<name>&lt;").Replace("></name>","&gt;</name>");
            doc.LoadXml(temp);
            // serverActiveName is always put here, as "" when there is no active_server element.
            context.Put(ServerActiveName, doc.SelectSingleNode("//active_server")?.InnerText ?? "");
            Logger.Info("Active server {0}",
                doc.SelectSingleNode("//active_server")?.InnerText ?? "");
            var xmlNodeList = doc.SelectNodes("//item");
            if (xmlNodeList == null)
                return;
            foreach (var servdict in xmlNodeList.Cast<XmlNode>().Select(node => CreateServer(node)))
            {
                _servers.Enqueue(servdict);
            }
        }

        private static string ReadInnerText(XmlNode xmlNode)
        {
            return xmlNode?.InnerText ?? "";
        }
        
        /// <summary>
        /// Returns true only when set-online is Yes and the configured server is in _servers by
        /// name or by URL, and in that case it makes that server active.
        /// </summary>
        private bool SetAutoActive(IGTBasicProject<GTCreoProjectDto, GTTblSystemEnvDto, GTCreoLicenseContext> prj, IContext context)
        {
            if (prj.Prj.SutWcSetOnline != GTYesNo.Yes) return false;
            
            // With an empty list and auto registry on, the configured name is made active here,
            // although the method still returns false because the lookup below finds nothing.
            if (  _servers.Count == 0  && prj.Prj.SutAutoReg == GTYesNo.Yes )
            {
                Logger.Info("Set configured server {0} as active", prj.Prj.SutWcSrvName);
                context.Put(ServerActiveName, prj.Prj.SutWcSrvName);
            }

            var found = _servers.FirstOrDefault(x => x[XPathName] == prj.Prj.SutWcSrvName) ?? _servers.FirstOrDefault(x => x[Location] == prj.Prj.SutWcSrvUrl) ?? new Dictionary<string, string>();

            //server found
            if (found.Count > 1)
            {
                Logger.Info("Set configured server {0} as active", prj.Prj.SutWcSrvName);
                context.Put(ServerActiveName, prj.Prj.SutWcSrvName);
                return true;
            }

            Logger.Info("Server {0} not found. Active server will not be changed.", prj.Prj.SutWcSrvName);
            return false;

        }
    }
}
