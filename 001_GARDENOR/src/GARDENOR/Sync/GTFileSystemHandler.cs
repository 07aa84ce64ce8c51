/*
 * Reads and writes a sync on the real file system. It lists folders through
 * GTPathUtil.GetDirectoriesSafe, lists each folder's files on a background thread, turns absolute
 * paths into paths relative to a root, and deletes destination folders and files that are missing
 * on the source. The scan methods use Parallel.ForEach and add to a caller's ConcurrentQueue, or
 * to a List under a lock, so entries from different roots come in no fixed order. Loops check
 * GTGlobals.AppStatus for SyncPaused and call the caller's stop action before leaving. Methods
 * that create threads return them unstarted.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using GalaSoft.MvvmLight.Messaging;
using Shared;
using Shared.AppStatus;
using Shared.Extensions;
using Shared.Sync;
using Shared.Sync.Result;
using Shared.Util;

namespace GARDENOR.Sync
{
    public class GTFileSystemHandler : IGTSyncFileWriteHandler, IGTSyncFileReadHandler
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private const string CheckingFolder = "Checking folder {0}";

        /// <summary>
        /// Cuts rootPath's length off each full name: root "C:\src" and file "C:\src\a\b.txt" give
        /// "a\b.txt". A root given with a trailing separator gives the same result.
        /// </summary>
        public IEnumerable<string> MakeFilesRelative(IEnumerable<GTFileInfo> directories, string rootPath)
        {
            // Trims the leading separator; the root must be a prefix of each path.
            return directories.Select(fi => fi.FullName.Substring(rootPath.Length).TrimStart(Path.DirectorySeparatorChar)).ToList();
        }

        /// <summary>
        /// The root itself maps to an empty string, and any other path loses the root plus one
        /// separator, so "C:\src\a" becomes "a". The root test is case-sensitive. rootPath must not
        /// end in a separator, or the first character of each name is cut off.
        /// </summary>
        public List<string> MakeRelative(IEnumerable<string> directories, string rootPath)
        {
            return directories
                .Select(dir => string.Equals(dir, rootPath) ? "" : dir.Substring(rootPath.Length + 1)).ToList();
        }

        /// <summary>
        /// Returns an unstarted thread that walks directoryList in order and queues, as GTFileInfo,
        /// the files directly inside each folder but not those in its subfolders. The pause check
        /// runs after a folder's files are queued, so that folder is complete before stop is
        /// called. An error on one folder is reported and logged, and the walk goes on with the
        /// next folder.
        /// </summary>
        public Thread CreateAnalyzerThread(IEnumerable<string> directoryList, ConcurrentQueue<GTFileInfo> fileList, Action stop, string name)
        {
            var analyzerThread = new Thread(() =>
            {
                foreach (var dir in directoryList)
                {
                    try
                    {
                        var directoryInfo = new DirectoryInfo(dir);
                        fileList.AddRange(directoryInfo.GetFiles().AsGtFileInfo());
                        if (!GTGlobals.AppStatus.Contains(GTAppStates.SyncPaused))
                        {
                            continue;
                        }
                        stop();
                        return;

                    }
                    catch (Exception e)
                    {
                        // Broadcasts the failure as a sync result through the MVVM Light default
                        // messenger, tagged with the syncher name and the folder.
                        Messenger.Default.Send(new GTAddSyncResultMessage(new GTSyncError(name, dir, e)));
                        Logger.Error("Error: Error during sync Cause: {0}", e.Message);
                        Logger.Debug(e);
                    }
                }
            });
            return analyzerThread;
        }



        /// <summary>
        /// Deletes each folder, named by a relative path in differenceQuery, under destination and
        /// removes it from the caller's directories list. The pause check comes before each folder,
        /// so nothing more is touched once a pause is seen.
        /// </summary>
        public void DeleteDirectories(IEnumerable<string> differenceQuery, Action stop,
            List<string> directories, string destination)
        {
            foreach (var delDir in differenceQuery)
            {
                if (GTGlobals.AppStatus.Contains(GTAppStates.SyncPaused))
                {
                    stop();
                    return;
                }
                var localPath = Path.Combine(destination, delDir);
                // Removal uses the absolute path and happens before the existence check. The list
                // must therefore hold absolute paths, and it is pruned even for folders already
                // gone from disk.
                directories.Remove(localPath);
                if (!GTFileUtil.DirectoryExists(localPath))
                {
                    continue;
                }
                //we do not delete the x86 and x64 folders beside our own executable
                try
                {
                    // Folders named x86 or x64 beside the executable, and the folders below them,
                    // are always kept; any other path is deleted recursively. Failures, including a
                    // null directory name, are swallowed.
                    if (!(localPath + Path.DirectorySeparatorChar).StartsWith(
                        Path.Combine(Path.GetDirectoryName(GTAppUtil.GetExecutable(GTAppUtil.GetRootDir()))
                                ?? throw new InvalidOperationException(), "x86") + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase)
                        &&
                        !(localPath + Path.DirectorySeparatorChar).StartsWith(
                            Path.Combine(
                                Path.GetDirectoryName(GTAppUtil.GetExecutable(GTAppUtil.GetRootDir()))
                                    ?? throw new InvalidOperationException(), "x64") + Path.DirectorySeparatorChar,
                            StringComparison.OrdinalIgnoreCase))
                    {
                        Logger.Debug("Deleting folder {0}", localPath);
                        GTFileUtil.DeleteFolder(localPath, true);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Deletes the destination files whose relative paths are in differenceQuery. Nothing
        /// happens while a restart is pending. A missing source folder only calls stop, so an
        /// unreachable source never leads to destination files being deleted.
        /// </summary>
        public void DeleteFilesNotExistsOnServerDir(string name, string destination, string source, List<string> differenceQuery, Action stop)
        {
            if (GTGlobals.AppStatus.Contains(GTAppStates.NeedsRestart)) return;
            if (!GTFileUtil.DirectoryExists(source))
            {
                stop();
                return;
            }
            Logger.Debug("Files(s) not found on server : {0}", string.Join(",", differenceQuery));
            foreach (var file in differenceQuery)
            {
                if (GTGlobals.AppStatus.Contains(GTAppStates.SyncPaused))
                {
                    stop();
                    return;
                }

                var fullPath = Path.Combine(destination, file);
                GTSyncFileUtil.Delete(fullPath, name);
            }
        }


        /// <summary>
        /// Queues every folder below path at any depth; path itself is not queued.
        /// </summary>
        public void SearchExplicitFolderRecursive(string name, string path, ConcurrentQueue<string> directories)
        {
            directories.AddRange(GTPathUtil.GetDirectoriesSafe(name, path, "*", SearchOption.AllDirectories));
        }

        /// <summary>
        /// Queues path alone without looking at the disk, unlike the list overload below, which
        /// checks the folder and creates it if missing.
        /// </summary>
        public void SearchExplicitFolder(string name, string path, ConcurrentQueue<string> directories)
        {
            directories.Enqueue(path);
        }

        /// <summary>
        /// Returns a one-item list holding path when the folder exists. Otherwise it creates the
        /// folder and returns an empty list, so the caller gets no folders for it on this call.
        /// </summary>
        public List<string> SearchExplicitFolder(string name, string path)
        {
            var definedRootDirectories = new List<string>();
            if (GTFileUtil.DirectoryExists(path))
                definedRootDirectories.Add(path);
            else
                Directory.CreateDirectory(path);

            return definedRootDirectories;
        }


        /// <summary>
        /// Like the list overload of SearchExplicitFolder, but returns the folders below path at
        /// any depth and never path itself. A missing path is created and yields an empty list.
        /// </summary>
        public List<string> SearchExplicitFolderRecursive(string name, string path)
        {
            var definedRootDirectories = new List<string>();
            if (GTFileUtil.DirectoryExists(path))
                definedRootDirectories.AddRange(GTPathUtil.GetDirectoriesSafe(name, path, "*", SearchOption.AllDirectories));
            else
                Directory.CreateDirectory(path);

            return definedRootDirectories;
        }

        /// <summary>
        /// Returns an unstarted thread that scans the watched roots in parallel. For each root that
        /// exists, it queues the root and every folder below it that IsExcluded does not reject.
        /// Roots missing on disk are skipped, and errors are logged at debug level.
        /// </summary>
        public Thread CreateServerThread(string name, List<string> listToWatch, string source,
            ConcurrentQueue<string> directories, IEnumerable<string> excludeList, Action stop)
        {
            var serverThread = new Thread(() => Parallel.ForEach(listToWatch, (watchDir, state) =>
            {
                if (GTGlobals.AppStatus.Contains(GTAppStates.SyncPaused))
                {
                    stop();
                    state.Break();
                }

                Logger.Debug(CheckingFolder, watchDir);
                try
                {
                    if (!GTFileUtil.DirectoryExists(watchDir))
                        return;

                    var files = GTPathUtil.GetDirectoriesSafe(name, watchDir, "*", SearchOption.AllDirectories).Where(d =>
                    {
                        try
                        {
                            Logger.Debug(CheckingFolder, d);
                            // Exclusions are matched relative to source, not to watchDir. A folder
                            // whose test throws is kept.
                            return !IsExcluded(name, excludeList, d, source);
                        }
                        catch (Exception e)
                        {
                            Logger.Debug(e);
                        }

                        return true;
                    }).ToList();
                    Logger.Info("Found folder {1} below {0}", watchDir, files.Count);
                    directories.Enqueue(watchDir);
                    directories.AddRange(files);
                }
                catch (Exception e)
                {
                    Logger.Debug(e);
                }
            }));
            return serverThread;
        }

        /// <summary>
        /// Runs the same scan as CreateServerThread, but without the exclusion filter, adding to a
        /// List and logging errors at error level.
        /// </summary>
        public Thread CreateClientThread(string name, List<string> listToWatch, string source, List<string> directories, IEnumerable<string> excludeList, Action stop)
        {
            var clientThread = new Thread(() => Parallel.ForEach(listToWatch, (watchDir, state) =>
            {
                if (GTGlobals.AppStatus.Contains(GTAppStates.SyncPaused))
                {
                    stop();
                    state.Break();

                }

                Logger.Debug(CheckingFolder, watchDir);
                try
                {
                    if (!GTFileUtil.DirectoryExists(watchDir))
                        return;


                    var files = GTPathUtil.GetDirectoriesSafe(name, watchDir, "*", SearchOption.AllDirectories);
                    // Parallel.ForEach iterations add to a plain List under a lock on it.
                    lock (directories)
                    {
                        directories.Add(watchDir);
                        directories.AddRange(files);
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                }
            }));
            return clientThread;
        }

        /// <summary>
        /// Only folders directly under path are candidates. With unknownFolder false, a folder must
        /// be both not excluded and listed in GTAppConsts.KnownFolder; with it true, not being
        /// excluded is enough.
        /// </summary>
        public IEnumerable<string> GetDirsToWatch(string name, string path, List<string> excludedDirectories, bool unknownFolder)
        {
            return GTPathUtil.GetDirectoriesSafe(name, path, "*", SearchOption.TopDirectoryOnly).Where(!unknownFolder  ? IsNotExcludedAndKnown(name, excludedDirectories, path) : IsNotExcluded(name, excludedDirectories, path)).ToList();
        }

        /// <summary>
        /// Runs on the caller's thread and returns once every root is scanned. Unlike
        /// CreateServerThread, it makes no existence check and applies no exclusion filter. A root
        /// that fails is logged, and the other roots still run.
        /// </summary>
        public void ScanFoldersRecursive(string name, IEnumerable<string> dirsToWatch,
            ConcurrentQueue<string> directories, Action stop)
        {
            Parallel.ForEach(dirsToWatch, (watchDir, state) =>
            {
                if (GTGlobals.AppStatus.Contains(GTAppStates.SyncPaused))
                {
                    stop();
                    state.Break();
                }

                Logger.Debug(CheckingFolder, watchDir); 
                try
                {
                    var files = GTPathUtil.GetDirectoriesSafe(name, watchDir, "*", SearchOption.AllDirectories);
                    Logger.Info("Found folder {1} below {0}", watchDir, files.Count);
                    directories.Enqueue(watchDir);
                    directories.AddRange(files);
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                }
            });
        }

        /// <summary>
        /// Same as the queue version, but several iterations add to the List under a lock on it.
        /// </summary>
        public void ScanFoldersRecursive(string name, IEnumerable<string> dirsToWatch,
            List<string> directories, Action stop)
        {
            Parallel.ForEach(dirsToWatch, (watchDir, state) =>
            {
                if (GTGlobals.AppStatus.Contains(GTAppStates.SyncPaused))
                {
                    stop();
                    state.Break();
                }

                Logger.Debug(CheckingFolder, watchDir); 
                try
                {
                    var files = GTPathUtil.GetDirectoriesSafe(name, watchDir, "*", SearchOption.AllDirectories);
                    Logger.Info("Found folder {1} below {0}", watchDir, files.Count);
                    lock (directories)
                    {
                        directories.Add(watchDir);
                        directories.AddRange(files);
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                }
            });
        }

        /// <summary>
        /// Creates destination\dir only when it is missing. Any error is logged at debug level and
        /// not passed on, so the caller cannot tell a failed create from a success.
        /// </summary>
        public void TryCreateDirectory(string destination, string dir)
        {
            try
            {
                var localFolder = Path.Combine(destination, dir);
                if (!GTFileUtil.DirectoryExists(localFolder))
                    GTSyncFileUtil.CreateDirectory(localFolder);
            }
            catch (Exception e)
            {
                Logger.Debug(e);
            }
        }

        /// <summary>
        /// FileShare.ReadWrite lets other handles keep reading and writing the file while this
        /// read-only stream is open. The caller owns the stream and must dispose it.
        /// </summary>
        public FileStream GetFileStream(string path)
        {
            return File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        }

        /// <summary>
        /// True only when source\.lock exists and was created less than five minutes ago by UTC
        /// time; a lock file created seven minutes ago gives false.
        /// </summary>
        public bool CheckForLockFile(string source)
        {
            var lockFile = Path.Combine(source, ".lock");
            return File.Exists(lockFile) && (DateTime.UtcNow - new FileInfo(lockFile).CreationTimeUtc).TotalMinutes < 5;
        }

        /// <summary>
        /// Reads the attributes from disk, so the path must exist; File.GetAttributes throws
        /// otherwise.
        /// </summary>
        public bool IsDirectory(string fullPath)
        {
            var attr = File.GetAttributes(fullPath);
            return attr.HasFlag(FileAttributes.Directory);
        }

        /// <summary>
        /// Example: with origin "C:\src", entry "cache" and target "C:\src\cache\tmp", the relative
        /// path "cache\tmp" starts with "cache\" and is excluded, while "C:\src\cachex" is not. A
        /// null list excludes nothing.
        /// </summary>
        private static bool IsExcluded(string name, IEnumerable<string> excludedDirList, string target, string origin)
        {
            var r = excludedDirList != null && excludedDirList.Any(d =>
            {
                // Case-sensitive match on the path relative to origin: the excluded folder itself
                // and every folder below it; target must lie below origin.
                var relative = new DirectoryInfo(target).FullName.Substring(origin.Length + 1);
                return relative.Equals(d) || relative.StartsWith(d + Path.DirectorySeparatorChar, StringComparison.Ordinal);
            });
            if (r)
                Logger.Debug("Folder {0} not handeld by {1}.", target, name);
            return r;
        }

        /// <summary>
        /// True only when the folder's path relative to source exactly equals a
        /// GTAppConsts.KnownFolder entry, compared case-sensitively. A null KnownFolder gives
        /// false.
        /// </summary>
        private static bool IsKnownFolder(string folder, string source)
        {
            
            return GTAppConsts.KnownFolder?.Any(d =>
                new DirectoryInfo(folder).FullName.Substring(source.Length + 1)
                    .Equals(d)) ?? false;
        }

        /// <summary>
        /// Builds the filter used when unknown folders are allowed. A folder passes unless an
        /// exclusion matches it; a folder whose test throws, such as a path no longer than rootDir,
        /// passes too.
        /// </summary>
        private static Func<string, bool> IsNotExcluded(string name, IReadOnlyCollection<string> excludedDirectories, string rootDir) =>
            d =>
            {
                try
                {
                    Logger.Debug(CheckingFolder, d);
                    return !IsExcluded(name, excludedDirectories, d, rootDir);
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                    return true;
                }
            };

        /// <summary>
        /// Builds the filter for known folders only: the result is true when the folder is not
        /// excluded and is known. An exception also gives true, so the folder is kept.
        /// </summary>
        private static Func<string, bool> IsNotExcludedAndKnown(string name, IReadOnlyCollection<string> excludedDirectories,
            string rootDir) => d =>
        {
            try
            {
                Logger.Debug(CheckingFolder, d);
                var excluded = !IsExcluded(name, excludedDirectories, d, rootDir) && IsKnownFolder(d, rootDir);
                if (excluded)
                    Logger.Debug("Custom folder {0} is excluded by {1}.", d, name);
                return excluded;
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return true;
            }
        };
    }
}
