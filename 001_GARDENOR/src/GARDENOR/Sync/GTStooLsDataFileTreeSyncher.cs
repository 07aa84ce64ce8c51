/*
 * Syncs the userdata subfolder named by the current Windows user's alias, looked up once in the
 * database when the syncher is created; with no alias or no such source folder, CheckFilesToCopy
 * returns without searching.
 */
using System;
using System.IO;
using Shared.AppStatus;
using Shared.Extensions;
using Shared.Util;

namespace GARDENOR.Sync;

internal class GTStoolsDataFileTreeSyncher : GTGenericFileSyncher<GTFileTreeGeneratorHandler, GTFileSystemHandler>,
    IGTNeededFileSyncher
{
    private const string FolderToWatch = "userdata";
    private readonly string _subfolder;

    public GTStoolsDataFileTreeSyncher() : base("Stoolsdata Syncher", GTAppStates.SystemSyncRunning)
    {
        // A missing user or alias gives an empty string; Path.Combine skips empty parts, so
        // CheckRequirements then tests the userdata folder itself.
        _subfolder = GARDENOR.Shared.DB.GTDataBase.GetInstance().GetUserByName(Environment.UserName)?.TxtSutAlias ?? string.Empty;
    }

    protected override void CheckFilesToCopy()
    {
        if (_subfolder.IsEmpty() || !GTFileUtil.DirectoryExists(Path.Combine(SyncWorker.SourceFileHandler.Source, FolderToWatch, _subfolder)))
            return;

        var serverFolder = Path.Combine(SyncWorker.SourceFileHandler.Source, FolderToWatch, _subfolder);
        var clientFolder = Path.Combine(SyncWorker.DestinationFileHandler.Destination, FolderToWatch, _subfolder);

        SearchExplicitFolderRecursive(serverFolder, clientFolder);

        // Roots are repointed to the user's subfolders before FindDifferences.
        SyncWorker.DestinationFileHandler.Destination = clientFolder;
        SyncWorker.SourceFileHandler.Source = serverFolder;

        FindDifferences(true);
    }

    protected override void CheckRequirements()
    {
        base.CheckRequirements();
        Disabled |= !GTFileUtil.DirectoryExists(Path.Combine(SyncWorker.SourceFileHandler.Source, FolderToWatch, _subfolder));
    }
}
