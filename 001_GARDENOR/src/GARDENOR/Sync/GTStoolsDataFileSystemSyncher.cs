/*
 * Syncs a per-user folder, userdata/<alias>, while the SystemSyncRunning state is set. The alias
 * is the TxtSutAlias of the database user named like Environment.UserName, and is empty when no
 * such user exists. CheckFilesToCopy first lets SearchExplicitFolderRecursive walk the source and
 * destination pair, then narrows both handlers to that folder and calls FindDifferences(true).
 */
using System;
using System.IO;
using System.Windows;
using GARDENOR.Shared.DB;
using Shared;
using Shared.Config;
using Shared.DB;
using Shared.Extensions;
using Shared.Util;

namespace GARDENOR.Sync
{
    internal class GTStoolsDataFileSystemSyncher : GTGenericFileSyncher<GTFileSystemHandler, GTFileSystemHandler>, IGTNeededFileSyncher
    {
        private const string FolderToWatch = "userdata";
        private readonly string _subfolder;
        public GTStoolsDataFileSystemSyncher() : base("Stoolsdata Syncher", global::Shared.AppStatus.GTAppStates.SystemSyncRunning)
        {
            // The alias is looked up only once, at construction.
            _subfolder = GTDataBase.GetInstance().GetUserByName(Environment.UserName)?.TxtSutAlias ?? string.Empty;
        }

        protected override void CheckFilesToCopy()
        {
            // An empty alias skips copying even when the requirement check passed.
            if (_subfolder.IsEmpty() || !GTFileUtil.DirectoryExists(Path.Combine(SyncWorker.SourceFileHandler.Source, FolderToWatch, _subfolder)))
                return;

            var source = Path.Combine(SyncWorker.SourceFileHandler.Source, FolderToWatch, _subfolder);
            var destination = Path.Combine(SyncWorker.DestinationFileHandler.Destination, FolderToWatch, _subfolder);
            SearchExplicitFolderRecursive(source, destination);

            SyncWorker.DestinationFileHandler.Destination = destination;
            SyncWorker.SourceFileHandler.Source = source;

            FindDifferences(true);
        }

        protected override void CheckRequirements()
        {
            base.CheckRequirements();
            // With an empty alias, Path.Combine drops the last segment, so this tests only the
            // userdata folder itself.
            Disabled |= !GTFileUtil.DirectoryExists(Path.Combine(SyncWorker.SourceFileHandler.Source, FolderToWatch, _subfolder));
        }
    }
}
