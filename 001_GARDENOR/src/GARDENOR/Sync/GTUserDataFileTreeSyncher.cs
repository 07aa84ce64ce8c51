/*
 * Syncs the userdata subfolder named after the current Windows user name. CheckRequirements
 * disables the syncher when that source folder is missing; CheckFilesToCopy repeats the check,
 * searches the folder recursively, repoints both roots to the subfolders and computes differences.
 */
using System;
using System.IO;
using Shared.AppStatus;
using Shared.Util;

namespace GARDENOR.Sync;

internal class GTUserDataFileTreeSyncher : GTGenericFileSyncher<GTFileTreeGeneratorHandler, GTFileSystemHandler>,
    IGTNeededFileSyncher
{
    private const string FolderToWatch = "userdata";
    private readonly string _subfolder;

    public GTUserDataFileTreeSyncher() : base("Userdata Syncher", GTAppStates.SystemSyncRunning)
    {
        // Read once at construction, so a later change of user is not picked up by this instance.
        _subfolder = Environment.UserName;
    }

    protected override void CheckFilesToCopy()
    {
        if (!GTFileUtil.DirectoryExists(Path.Combine(SyncWorker.SourceFileHandler.Source, FolderToWatch, _subfolder)))
            return;

        var serverFolder = Path.Combine(SyncWorker.SourceFileHandler.Source, FolderToWatch, _subfolder);
        var clientFolder = Path.Combine(SyncWorker.DestinationFileHandler.Destination, FolderToWatch, _subfolder);

        SearchExplicitFolderRecursive(serverFolder, clientFolder);

        SyncWorker.DestinationFileHandler.Destination = clientFolder;
        SyncWorker.SourceFileHandler.Source = serverFolder;

        FindDifferences(true);
    }

    protected override void CheckRequirements()
    {
        base.CheckRequirements();

        // The |= keeps the syncher disabled if the base check already disabled it.
        Disabled |= !GTFileUtil.DirectoryExists(Path.Combine(SyncWorker.SourceFileHandler.Source, FolderToWatch, _subfolder));
    }
}
