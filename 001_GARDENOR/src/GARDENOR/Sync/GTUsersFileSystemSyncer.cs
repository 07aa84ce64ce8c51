using System.Collections.Generic;
using Shared.AppStatus;

namespace GARDENOR.Sync
{
    internal class GTUsersFileSystemSyncer : GTGenericFileSyncher<GTFileSystemHandler, GTFileSystemHandler>, IGTNeededFileSyncher, IGTProjectSyncher
    {
        /// <summary>
        /// The search covers only this one folder below the source root. The path uses a Windows
        /// backslash separator.
        /// </summary>
        private const string FolderToWatch = "configuration\\users";
        public GTUsersFileSystemSyncer() : base("Users Syncher", GTAppStates.SystemSyncRunning)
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
