/*
 * Matches GTUnitsFileSystemSyncer in folder, label and steps. The difference is that the source
 * handler is GTFileTreeGeneratorHandler, while the destination handler remains
 * GTFileSystemHandler.
 */
using System.Collections.Generic;
using Shared.AppStatus;

namespace GARDENOR.Sync
{
    internal class GTUnitsFileTreeSyncer : GTGenericFileSyncher<GTFileTreeGeneratorHandler, GTFileSystemHandler>, IGTNeededFileSyncher, IGTProjectSyncher
    {
        private const string FolderToWatch = "configuration\\units";
        public GTUnitsFileTreeSyncer() : base("Units Syncher", GTAppStates.SystemSyncRunning)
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
