/*
 * Matches GTUsersFileSystemSyncer in folder, label and steps. The difference is that the source
 * handler is GTFileTreeGeneratorHandler, while the destination handler remains
 * GTFileSystemHandler.
 */
using System.Collections.Generic;
using Shared.AppStatus;

namespace GARDENOR.Sync
{
    internal class GTUsersFileTreeSyncer : GTGenericFileSyncher<GTFileTreeGeneratorHandler, GTFileSystemHandler>, IGTNeededFileSyncher, IGTProjectSyncher
    {
        private const string FolderToWatch = "configuration\\users";
        public GTUsersFileTreeSyncer() : base("Users Syncher", GTAppStates.SystemSyncRunning)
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
