/*
 * Defines a file syncer with GTFileSystemHandler on both sides, labelled Platform Syncher and tied
 * to SystemSyncRunning. CheckFilesToCopy runs the recursive search with apps, software,
 * Configuration, help and userdata excluded and the flag false, then calls FindDifferences with
 * both flags false.
 */
using System.Collections.Generic;
using GalaSoft.MvvmLight.Messaging;
using Shared;
using Shared.AppStatus;

namespace GARDENOR.Sync
{
    internal class GTPlatformFileSystemSyncher : GTGenericFileSyncher<GTFileSystemHandler, GTFileSystemHandler>, IGTNeededFileSyncher
    {
        public GTPlatformFileSystemSyncher() : base("Platform Syncher", GTAppStates.SystemSyncRunning)
        {
        }

        protected override void CheckFilesToCopy()
        {
            SearchFoldersRecursiveWithExcludeList(new List<string> {"apps", "software",
                                                                    Configuration, "help",
                                                                    "userdata"},
                                                  false);
            FindDifferences(false, false);
        }
    }
}
