/*
 * Brings a destination folder tree in line with a source tree through a source and a destination
 * file handler. One of the scan methods (GetFiles or a Search method) first fills both handlers,
 * running the two sides on parallel threads that are joined before it returns. GetDifferences then
 * fills _toCopy with source files that are missing at the destination or differ from it. DoWork
 * creates the queued directories, copies files with up to five attempts and an optional MD5 check,
 * and finally deletes destination files that have no source counterpart. Throughout, a SyncPaused
 * app status calls the stop action and ends the loop, and failures are reported as GTSyncError
 * messages.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using GARDENOR.Shared.DB.DTO;
using NLog;
using Shared;
using Shared.AppStatus;
using Shared.Enums.SUT;
using Shared.Extensions;
using Shared.Messages;
using Shared.Sync;
using Shared.Sync.Result;
using Shared.Util;

namespace GARDENOR.Sync;

public class GTSyncWorker<Sh, Th>
    where Sh : IGTSyncFileReadHandler
    where Th : IGTSyncFileWriteHandler
{
    /// <summary>
    /// Relative source directories queued by GetFiles and created at the destination by DoWork.
    /// </summary>
    private readonly ConcurrentQueue<string> _dirsToCreate;

    private readonly string _name;
    private readonly Action _stop;
    private readonly GTFileSyncer _syncher;
    /// <summary>
    /// Maps source file info to its full destination path. It is filled by GetDifferences and read
    /// by CopyFiles, and TryAdd keeps the first path added for a key.
    /// </summary>
    private readonly ConcurrentDictionary<GTFileInfo, string> _toCopy;

    public GTSyncFileDestinationHandler<Th> DestinationFileHandler { get; }
    public GTSyncFileSourceHandler<Sh> SourceFileHandler { get; }

    private readonly Logger _logger = LogManager.GetCurrentClassLogger();


    public GTSyncWorker(string name, Action stop, GTFileSyncer syncher, string source, string destination)
    {
        _stop = stop;
        _name = name;
        _syncher = syncher;
        _toCopy = new ConcurrentDictionary<GTFileInfo, string>();
        _dirsToCreate = new ConcurrentQueue<string>();
        SourceFileHandler = new GTSyncFileSourceHandler<Sh>(source);
        // The destination handler is also given the source path.
        DestinationFileHandler = new GTSyncFileDestinationHandler<Th>(destination, source);
    }

    /// <summary>
    /// Returns true, posts a SyncAlertServerUpdate status and logs a warning only when the source
    /// handler finds a lock file; otherwise it returns false with no side effects.
    /// </summary>
    public bool CheckForLockFile()
    {
        if (!SourceFileHandler.CheckForLockFile()) return false;
        Messenger.Default.Send(new GTAddAppStatus(GTAppStates.SyncAlertServerUpdate));
        _logger.Warn("Sync is pasued, environment is locked on server.");
        return true;
    }

    public void DoWork(GTAppStates syncRunningFlag, Action stop, bool alwaysUseCheckSum)
    {
        // The running status is posted only when both directories and files are pending; for
        // example, files to copy with no new directories posts nothing.
        if (_dirsToCreate.Count > 0 && _toCopy.Count > 0) Messenger.Default.Send(new GTAddAppStatus(syncRunningFlag));

        _logger.Debug("Starting Sync Task Syncer for {0}", _name);
        // Enumerating a ConcurrentQueue reads a snapshot without dequeuing, so the queued
        // directories stay in the queue afterwards.
        Parallel.ForEach(_dirsToCreate, (dir, state) =>
        {
            // On pause, the passed-in stop action runs and Break keeps new iterations from
            // starting.
            if (GTGlobals.AppStatus.Contains(GTAppStates.SyncPaused))
            {
                stop();
                state.Break();
            }

            DestinationFileHandler.TryCreateDirectory(dir);
        });
        // Directories are created first so that copies have target folders; deletion runs last,
        // after all copies.
        CopyFiles(alwaysUseCheckSum);
        DeleteFilesNotExistsOnServerDir(stop);
    }

    public void GetDifferences()
    {
        Parallel.ForEach(SourceFileHandler.Files, (fi, state) =>
        {
            if (GTGlobals.AppStatus.Contains(GTAppStates.SyncPaused))
            {
                _stop();
                state.Break();
            }

            if (fi == null) return;
            var clientFile = "";
            try
            {
                _logger.Debug("Checking file {0} for changes.", fi.FullName);
                // Strips the source root and its separator, then joins the rest to the destination
                // root; for example, source "S:\\app", file "S:\\app\\bin\\a.dll" and destination
                // "D:\\app" give "D:\\app\\bin\\a.dll".
                clientFile = Path.Combine(DestinationFileHandler.Destination,
                    fi.FullName.Substring(SourceFileHandler.Source.Length + 1));
                // A missing destination file is always queued; an existing one is queued only if
                // GTSyncFileUtil.IsDifferent reports a change. Either way, the syncer is told
                // about the file.
                if (!File.Exists(clientFile))
                {
                    _logger.Debug("File {0} not exsists local. Mark for copy", clientFile);
                    AddToCopy(fi, clientFile);
                    _syncher.AddFileInfo(fi);
                    return;
                }

                var cFile = new GTFileInfo(new FileInfo(clientFile));
                if (!GTSyncFileUtil.IsDifferent(fi, cFile)) return;
                _toCopy.TryAdd(fi, clientFile);
                _syncher.AddFileInfo(fi);
            }
            catch (Exception e)
            {
                _logger.Error("Error checking difference {0} / {1} Couse: {2}", clientFile, SourceFileHandler.Files,
                    e.Message);
                _logger.Debug(e);
                // If the failure comes before the path is built, clientFile is still "" in the
                // reported error.
                Messenger.Default.Send(new GTAddSyncResultMessage(new GTSyncError(_name, clientFile, e)));
            }
        });
    }

    public void GetFiles(bool rootFolderIncluded, bool checkForEmptyDir)
    {
        var clientDir = DestinationFileHandler.MakeRelative();
        var serverDir = SourceFileHandler.MakeRelative();
        // Every source directory is queued for creation before deletion runs.
        _dirsToCreate.AddRange(serverDir);
        // Destination directories with no source counterpart are deleted before the pause check
        // and before the file scan.
        DeleteDirectoriesNotOnServer(serverDir, clientDir);
        if (GTGlobals.AppStatus.Contains(GTAppStates.SyncPaused))
        {
            _stop();
            return;
        }

        if (rootFolderIncluded)
        {
            DestinationFileHandler.AddRootDir();
            SourceFileHandler.AddRootDir();
        }

        var serverThread = SourceFileHandler.CreateAnalyzerThread(_name, _stop);
        var clientThread = DestinationFileHandler.CreateAnalyzerThread(_name, _stop);

        if (GTGlobals.AppStatus.Contains(GTAppStates.SyncPaused))
        {
            _stop();
            return;
        }

        serverThread.Start();
        clientThread.Start();
        clientThread.Join();
        serverThread.Join();
        // With checkForEmptyDir set, a source that has no directories and no files calls stop
        // instead of letting the sync continue.
        if (!checkForEmptyDir || serverDir.Count != 0 || SourceFileHandler.Files.Count != 0) return;
        _stop();
    }

    public void SearchExplicitFolder(string name, string serverSoftwarePath, string clientSoftwarePath)
    {
        // Only the source-side search receives the stop action.
        SourceFileHandler.SearchExplicitFolder(name, serverSoftwarePath, _stop);
        DestinationFileHandler.SearchExplicitFolder(name, clientSoftwarePath);
    }

    public void SearchExplicitFolderRecursive(string name, string serverSoftwarePath, string clientSoftwarePath)
    {
        SourceFileHandler.SearchExplicitFolderRecursive(name, serverSoftwarePath, _stop);
        DestinationFileHandler.SearchExplicitFolderRecursive(name, clientSoftwarePath);
    }


    public void SearchFoldersRecursiveWithExcludeList(List<string> excludedDirectories, bool unknownFolder)
    {
        // "serveronly" is always excluded; the caller's list is changed in place, so each call
        // adds it again.
        excludedDirectories.Add("serveronly");

        var serverFileGetter = new Thread(() =>
        {
            _logger.Debug("Searching source folder {0}", SourceFileHandler.Source);
            var toScan = SourceFileHandler.GetDirsToWatch(_name, excludedDirectories, unknownFolder);
            var files = SourceFileHandler.ScanFolder(_name, toScan, _stop);
            _logger.Debug("Finished searching source folder {0}. Found {1} folder", SourceFileHandler.Source,
                files);
        });

        var clientFileGetter = new Thread(() =>
        {
            _logger.Debug("Searching destination folder {0}", DestinationFileHandler.Destination);
            var toScan = DestinationFileHandler.GetDirsToWatch(_name, excludedDirectories, unknownFolder);
            var files = DestinationFileHandler.ScanFolder(_name, toScan, _stop);
            _logger.Debug("Finished searching destination folder {0}. Found {1} folder", DestinationFileHandler.Destination,
                files);
        });

        serverFileGetter.Start();
        clientFileGetter.Start();
        clientFileGetter.Join();
        serverFileGetter.Join();
    }

    public void SearchGivenFolders(IEnumerable<string> list, List<string> excludeList = null)
    {
        var serverDir = new List<string>();
        var clientDir = new List<string>();
        // Each given name is joined to both roots, so the same relative folders are scanned on
        // each side.
        foreach (var dir in list)
        {
            serverDir.Add(Path.Combine(SourceFileHandler.Source, dir));
            clientDir.Add(Path.Combine(DestinationFileHandler.Destination, dir));
        }

        if (GTGlobals.AppStatus.Contains(GTAppStates.SyncPaused))
        {
            _stop();
            return;
        }

        var serverThread = SourceFileHandler.CreateServerThread(_name, serverDir, excludeList, _stop);
        var clientThread = DestinationFileHandler.CreateClientThread(_name, clientDir, excludeList, _stop);
        serverThread.Start();
        clientThread.Start();
        clientThread.Join();
        serverThread.Join();
    }

    private void AddToCopy(GTFileInfo fi, string clientFile)
    {
        _toCopy.TryAdd(fi, clientFile);
    }

    /// <summary>
    /// Directories are skipped. Any exception is logged and reported as a sync error, so one failed
    /// file does not stop the others.
    /// </summary>
    private void CopyFile(KeyValuePair<GTFileInfo, string> kvp, bool alwaysUseCheckSum)
    {
        try
        {
            // Entries whose source is a directory are skipped without copying.
            if (!SourceFileHandler.IsDirectory(kvp.Key.FullName))
                CopyFile(kvp.Key.FullName, kvp.Value, alwaysUseCheckSum);
        }
        catch (Exception e)
        {
            _logger.Error("Error copying file {0} / {1} Couse: {2}", kvp.Key.FullName, kvp.Value, e.Message);
            _logger.Debug(e);
            Messenger.Default.Send(new GTAddSyncResultMessage(new GTSyncError(_name, kvp.Value, e)));
        }
    }

    private void CopyFile(string sourceFileName, string destinationFileName, bool alwaysUseCheckSum)
    {
        // Attempts run for i from 0 to 4, and the loop stops after the first attempt that needs no
        // check or passes it. For example, two checksum mismatches followed by a match copy the
        // file three times; five mismatches lead to the warning at i == 5.
        for (var i = 0; i <= 5; i++)
        {
            if (i == 5)
            {
                _logger.Warn("Error while copying  file {0}", destinationFileName);
                return;
            }

            GTSyncFileUtil.Copy(sourceFileName, destinationFileName, _name);
            if (alwaysUseCheckSum)
            {
                if (DoCheckSumValidation(sourceFileName, destinationFileName, i))
                {
                    break;
                }
            }
            else if (GTGlobals.CmdArgs.GetCmdArg("gardenor:noChecksum").IsEmpty() &&
                     GTGlobals.GetSyncServer.First().CheckSumValidate == GTYesNo.Yes)
            {
                if (DoCheckSumValidation(sourceFileName, destinationFileName, i))
                {
                    break;
                }
            }
            else
            { 
                break;
            }
        }
    }

    private void CopyFiles(bool alwaysUseCheckSum)
    {
        Parallel.ForEach(_toCopy, (kvp, state) =>
        {
            if (GTGlobals.AppStatus.Contains(GTAppStates.SyncPaused))
            {
                _stop();
                state.Break();
            }

            CopyFile(kvp, alwaysUseCheckSum);
            // DoneFile is called for every entry this loop processes, including failed copies.
            _syncher.DoneFile(kvp.Key);
        });
    }

    private void DeleteDirectoriesNotOnServer(IEnumerable<string> relativeServerDirs,
        IEnumerable<string> relativeClientDirs)
    {
        // When a restart is needed, no directories are deleted.
        if (GTGlobals.AppStatus.Contains(GTAppStates.NeedsRestart)) return;
        // Except is a set difference: with destination {a, b} and source {a}, only b is deleted.
        var notOnServer = relativeClientDirs.Except(relativeServerDirs).ToList();
        _logger.Debug("Folder(s) not found on server : {0}", string.Join(",", notOnServer.ToArray()));
        DestinationFileHandler.DeleteDirectories(notOnServer, _stop);
    }

    private void DeleteFilesNotExistsOnServerDir(Action stop)
    {
        // Compares relative file paths, so destination files absent from the source scan are
        // deleted.
        var notOnServer = DestinationFileHandler.MakeFilesRelative().Except(SourceFileHandler.MakeFilesRelative());
        DestinationFileHandler.DeleteFilesNotExistsOnServerDir(_name, notOnServer.ToList(), stop);
    }

    private bool DoCheckSumValidation(string firstFile, string secondFile, int retryCount)
    {
        // When GARDENOR_Update.exe sits beside GARDENOR.exe, its hash is used for that side
        // instead. Each side is checked on its own.
        if (Path.GetFileName(firstFile) == "GARDENOR.exe" &&
            File.Exists(Path.Combine(Path.GetDirectoryName(firstFile) ?? "", "GARDENOR_Update.exe")))
            firstFile = Path.Combine(Path.GetDirectoryName(firstFile) ?? "", "GARDENOR_Update.exe");
        if (Path.GetFileName(secondFile) == "GARDENOR.exe" &&
            File.Exists(Path.Combine(Path.GetDirectoryName(secondFile) ?? "", "GARDENOR_Update.exe")))
            secondFile = Path.Combine(Path.GetDirectoryName(secondFile) ?? "", "GARDENOR_Update.exe");
        var firstHash = GetHashFromFile(firstFile);
        var secondHash = GetHashFromFile(secondFile);
        // Both hashes are hex strings, so an ordinal string comparison is enough.
        if (firstHash == secondHash) return true;
        _logger.Warn("Checksum missmatch. {0} checksum {1}. {2} checksum {3}", firstFile, firstHash,
            secondFile, secondHash);
        _logger.Warn("Copy retry {0}", retryCount + 1);
        return false;
    }

    private static string GetHashFromFile(string fileName)
    {
        using var stream = new BufferedStream(File.OpenRead(fileName));
        // BitConverter gives uppercase hex pairs joined by dashes, such as "AB-CD"; removing the
        // dashes leaves 32 hex characters for an MD5 hash.
        return BitConverter.ToString(new MD5CryptoServiceProvider().ComputeHash(stream)).Replace("-", string.Empty);
    }
}
