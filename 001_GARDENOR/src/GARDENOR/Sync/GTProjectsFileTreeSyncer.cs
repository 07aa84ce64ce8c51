/*
 * Matches GTProjectsFileSystemSyncer in folder, label and steps. The source handler here is
 * GTFileTreeGeneratorHandler, while the destination handler stays GTFileSystemHandler, and both
 * flags to FindDifferences are false.
 */
using System.Collections.Generic;
using Shared.AppStatus;

namespace GARDENOR.Sync
{
    internal class GTProjectsFileTreeSyncer : GTGenericFileSyncher<GTFileTreeGeneratorHandler, GTFileSystemHandler>, IGTNeededFileSyncher, IGTProjectSyncher
    {
        private const string FolderToWatch = "configuration\\projects";
        public GTProjectsFileTreeSyncer() : base("Project Syncher", GTAppStates.SystemSyncRunning)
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
