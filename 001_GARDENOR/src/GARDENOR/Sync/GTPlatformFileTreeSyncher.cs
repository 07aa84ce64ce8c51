/*
 * Passes apps, software, the Configuration folder, help and userdata to the recursive search with
 * its exclude list, then computes differences.
 */
using System.Collections.Generic;
using Shared.AppStatus;

namespace GARDENOR.Sync;

internal class GTPlatformFileTreeSyncher : GTGenericFileSyncher<GTFileTreeGeneratorHandler, GTFileSystemHandler>,
    IGTNeededFileSyncher
{
    public GTPlatformFileTreeSyncher() : base("Platform Syncher", GTAppStates.SystemSyncRunning)
    {
    }

    protected override void CheckFilesToCopy()
    {
        SearchFoldersRecursiveWithExcludeList(new List<string>
            { "apps", "software", Configuration, "help", "userdata" });
        FindDifferences();
    }
}
