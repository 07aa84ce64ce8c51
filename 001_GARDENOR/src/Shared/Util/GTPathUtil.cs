/*
 * Lists subdirectories without throwing. Any failure on a folder is logged and reported as a
 * GTSyncError, tagged with the syncer name, through the MvvmLight default messenger, and that
 * folder then contributes no entries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using NLog;
using Shared.Sync.Result;

namespace Shared.Util {
    public static class GTPathUtil {
        /// <summary>
        /// For AllDirectories, the list grows while it is being walked, which gives a breadth-first
        /// traversal. Each folder found is appended and searched in turn, and the loop ends when no
        /// new folders appear. The pattern filters every level, so folders beneath a non-matching
        /// folder are never reached. An unreadable folder is reported but does not stop the walk.
        /// </summary>
        internal static List<string> GetDirectoriesSafe(string syncerName, string path, string searchPattern = "*", SearchOption searchOption = SearchOption.TopDirectoryOnly) {
            if (searchOption == SearchOption.TopDirectoryOnly) return SearchDirectories(syncerName, path, searchPattern);
            var subFolders = new List<string>(GetDirectories(path, searchPattern, syncerName));
            for (var i = 0; i < subFolders.Count; i++) {
                subFolders.AddRange(GetDirectories(subFolders[i], searchPattern, syncerName));
            }

            return subFolders;
        }

        private static IEnumerable<string> GetDirectories(string path, string searchPattern, string syncerName) => SearchDirectories(syncerName, path, searchPattern);

        private static List<string> SearchDirectories(string syncerName, string path, string searchPattern) {
            try {
                return Directory.GetDirectories(path, searchPattern).ToList();
            } catch (UnauthorizedAccessException e) {
                Logger.Error("Access to folder {0} denied. Please check rights.", path);
                Logger.Debug(e);
                Messenger.Default.Send(new GTAddSyncResultMessage(new GTSyncError(syncerName, path, e)));
                return new List<string>(0);
            } catch (Exception e) {
                Logger.Error("Can not access folder {0}. Cause: {1}", path, e.Message);
                Logger.Debug(e);
                Messenger.Default.Send(new GTAddSyncResultMessage(new GTSyncError(syncerName, path, e)));
                return new List<string>(0);
            }
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
