/*
 * Syncs a datalib folder that sits next to the source and destination roots rather than inside
 * them, and turns itself off when the source one is missing.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Shared.Messages;
using GARDENOR.Sync;
using Shared;
using Shared.AppStatus;
using Shared.Const;
using Shared.i18n;
using Shared.Messages;
using Shared.Sync;
using Shared.Util;

namespace GARDENOR.Sync
{
    internal class GTDataLibFileSystemSyncher : GTGenericFileSyncher<GTFileSystemHandler, GTFileSystemHandler>, IGTNeededFileSyncher
    {
        private const string FolderToWatch = @"datalib";

        public GTDataLibFileSystemSyncher()
            : base("DataLib", GTAppStates.SystemSyncRunning)
        {
        }

        protected override void CheckFilesToCopy()
        {
            // Each folder is a sibling of its root, so a source root of X\app gives X\datalib.
            var folderDir = Path.Combine(Directory.GetParent(SyncWorker.SourceFileHandler.Source).FullName, FolderToWatch);
            var clientDir = Path.Combine(Directory.GetParent(SyncWorker.DestinationFileHandler.Destination).FullName, FolderToWatch);

            SearchExplicitFolderRecursive(folderDir, clientDir);
            // Both roots are rebased onto the datalib folders before FindDifferences, so the
            // comparison runs relative to them.
            SyncWorker.DestinationFileHandler.Destination = clientDir;
            SyncWorker.SourceFileHandler.Source = folderDir;
            FindDifferences(true);
        }

        protected override void CheckRequirements()
        {
            try
            {
                base.CheckRequirements();
                // The |= keeps any disable already set by the base check.
                Disabled |= !GTFileUtil.DirectoryExists(Path.Combine(Directory.GetParent(SyncWorker.SourceFileHandler.Source).FullName, FolderToWatch));
            }
            catch (Exception e)
            {
                Logger.Debug(e);
                Logger.Info("Logger disabled cause of {0}", e.Message);
                Disabled = true;
            }
        }
    }
}
