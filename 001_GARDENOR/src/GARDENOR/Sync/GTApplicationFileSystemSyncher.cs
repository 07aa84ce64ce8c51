/*
 * Copies the application's program and database folders from a source location to a destination
 * and compares files by checksum. CheckRequirements runs first-sync setup when a destination
 * folder is missing, or announces a newer version when the source executable differs; both paths
 * add NeedsRestart and send a stop message. Before comparing executables, it waits for the source
 * files to settle and disables itself if they never do. CheckFilesToCopy picks the folders from
 * the app status, and FindDifferences strips named files from both lists before the worker
 * compares them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using GalaSoft.MvvmLight.Messaging;
using GARDENOR.Shared.Messages;
using GARDENOR.Sync;
using Shared;
using Shared.AppStatus;
using Shared.Const;
using Shared.i18n;
using Shared.Messages;
using Shared.Sync;
using Shared.Util;

namespace GARDENOR.Sync
{
    internal class GTApplicationFileSystemSyncher : GTGenericFileSyncher<GTFileSystemHandler, GTFileSystemHandler>,
        IGTNeededFileSyncher
    {
        public GTApplicationFileSystemSyncher()
            : base("Application Syncher", GTAppStates.SystemSyncRunning)
        {
            AlwaysUseCheckSum = true;
        }

        protected override void CheckFilesToCopy()
        {
            var timeout = 0;
            // Polls every 10 ms for at most 100 rounds (about one second) while a database sync
            // runs, then goes on even if the flag is still set.
            while (GTGlobals.AppStatus.Contains(GTAppStates.DbIsSyncing) && timeout < 100)
            {
                Thread.Sleep(10);
                timeout++;
            }

            // After a failed update, only configuration\database is searched; an admin outside the
            // first sync gets only software, and everyone else gets both. The second list,
            // software\x64, is the same in all three cases.
            if (GTGlobals.AppStatus.Contains(GTAppStates.UpdateFailed))
                SearchGivenFolders(new List<string>
                {
                    @"configuration\database"
                }, new List<string>
                {
                    @"software\x64"
                });
            else if (GTGlobals.AppStatus.Contains(GTAppStates.Admin) &&
                     !GTGlobals.AppStatus.Contains(GTAppStates.InitSync))
                SearchGivenFolders(new List<string> { @"software" }, new List<string>
                {
                    @"software\x64"
                });
            else
                SearchGivenFolders(new List<string> { @"software", @"configuration\database" }, new List<string>
                {
                    @"software\x64"
                });

            FindDifferences();
        }

        protected override void CheckRequirements()
        {
            // Any one missing folder (destination root, the executable's folder or the database
            // folder) counts as a first sync.
            if (!GTFileUtil.DirectoryExists(SyncWorker.DestinationFileHandler.Destination)
                || !GTFileUtil.DirectoryExists(Path.GetDirectoryName(GTAppUtil
                    .GetExecutable(SyncWorker.DestinationFileHandler.Destination))) ||
                !GTFileUtil.DirectoryExists(
                    GTAppUtil.GetDatabaseFolder(SyncWorker.DestinationFileHandler.Destination, false)))
            {
                Messenger.Default.Send(new GTOpenProgressDialogMessage(GTShowMessageConst.Sync,
                    GTLangUtil.GetTranslation("Dialog_FirstSync"), GTLangUtil.GetTranslation("Dialog_FirstSyncPleaseWait")));
                // Only the root is created here, not the executable or database folders.
                Directory.CreateDirectory(SyncWorker.DestinationFileHandler.Destination);
                Messenger.Default.Send(new GTAddAppStatus(GTAppStates.NeedsRestart));
                // InitSync keeps CheckFilesToCopy off the admin-only branch, so an admin's first
                // sync also pulls configuration\database.
                Messenger.Default.Send(new GTAddAppStatus(GTAppStates.InitSync));
                Messenger.Default.Send(new GTStopMessengerMsg());
                Syncher.IsProgressShown = true;
            }
            else
            {
                // Gives up on this run when the source executable keeps changing size or the
                // database stays missing or locked for the whole wait.
                if (IsChangingDetected())
                {
                    Logger.Info("Can not sync gardenor.exe or db file. These files are locked!");
                    Disabled = true;
                    return;
                }

                // No restart is requested when the executables are equal, or when UpdateFailed is
                // set even if they differ.
                if (!GTSyncFileUtil.IsDifferent(
                        GTAppUtil.GetExecutable(SyncWorker.SourceFileHandler.Source),
                        GTAppUtil.GetExecutable(SyncWorker.DestinationFileHandler.Destination)) ||
                    GTGlobals.AppStatus.Contains(GTAppStates.UpdateFailed))
                    return;

                Messenger.Default.Send(new GTOpenProgressDialogMessage(GTShowMessageConst.Sync,
                    GTLangUtil.GetTranslation("Dialog_NewerVersionFound"), GTLangUtil.GetTranslation("Dialog_NewerVersionFoundPleaseWait")));

                Messenger.Default.Send(new GTAddAppStatus(GTAppStates.NeedsRestart));
                Messenger.Default.Send(new GTStopMessengerMsg());
            }
        }

        protected override void FindDifferences(bool rootFolderIncluded = false, bool checkForNoSubDirs = false)
        {
            // GetFiles fills both sides' Files queues, and the filtering below works on those
            // results.
            GetFiles(rootFolderIncluded, checkForNoSubDirs);

            // Removals go to a list copy while the original queue is enumerated, and the queue is
            // then replaced, so the enumeration never sees its own removals.
            var copyOfServerFiles = new List<GTFileInfo>(SyncWorker.SourceFileHandler.Files);

            foreach (var serverFile in SyncWorker.SourceFileHandler.Files) RemoveServerOnlyFiles(copyOfServerFiles, serverFile);

            SyncWorker.SourceFileHandler.Files = new ConcurrentQueue<GTFileInfo>(copyOfServerFiles);

            var copyOfClientFiles = new List<GTFileInfo>(SyncWorker.DestinationFileHandler.Files);
            // Destination entries with these two exact names are dropped from the destination list
            // before the comparison.
            foreach (var gtFileInfo in SyncWorker.DestinationFileHandler.Files.Where(
                         clientFile => clientFile.Name == "gt_user_x86e_win64.dll" ||
                                       clientFile.Name == "SQLite.Interop.dll")) copyOfClientFiles.Remove(gtFileInfo);

            SyncWorker.DestinationFileHandler.Files = new ConcurrentQueue<GTFileInfo>(copyOfClientFiles);

            SyncWorker.GetDifferences();
        }

        /// <summary>
        ///     Checks for changes on the file level.
        ///     Do not change!
        /// </summary>
        private bool CheckChangeDetected()
        {
            var gardenorFile = GTAppUtil.GetExecutable(SyncWorker.SourceFileHandler.Source);
            var dbFile = GTAppUtil.GetDatabaseFile("sut.db", SyncWorker.SourceFileHandler.Source, false);

            // Reports a change whenever the executable or database is missing or the database is
            // locked. Otherwise it compares the executable's length read 100 ms apart, so 5000 and
            // then 5000 gives false.
            if (File.Exists(gardenorFile) && File.Exists(dbFile) && !GTFileUtil.IsFileLocked(dbFile))
            {
                var firstLength = new FileInfo(gardenorFile).Length;
                Thread.Sleep(100);
                var secondLength = new FileInfo(gardenorFile).Length;

                return firstLength != secondLength;
            }

            return true;
        }

        private bool IsChangingDetected()
        {
            // Runs up to 31 checks (timeout 0 through 30) with 100 ms sleeps and stops at the
            // first check that reports no change. It returns the last check's result, so true
            // means the files never settled.
            var timeout = 0;
            var isChanging = true;
            while (isChanging && timeout <= 30)
            {
                Thread.Sleep(100);
                isChanging = CheckChangeDetected();
                timeout++;
            }

            return isChanging;
        }

        private static void RemoveGtsa(ICollection<GTFileInfo> copyOfServerFiles, GTFileInfo serverFile)
        {
            // Names are compared exactly and case-sensitively in any folder, and Remove drops the
            // first list entry equal to serverFile.
            if (serverFile.Name == "GTSA.exe" || serverFile.Name == "GTSA.exe.config")
                copyOfServerFiles.Remove(serverFile);
        }

        private static void RemovePdbFiles(ICollection<GTFileInfo> copyOfServerFiles, GTFileInfo serverFile)
        {
            if (serverFile.Name == "GTSA.pdb" || serverFile.Name == "GARDENOR.pdb") copyOfServerFiles.Remove(serverFile);
        }

        private static void RemoveServerOnlyFiles(ICollection<GTFileInfo> copyOfServerFiles, GTFileInfo serverFile)
        {
            RemoveGtsa(copyOfServerFiles, serverFile);
            RemoveStoolsMigrationFiles(copyOfServerFiles, serverFile);
            RemovePdbFiles(copyOfServerFiles, serverFile);
        }

        private static void RemoveStoolsMigrationFiles(ICollection<GTFileInfo> copyOfServerFiles, GTFileInfo serverFile)
        {
            if (serverFile.Name == "exportToSQLite.exe" || serverFile.Name == "sqlite3.dll")
                copyOfServerFiles.Remove(serverFile);
        }
    }
}
