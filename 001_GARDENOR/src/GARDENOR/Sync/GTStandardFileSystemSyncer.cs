/*
 * Defines a file syncer over configuration\standard, with GTFileSystemHandler on both sides under
 * SystemSyncRunning. CheckFilesToCopy gives only that folder to SearchGivenFolders, then calls
 * FindDifferences with both flags false.
 */
using System.Collections.Generic;
using Shared.AppStatus;

namespace GARDENOR.Sync
{
    internal class GTStandardFileSystemSyncer : GTGenericFileSyncher<GTFileSystemHandler, GTFileSystemHandler>, IGTNeededFileSyncher, IGTProjectSyncher
    {
        private const string FolderToWatch = "configuration\\standard";
        public GTStandardFileSystemSyncer() : base("Standard Syncher", GTAppStates.SystemSyncRunning)
        {
        }

        protected override void CheckFilesToCopy()
        {
            var list = new List<string>
                           {
                               FolderToWatch
                           };
            SearchGivenFolders(list);
            FindDifferences(false, false);
        }
    }
}
