/*
 * Syncs the shared userdata/allusers tree while the SystemSyncRunning state is set.
 * CheckRequirements disables the syncher when the source lacks that folder. CheckFilesToCopy first
 * lets SearchExplicitFolderRecursive walk the subfolder pair, then narrows both handlers to that
 * subfolder and calls FindDifferences(true).
 */
using System.IO;
using System.Windows;
using Shared;
using Shared.Config;
using Shared.Extensions;
using Shared.Util;
using GARDENOR.Shared.Config;
using Shared.Enums.SUT;

namespace GARDENOR.Sync
{
    internal class GTAllUserDataFileTreeSyncher : GTGenericFileSyncher<GTFileTreeGeneratorHandler, GTFileSystemHandler>, IGTNeededFileSyncher
    {
        private const string FolderToWatch = "userdata";
        private const string Subfolder = "allusers";
        public GTAllUserDataFileTreeSyncher() : base("AllUserdata Syncher", global::Shared.AppStatus.GTAppStates.SystemSyncRunning)
        {
        }

        protected override void CheckFilesToCopy()
        {
            // If the folder is missing, nothing is compared.
            if (!GTFileUtil.DirectoryExists(Path.Combine(SyncWorker.SourceFileHandler.Source, FolderToWatch, Subfolder)))
                return;

            var source = Path.Combine(SyncWorker.SourceFileHandler.Source, FolderToWatch, Subfolder);
            var destination = Path.Combine(SyncWorker.DestinationFileHandler.Destination, FolderToWatch, Subfolder);
            SearchExplicitFolderRecursive(source, destination);

            // The roots are replaced only after the search has used the combined paths.
            SyncWorker.DestinationFileHandler.Destination = destination;
            SyncWorker.SourceFileHandler.Source = source;

            FindDifferences(true);
        }
        protected override void CheckRequirements()
        {
            base.CheckRequirements();
            // The |= keeps any disable already set by the base check.
            Disabled |= !GTFileUtil.DirectoryExists(Path.Combine(SyncWorker.SourceFileHandler.Source, FolderToWatch, Subfolder));
        }
    }
}
