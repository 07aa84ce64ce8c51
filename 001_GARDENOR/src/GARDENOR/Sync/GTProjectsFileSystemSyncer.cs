/*
 * Defines a file syncer over configuration\projects, with GTFileSystemHandler on both sides under
 * SystemSyncRunning. CheckFilesToCopy hands only that folder to SearchGivenFolders, then calls
 * FindDifferences with both flags false.
 */
using System.Collections.Generic;
using Shared.AppStatus;

namespace GARDENOR.Sync
{
    internal class GTProjectsFileSystemSyncer : GTGenericFileSyncher<GTFileSystemHandler, GTFileSystemHandler>, IGTNeededFileSyncher, IGTProjectSyncher
    {
        private const string FolderToWatch = "configuration\\projects";
        public GTProjectsFileSystemSyncer() : base("Project Syncher", GTAppStates.SystemSyncRunning)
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
