/*
 * Follows GTStandardFileSystemSyncer over configuration\standard with the same steps and flags.
 * The difference is the source handler, GTFileTreeGeneratorHandler; the destination is
 * GTFileSystemHandler. It also passes its own label string to the base.
 */
using System.Collections.Generic;
using Shared.AppStatus;

namespace GARDENOR.Sync
{
    internal class GTStandardFileTreeSyncer : GTGenericFileSyncher<GTFileTreeGeneratorHandler, GTFileSystemHandler>, IGTNeededFileSyncher, IGTProjectSyncher
    {
        private const string FolderToWatch = "configuration\\standard";
        public GTStandardFileTreeSyncer() : base("Standrad Syncher", GTAppStates.SystemSyncRunning)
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
