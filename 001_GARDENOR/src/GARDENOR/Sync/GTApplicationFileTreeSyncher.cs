/*
 * Prepares the application part of a sync run from source to destination. CheckRequirements checks
 * in order: missing destination folders start a first sync with a progress dialog and restart
 * flags; a source executable or database that stays missing, locked or changing in size disables
 * this syncher; a differing executable asks for a restart. CheckFilesToCopy waits briefly for
 * database syncing and picks source folders from the app status. FindDifferences then drops named
 * files from both file lists before the sync worker compares them.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using GalaSoft.MvvmLight.Messaging;
using GARDENOR.Shared.Messages;
using Shared.AppStatus;
using Shared.Const;
using Shared.i18n;
using Shared.Messages;
using Shared.Sync;
using Shared.Util;

namespace GARDENOR.Sync;

internal class GTApplicationFileTreeSyncher : GTGenericFileSyncher<GTFileTreeGeneratorHandler, GTFileSystemHandler>,
    IGTNeededFileSyncher
{
    public GTApplicationFileTreeSyncher() : base("Application Syncher", GTAppStates.SystemSyncRunning)
    {
        AlwaysUseCheckSum = true;
    }

    protected override void CheckFilesToCopy()
    {
        // Polls up to 100 times at 10 ms, so about one second at most, for DbIsSyncing to clear;
        // after that the search goes ahead whether or not the flag is still set.
        var count = 0;
        while (GTGlobals.AppStatus.Contains(GTAppStates.DbIsSyncing) && count < 100)
        {
            Thread.Sleep(10);
            count++;
        }


        // Exactly one branch runs: with UpdateFailed only the database configuration folder is
        // searched, with Admin but no InitSync only software, otherwise both; software\x64 is the
        // second argument in all three cases.
        if (GTGlobals.AppStatus.Contains(GTAppStates.UpdateFailed))
        {
            SearchGivenFolders(new List<string> { @"configuration\database" }, new List<string> { @"software\x64" });
        }
        else if (GTGlobals.AppStatus.Contains(GTAppStates.Admin) && !GTGlobals.AppStatus.Contains(GTAppStates.InitSync))
        {
            SearchGivenFolders(new List<string> { @"software" }, new List<string> { @"software\x64" });
        }
        else
        {
            SearchGivenFolders(new List<string> { @"software", @"configuration\database" }, new List<string> { @"software\x64" });
        }

        FindDifferences();
    }

    protected override void CheckRequirements()
    {
        // First sync is assumed when the destination root, the folder holding its executable or
        // its database folder is missing; any one of them missing is enough.
        if (!GTFileUtil.DirectoryExists(SyncWorker.DestinationFileHandler.Destination) ||
            !GTFileUtil.DirectoryExists(Path.GetDirectoryName(GTAppUtil.GetExecutable(SyncWorker.DestinationFileHandler.Destination))) ||
            !GTFileUtil.DirectoryExists(GTAppUtil.GetDatabaseFolder(SyncWorker.DestinationFileHandler.Destination)))
        {
            Messenger.Default.Send(new GTOpenProgressDialogMessage(GTShowMessageConst.Sync,
                GTLangUtil.GetTranslation("Dialog_FirstSync"), GTLangUtil.GetTranslation("Dialog_FirstSyncPleaseWait")));
            Directory.CreateDirectory(SyncWorker.DestinationFileHandler.Destination);
            Messenger.Default.Send(new GTAddAppStatus(GTAppStates.NeedsRestart));
            Messenger.Default.Send(new GTAddAppStatus(GTAppStates.InitSync));
            Messenger.Default.Send(new GTStopMessengerMsg());
            Syncher.IsProgressShown = true;
        }
        else if (IsChangingDetected())
        {
            Logger.Info("Can not sync gardenor.exe or db file. These files are locked!");
            Disabled = true;
        }
        else if (GTSyncFileUtil.IsDifferent(GTAppUtil.GetExecutable(SyncWorker.SourceFileHandler.Source),
                     GTAppUtil.GetExecutable(SyncWorker.DestinationFileHandler.Destination)) &&
                 !GTGlobals.AppStatus.Contains(GTAppStates.UpdateFailed))
        {
            Messenger.Default.Send(new GTOpenProgressDialogMessage(GTShowMessageConst.Sync,
                GTLangUtil.GetTranslation("Dialog_NewerVersionFound"),
                GTLangUtil.GetTranslation("Dialog_NewerVersionFoundPleaseWait")));
            Messenger.Default.Send(new GTAddAppStatus(GTAppStates.NeedsRestart));
            Messenger.Default.Send(new GTStopMessengerMsg());
        }
    }


    protected override void FindDifferences(bool rootFolderIncluded = false, bool checkForNoSubDirs = false)
    {
        // Server files are removed from a copy, so the loop enumerates the original collection
        // while only the copy changes; the filtered copy then replaces the original.
        base.GetFiles(rootFolderIncluded, checkForNoSubDirs);
        var copyOfServerFiles = new List<GTFileInfo>(SyncWorker.SourceFileHandler.Files);
        foreach (var serverFile in SyncWorker.SourceFileHandler.Files)
        {
            RemoveServerOnlyFiles(copyOfServerFiles, serverFile);
        }

        SyncWorker.SourceFileHandler.Files = new(copyOfServerFiles);
        var copyOfClientFiles = new List<GTFileInfo>(SyncWorker.DestinationFileHandler.Files);
        // On the client side only these two names are dropped, so they never appear as destination
        // files in the comparison; SQLite.Interop.dll is also dropped on the server side.
        foreach (var clientFile in SyncWorker.DestinationFileHandler.Files.Where(clientFile =>
                     clientFile.Name == "gt_user_x86e_win64.dll" || clientFile.Name == "SQLite.Interop.dll"))
        {
            copyOfClientFiles.Remove(clientFile);
        }


        SyncWorker.DestinationFileHandler.Files = new(copyOfClientFiles);
        SyncWorker.GetDifferences();
    }

    /// <summary>
    /// Returns true, meaning not ready, when the source executable or sut.db is missing or the
    /// database is locked; otherwise it reads the executable's length twice 100 ms apart, e.g.
    /// 4,200,000 then 4,350,000 bytes gives true, and equal lengths give false.
    /// </summary>
    private bool CheckChangeDetected()
    {
        var serverGardenorApplication = GTAppUtil.GetExecutable(SyncWorker.SourceFileHandler.Source);
        var serverDatabaseFile = GTAppUtil.GetDatabaseFile("sut.db", SyncWorker.SourceFileHandler.Source);
        if (File.Exists(serverGardenorApplication) && File.Exists(serverDatabaseFile) &&
            !GTFileUtil.IsFileLocked(serverDatabaseFile))
        {
            var fileSizeBeforeSleep = new FileInfo(serverGardenorApplication).Length;
            Thread.Sleep(100);
            var fileSizeAfterSleep = new FileInfo(serverGardenorApplication).Length;

            return fileSizeBeforeSleep != fileSizeAfterSleep;
        }

        return true;
    }

    private bool IsChangingDetected()
    {
        // Retries while changes are seen, for at most 31 checks (count 0 to 30); each round sleeps
        // 100 ms plus 100 ms inside the check, so it gives up after roughly 6.2 seconds returning
        // true, or returns false as soon as one check is stable.
        var count = 0;

        var result = true;
        while (result && count <= 30)
        {
            Thread.Sleep(100);
            result = CheckChangeDetected();
            count++;
        }

        return result;
    }

    private static void RemoveGtsa(ICollection<GTFileInfo> copyOfServerFiles, GTFileInfo serverFile)
    {
        if (serverFile.Name == "GTSA.exe" || serverFile.Name == "GTSA.exe.config")
            copyOfServerFiles.Remove(serverFile);
    }

    private static void RemovePdbFiles(ICollection<GTFileInfo> copyOfServerFiles, GTFileInfo serverFile)
    {
        if (serverFile.Name == "GTSA.pdb" || serverFile.Name == "GARDENOR.pdb")
            copyOfServerFiles.Remove(serverFile);
    }

    /// <summary>
    /// Each server file is tested against all three name groups by exact, case-sensitive name.
    /// </summary>
    private static void RemoveServerOnlyFiles(ICollection<GTFileInfo> copyOfServerFiles, GTFileInfo serverFile)
    {
        //ignore GTSA.exe and GTSA.exe.config files
        RemoveGtsa(copyOfServerFiles, serverFile);

        //ignore exportToSQLite.exe, sqlite3.dll, SQLite.Interop.dll
        RemoveStoolsMigrationFiles(copyOfServerFiles, serverFile);

        //ignore pdb files
        RemovePdbFiles(copyOfServerFiles, serverFile);
    }

    private static void RemoveStoolsMigrationFiles(ICollection<GTFileInfo> copyOfServerFiles, GTFileInfo serverFile)
    {
        if (serverFile.Name == "exportToSQLite.exe" || serverFile.Name == "sqlite3.dll" ||
            serverFile.Name == "SQLite.Interop.dll")
            copyOfServerFiles.Remove(serverFile);
    }
}
