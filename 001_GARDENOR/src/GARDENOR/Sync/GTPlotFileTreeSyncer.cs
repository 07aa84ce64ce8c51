/*
 * Same steps as GTPlotFileSystemSyncer, including the Plot Syncher label and the
 * configuration\plot folder. The one difference is that the source handler is
 * GTFileTreeGeneratorHandler, while the destination stays GTFileSystemHandler.
 */
using System.Collections.Generic;
using Shared.AppStatus;

namespace GARDENOR.Sync
{
    internal class GTPlotFileTreeSyncer : GTGenericFileSyncher<GTFileTreeGeneratorHandler, GTFileSystemHandler>, IGTNeededFileSyncher, IGTProjectSyncher
    {
        private const string FolderToWatch = "configuration\\plot";
        public GTPlotFileTreeSyncer() : base("Plot Syncher", GTAppStates.SystemSyncRunning)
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
