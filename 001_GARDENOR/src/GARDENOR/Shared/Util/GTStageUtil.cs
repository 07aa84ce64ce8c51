/*
 * Builds the per-user application data folder, creating it on demand, with the system name as a
 * path segment so each system keeps its own folder.
 */
using System;
using System.IO;
using Shared.AppStatus;
using Shared.Util;
using NLog;

namespace GARDENOR.Shared.Util
{
    internal static class GTStageUtil
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Returns the folder GARDENOR/&lt;system&gt; under AppData and creates it if needed. With
        /// appendModeFolder, a Configurator or Starter subfolder is added.
        /// </summary>
        internal static string GetUserAppFolderWithStage(bool appendModeFolder = false)
        {
            var appDataPath = GTAppUtil.GetAppData();
            //-- get stage/system
            var systemName = GTAppUtil.GetAppSystem();
            // Both fallbacks keep the path well formed, and each one logs a warning. A missing
            // AppData folder is replaced by the user home, and a missing system name by "unknown".
            if (appDataPath == null)
            {
                appDataPath = GTAppUtil.GetUserHome();
                Logger.Warn("Can not detect APPDATA folder, falling back to UserHome {0}", appDataPath);
            }

            if (systemName == null)
            {
                systemName = "unknown";
                Logger.Warn("Can not detect environment name fall back to unknown");
            }

            //-- infix with stage
            if (!appendModeFolder)
            {
                var folder = Path.Combine(appDataPath, "GALRORA", "GENIUS_TOOLS", "GARDENOR", systemName);
                if (!GTFileUtil.DirectoryExists(folder))
                    Directory.CreateDirectory(folder);

                return folder;
            }

            //-- get either admin or user folder
            var infix = GTGlobals.AppStatus.Contains(GTAppStates.Admin) ? "Configurator" : "Starter";
            // The Admin app state selects the Configurator subfolder, and any other status selects
            // Starter, so the two modes get separate folders. The DirectoryExists check skips
            // creating a folder that is already there.
            var ret = Path.Combine(appDataPath, "GALRORA", "GENIUS_TOOLS", "GARDENOR", systemName, infix);
            if (!GTFileUtil.DirectoryExists(ret))
                Directory.CreateDirectory(ret);

            return ret;
        }
    }
}
