/*
 * Copies the userdata\allusers subtree from the source handler's root to the same subpath under
 * the destination handler's root, and disables itself when the source has no such folder.
 * CheckFilesToCopy passes both subpaths to SearchExplicitFolderRecursive, then points both
 * handlers' roots at them before FindDifferences runs.
 */
using System.Collections.Concurrent;
using System.IO;
using GARDENOR.Shared.Sync.Impl.FileTree;
using Shared;
using Shared.AppStatus;
using Shared.Sync;
using Shared.Util;

namespace GARDENOR.Sync
{
    class GTAllUserDataFileSystemSyncher : GTGenericFileSyncher<GTFileSystemHandler, GTFileSystemHandler>, IGTNeededFileSyncher
    {
        public GTAllUserDataFileSystemSyncher() : base("AllUserdata Syncher", GTAppStates.SystemSyncRunning)
        {
        }

        private const string FolderToWatch = "userdata";

        private const string Subfolder = "allusers";

        protected override void CheckFilesToCopy()
        {
            if (!GTFileUtil.DirectoryExists(Path.Combine(SyncWorker.SourceFileHandler.Source, FolderToWatch, Subfolder))) return;
            var source = Path.Combine(SyncWorker.SourceFileHandler.Source, FolderToWatch, Subfolder);
            var destination = Path.Combine(SyncWorker.DestinationFileHandler.Destination, FolderToWatch, Subfolder);
            SearchExplicitFolderRecursive(source, destination);

            // The roots change only after the search, because the subpaths were built from the old
            // roots. They keep pointing at the subfolder afterwards.
            SyncWorker.DestinationFileHandler.Destination = destination;
            SyncWorker.SourceFileHandler.Source = source;
            FindDifferences(true, false);
        }

        protected override void CheckRequirements()
        {
            base.CheckRequirements();
            // The |= keeps any disable set by the base check, so this line can only disable the
            // syncher, never enable it.
            Disabled |= !GTFileUtil.DirectoryExists(Path.Combine(SyncWorker.SourceFileHandler.Source, FolderToWatch, Subfolder));
        }
    }
}
