/*
 * Syncs a datalib folder that sits beside the source and destination roots rather than inside
 * them; CheckRequirements disables the syncher when the source datalib folder is missing or any
 * step throws.
 */
using System;
using System.IO;
using Shared.AppStatus;
using Shared.Util;

namespace GARDENOR.Sync;

internal class GTDataLibFileTreeSyncher : GTGenericFileSyncher<GTFileTreeGeneratorHandler, GTFileSystemHandler>,
    IGTNeededFileSyncher
{
    private const string FolderToWatch = "datalib";

    public GTDataLibFileTreeSyncher() : base("DataLib", GTAppStates.SystemSyncRunning)
    {
    }

    protected override void CheckFilesToCopy()
    {
        // The sibling is built from the parent, e.g. D:\share\app gives D:\share\datalib; a root
        // path has no parent, so reading FullName throws there.
        var serverFolder = Path.Combine(Directory.GetParent(SyncWorker.SourceFileHandler.Source)!.FullName, FolderToWatch);
        var clientFolder = Path.Combine(Directory.GetParent(SyncWorker.DestinationFileHandler.Destination)!.FullName, FolderToWatch);

        SearchExplicitFolderRecursive(serverFolder, clientFolder);

        // Both roots are repointed after the search so FindDifferences works on the datalib
        // folders.
        SyncWorker.DestinationFileHandler.Destination = clientFolder;
        SyncWorker.SourceFileHandler.Source = serverFolder;

        FindDifferences(true);
    }

    protected override void CheckRequirements()
    {
        try
        {
            base.CheckRequirements();

            Disabled |= !GTFileUtil.DirectoryExists(Path.Combine(Directory.GetParent(SyncWorker.SourceFileHandler.Source)!.FullName, FolderToWatch));
        }
        catch (Exception e)
        {
            Logger.Debug(e);
            Logger.Info("Logger disabled cause of {0}", e.Message);
            Disabled = true;
        }
    }
}
