/*
 * Manages the main sync server and its satellite servers. FetchData loads MainServer by id 1 and
 * all but the lowest-IntId server as satellites. It must run before UpdateSatellites, which needs
 * MainServer's path or REST base. UpdateSatellites asks the main server's status endpoint for its
 * satellites, deletes stored ones it no longer reports, and adds or updates the rest.
 * DisableSatServer mirrors a flag in system environment 1 and writes it through on every set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using GARDENOR.Shared.DB;
using NLog;
using Newtonsoft.Json;
using Shared.Extensions;
using Shared.ViewModel;

namespace GARDENOR.ViewModel
{
public class GTSyncServerResourceViewModel : GTBindableBaseNoValidation
    {
        private bool _disableSatServer;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public bool DisableSatServer
        {
            get =>_disableSatServer;
            set
            {
                SetProperty(ref _disableSatServer, value);
                // Every assignment, including the one in FetchData, saves system environment 1 and
                // then resets the cached GTGlobals environments. The discard only evaluates
                // GTGlobals.SystemEnv again after the reset.
                var systemEnv = GTDataBase.GetInstance().GetSystemEnv(1L);
                systemEnv.DisableSatServer = value;
                GTDataBase.GetInstance().SaveSystemEnv(systemEnv); 
                GTGlobals.ResetSystemEnvs();
                _ = GTGlobals.SystemEnv;
            }
        }

        public ObservableCollection<global::Shared.DB.DTO.GTSyncServerDto> SatelliteServer { get; set; } = new ObservableCollection<global::Shared.DB.DTO.GTSyncServerDto>();
        private global::Shared.DB.DTO.GTSyncServerDto _mainServer;
        public global::Shared.DB.DTO.GTSyncServerDto MainServer
        {
            get => _mainServer;
            set => SetProperty(ref _mainServer, value);
        }

        public void FetchData()
        {
            var syncServers = GTDataBase.GetInstance().GetSyncServers().OrderBy(x=>x.IntId).ToList();
            MainServer = GTDataBase.GetInstance().GetSyncServer(1L);
            SatelliteServer.Clear();
            // The server with the lowest IntId is skipped here, while MainServer is read
            // separately by id 1.
            foreach (var item in syncServers.Skip(1))
            {
                SatelliteServer.Add(item);
            }

            // Goes through the setter, so loading also writes the current flag back to the
            // database.
            DisableSatServer = GTGlobals.SystemEnv.DisableSatServer;
        }

        public void UpdateSatellites()
        {
            if (MainServer?.TxtPath == null) return;
            var server = MainServer.RestBase;
            if (server.IsEmpty())
                server = "http://" + MainServer.TxtPath.Split(new char[]{'\\'}, StringSplitOptions.RemoveEmptyEntries)[0] + ":8092";
            var url = server + "/api/status/satInfo";

            var json = GetJson(url);
            // An empty reply, which GetJson also returns on any error, leaves the satellites
            // untouched.
            if (json.IsEmpty()) return;
            // The body must be a JSON array of string-to-string objects; name, displayname and
            // share are the keys read.
            var satServerList = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(json);
            var activeServers = new List<string>();
            if (satServerList == null) return;
            activeServers.AddRange(satServerList.Select(x => x["name"]));
            // Satellites the main server no longer reports are removed here and in the database.
            // This match is case-insensitive.
            var toRemove = SatelliteServer.Where(x => !activeServers.Contains(x.TxtServername, StringComparer.OrdinalIgnoreCase)).ToList();
            foreach (var dto in toRemove)
            {
                SatelliteServer.Remove(dto);
                GTDataBase.GetInstance().DeleteSyncServer(dto.IntId);
            }

            // Runs after the removal, so each reported satellite is either updated or created.
            foreach (var satServer in satServerList)
            {
                CreateSatServer(satServer);
            }
        }

        /// <summary>
        /// Matches by name ignoring case. When First finds no match it throws, and the catch
        /// creates, adds and saves a new non-main server, storing a null share as an empty path.
        /// </summary>
        private void CreateSatServer(IReadOnlyDictionary<string, string> satServer)
        {
            try
            {
                var first = SatelliteServer.First(x => string.Equals(x.TxtServername, satServer["name"], StringComparison.OrdinalIgnoreCase));
                first.DisplayName = satServer["displayname"];
                GTDataBase.GetInstance().SaveSyncServer(first);
            }
            catch 
            {
                var syncServerDto = new global::Shared.DB.DTO.GTSyncServerDto
                {
                    IsMain = false,
                    DisplayName = satServer["displayname"],
                    TxtServername = satServer["name"],
                    TxtPath = satServer["share"] ?? ""
                };
                SatelliteServer.Add(syncServerDto);
                GTDataBase.GetInstance().SaveSyncServer(syncServerDto);
            }
        }

        /// <summary>
        /// Reads the whole body of a GET request to url. Any exception is logged at debug level and
        /// yields an empty string, as does a null stream, and the response is closed in every case.
        /// </summary>
        private static string GetJson(string url)
        {
            WebResponse response = null;
            try
            {
                var myRequest = WebRequest.Create(url);
                response = myRequest.GetResponse();
                using (var stream = response.GetResponseStream())
                {
                    if (stream == null) return string.Empty;
                    var sr = new StreamReader(stream);
                    var content = sr.ReadToEnd();
                    return content; 
                }
            }
            catch (Exception e)
            {
                Logger.Debug(e);
                return string.Empty;
            }
            finally
            {
                response?.Close();
            }
        }
    }
} 
