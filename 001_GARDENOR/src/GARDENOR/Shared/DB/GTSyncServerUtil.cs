/*
 * Picks the sync servers a client should use and records the preferred one as last used.
 * GetCurrentSyncServerList reads the configured servers from the database under a one-slot
 * semaphore and narrows them to the server with id 1 when satellites are disabled. Depending on
 * how many remain, it marks the single server as main, stores a blank main server, or asks
 * FindBestServer to drop unusable servers and rank the rest by ping. The first server of the
 * returned list, or the blank one when none are configured, goes to
 * GardenorConfig.SaveLastSyncServer; nothing is saved when FindBestServer keeps none.
 */
using GARDENOR.Shared.DB.DTO;
using NLog;
using Shared;
using Shared.DB.DTO;
using Shared.Extensions;
using Shared.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Castle.Core.Internal;

namespace GARDENOR.Shared.DB
{
    public static class GTSyncServerUtil
    {
        public static List<GTSyncServerDto> GetCurrentSyncServerList()
        {
            // The semaphore has one slot and is not reentrant, so concurrent callers wait here,
            // including while FindBestServer pings hosts. The finally block releases it even when
            // a query throws.
            Semaphore.Wait(); // Just to avoid errors in databse context!
            try
            {
                var syncServer = GTDataBase.GetInstance().GetSyncServers();
                if (GTGlobals.SystemEnv.DisableSatServer)
                {
                    Logger.Info("Satellite servers are disabled. Using only Main server");
                    syncServer = syncServer.Where(x => x.IntId == 1).ToList();
                }

                foreach (var server in syncServer)
                {
                    var type = server.IsMain ? "Main" : "Satellite";
                    Logger.Debug("Configured Server " + server.DisplayName + ", Type " + type);
                }

                switch (syncServer.Count)
                {
                    // A lone server skips the path check and the ping and is forced to be main.
                    case 1:
                        syncServer[0].IsMain = true;
                        SaveToLastUsed(syncServer[0]);
                        return syncServer;

                    // With no servers configured, a new main server DTO with default values is
                    // saved as last used, yet the empty list is returned.
                    case 0:
                        var mainSyncServer = new GTSyncServerDto { IsMain = true };
                        SaveToLastUsed(mainSyncServer);
                        return syncServer;

                    default:
                        {
                            var servers = FindBestServer(syncServer);
                            if (!servers.IsNullOrEmpty()) SaveToLastUsed(servers.First());
                            Logger.Debug("Server Ranking:");
                            var i = 1;
                            foreach (var server in servers)
                            {
                                Logger.Info($"{i}. {server.DisplayName}, Ping {server.Ping}");
                                i++;
                            }
                            return servers;
                        }
                }
            }
            finally
            {
                Semaphore.Release();
            }
        }

        /// <summary>
        /// Unlike GetCurrentSyncServerList, this call does not take the semaphore.
        /// </summary>
        public static GTSyncServerDto GetSyncServer(long id)
        {
            return GTDataBase.GetInstance().GetSyncServer(id);
        }

        /// <summary>
        /// The filters run lazily as the loop pulls each server, so each server is checked and then
        /// pinged before the next one is examined. A satellite survives only if the folder named by
        /// GTAppUtil.GetAppSystem() exists under its path, and any exception during that check
        /// drops it. The result is ordered by ascending Ping, lowest first.
        /// </summary>
        private static List<GTSyncServerDto> FindBestServer(IEnumerable<GTSyncServerDto> allServers)
        {
            var servers = new List<GTSyncServerDto>();

            foreach (var syncServer in allServers
                .Where(srv =>
                {
                    if (srv.TxtPath.IsEmpty()) { Logger.Debug("No path given for server {0}", srv.DisplayName); return false; }
                    return true;
                })
                .Where(srv =>
                {
                    if (srv.IsMain) { return true; }

                    try
                    {
                        var serverDirExists = GTFileUtil.NetworkDirectoryExists(Path.Combine(srv.TxtPath, GTAppUtil.GetAppSystem()));
                        Logger.Debug(serverDirExists ? "Environment exists on server " + srv.DisplayName : "Environment does not exist on server " + srv.DisplayName);
                        return serverDirExists;
                    }
                    catch (Exception e)
                    {
                        Logger.Debug(e);
                        return false;
                    }
                }))
            {
                syncServer.PingHost();
                servers.Add(syncServer);
            }

            var pingedAndSortedServers = servers.OrderBy(x => x.Ping).ToList();

            return pingedAndSortedServers;
        }

        private static void SaveToLastUsed(GTSyncServerDto syncServer)
        {
            GTGlobals.GardenorConfig.SaveLastSyncServer(syncServer);
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private static readonly SemaphoreSlim Semaphore = new SemaphoreSlim(1);
    }
}
