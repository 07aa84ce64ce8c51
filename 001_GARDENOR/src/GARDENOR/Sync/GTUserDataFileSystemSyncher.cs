/*
 * Syncs the current user's folder, userdata\<user name>, under the source and destination roots,
 * and disables itself when the source folder is missing.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Sync;
using Shared;
using Shared.AppStatus;
using Shared.Const;
using Shared.Sync;
using Shared.Util;

namespace GARDENOR.Sync
{
    internal class GTUserDataFileSystemSyncher : GTGenericFileSyncher<GTFileSystemHandler, GTFileSystemHandler>, IGTNeededFileSyncher
    {
        private const string FolderToWatch = @"userdata";
        private readonly string _subfolder;

        public GTUserDataFileSystemSyncher()
            : base("Userdata Syncher", GTAppStates.SystemSyncRunning)
        {
            // Read once at construction, so an instance keeps the user name it was created under.
            _subfolder = Environment.UserName;
        }

        protected override void CheckFilesToCopy()
        {
            // A missing source folder ends the pass before any search or comparison.
            if (!GTFileUtil.DirectoryExists(Path.Combine(SyncWorker.SourceFileHandler.Source, FolderToWatch, _subfolder)))
                return;

            var userDataDir = Path.Combine(SyncWorker.SourceFileHandler.Source, FolderToWatch, _subfolder);
            var clientDir = Path.Combine(SyncWorker.DestinationFileHandler.Destination, FolderToWatch, _subfolder);
            SearchExplicitFolderRecursive(userDataDir, clientDir);
            // Both roots are rebased onto the user folders, whose paths were built from the
            // original roots just above.
            SyncWorker.DestinationFileHandler.Destination = clientDir;
            SyncWorker.SourceFileHandler.Source = userDataDir;
            FindDifferences(true);
        }

        protected override void CheckRequirements()
        {
            base.CheckRequirements();

            // The |= keeps any disable already set by the base check.
            Disabled |= !GTFileUtil.DirectoryExists(Path.Combine(SyncWorker.SourceFileHandler.Source, FolderToWatch, _subfolder));
        }
    }
}
