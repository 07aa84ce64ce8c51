/*
 * Compares the source and destination roots themselves: passes both to SearchExplicitFolder,
 * writes them back as Source and Destination, then calls FindDifferences with true.
 */
using System.IO;
using Shared.AppStatus;

namespace GARDENOR.Sync;

internal class GTRootFolderFileTreeSyncher : GTGenericFileSyncher<GTFileTreeGeneratorHandler, GTFileSystemHandler>,
    IGTNeededFileSyncher
{
    public GTRootFolderFileTreeSyncher() : base("Root Folder Syncher", GTAppStates.SystemSyncRunning)
    {
    }

    protected override void CheckFilesToCopy()
    {
        // Path.Combine with one argument returns it unchanged, so the reassignment below leaves
        // both roots as they were.
        var serverFolder = Path.Combine(SyncWorker.SourceFileHandler.Source);
        var clientFolder = Path.Combine(SyncWorker.DestinationFileHandler.Destination);
        SearchExplicitFolder(serverFolder, clientFolder);
        SyncWorker.DestinationFileHandler.Destination = clientFolder;
        SyncWorker.SourceFileHandler.Source = serverFolder;
        FindDifferences(true);
    }
}
