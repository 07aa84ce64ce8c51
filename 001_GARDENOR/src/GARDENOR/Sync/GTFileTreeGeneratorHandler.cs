/*
 * Serves the read side of a sync from the in-memory lists GTFileTreeHelper.Files and
 * GTFileTreeHelper.Folders instead of scanning the disk; only CheckForLockFile and GetFileStream
 * touch the file system. The scan methods reload both lists into _files and _folders, and most
 * then replace them with a narrowed subset. As a result, IsDirectory and the analyzer thread see
 * only what the last scan kept, and a scan must run before either is used. Path matching mostly
 * ignores case.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GARDENOR.Shared.Sync.Impl.FileTree;
using GalaSoft.MvvmLight.Messaging;
using NLog;
using Shared;
using Shared.AppStatus;
using Shared.Extensions;
using Shared.Sync;
using Shared.Sync.Result;

namespace GARDENOR.Sync
{
    public class GTFileTreeGeneratorHandler : IGTSyncFileReadHandler
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private const string CheckingFolder = "Checking folder {0}";

        /// <summary>
        /// Working copy of the tree's files, loaded by GetFilesAndFolders and narrowed by the scan
        /// methods; it is null until the first scan.
        /// </summary>
        private List<GTFileInfo> _files;

        /// <summary>
        /// Working copy of the tree's folders, which GetDirsToWatch and the scan methods overwrite;
        /// it is null until the first scan.
        /// </summary>
        private List<string> _folders;

        /// <summary>
        /// Makes the same cut as the disk handler: root "C:\src" and file "C:\src\a\b.txt" give
        /// "a\b.txt".
        /// </summary>
        public IEnumerable<string> MakeFilesRelative(IEnumerable<GTFileInfo> directories, string rootPath)
        {
            return directories.Select(fi => fi.FullName.Substring(rootPath.Length)
                .TrimStart(Path.DirectorySeparatorChar)).ToList();
        }

        /// <summary>
        /// The root, matched ignoring case, maps to an empty string; any other path loses the root
        /// plus one separator.
        /// </summary>
        public List<string> MakeRelative(IEnumerable<string> directories, string rootPath)
        {
            return directories
                .Select(dir => string.Equals(dir, rootPath, StringComparison.OrdinalIgnoreCase) ? "" : dir.Substring(rootPath.Length + 1)).ToList();
        }

       
        /// <summary>
        /// Reloads the tree and stores the result in _folders, so after this call IsDirectory
        /// answers only for these top folders.
        /// </summary>
        public IEnumerable<string> GetDirsToWatch(string name, string path, List<string> excludedDirectories, bool unknownFolder)
        {
            GetFilesAndFolders();
            // Like the disk handler, only the folders directly below path are candidates, so the
            // subfolders of an excluded folder stay out. With unknownFolder false, only known
            // folders that are not excluded pass. A filter exception counts as a pass.
            var foldersToWatch = _folders.Where(x => string.Equals(Path.GetDirectoryName(x), path, StringComparison.OrdinalIgnoreCase))
                .Where(!unknownFolder  ? IsNotExcludedAndKnown(name, excludedDirectories, path) : IsNotExcluded(name, excludedDirectories, path)).ToList();
            foldersToWatch.Remove(path);
            // RemoveAll changes foldersToWatch, so the loop walks over a copy instead.
            var stShortList = new List<string>(foldersToWatch);
            foreach (var st in stShortList)
            {
                // Keeps only the topmost folders: a folder is dropped when another kept one is its
                // prefix, e.g. "C:\a" removes "C:\a\b". This StartsWith is case-sensitive and
                // needs a separator after the prefix, so "C:\ab" stays.
                foldersToWatch.RemoveAll(u => !string.Equals(st, u, StringComparison.OrdinalIgnoreCase) 
                                              && u.StartsWith(st + Path.DirectorySeparatorChar));
            }

            _folders = foldersToWatch;
            return _folders;
        }



        public bool CheckForLockFile(string source)
        {
            Logger.Debug("Checking lock file");
            var lockFile = Path.Combine(source, ".lock");
            return File.Exists(lockFile) && (DateTime.UtcNow - new FileInfo(lockFile).CreationTimeUtc).TotalMinutes < 5;
        }

        /// <summary>
        /// Answers from _folders with a case-sensitive exact match, so the answer depends on which
        /// scan ran last.
        /// </summary>
        public bool IsDirectory(string fullPath)
        {
            return _folders.Contains(fullPath);
        }

        public FileStream GetFileStream(string path)
        {
            return File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        }

        /// <summary>
        /// Returns an unstarted thread that, for each folder, queues the entries of _files whose
        /// DirectoryName equals that folder (ignoring case) and skips any the queue already holds.
        /// _files is read when the thread runs, so a scan made in between changes what gets queued.
        /// </summary>
        public Thread CreateAnalyzerThread(IEnumerable<string> directoryList, ConcurrentQueue<GTFileInfo> fileList, Action stop, string name)
        {
            var analyzerThread = new Thread(() =>
            {
                foreach (var dir in directoryList)
                {
                    try
                    {
                        fileList.AddRange(_files.Where(x => x.DirectoryName.Equals(dir, StringComparison.OrdinalIgnoreCase) && !fileList.Contains(x)).ToList());
                        if (!GTGlobals.AppStatus.Contains(GTAppStates.SyncPaused))
                        {
                            continue;
                        }
                        stop();
                        return;

                    }
                    catch (Exception e)
                    {
                        Messenger.Default.Send(new GTAddSyncResultMessage(new GTSyncError(name, dir, e)));
                        Logger.Error("Error: Error during sync Cause: {0}", e.Message);
                        Logger.Debug(e);
                    }
                }
            });
            return analyzerThread;
        }

        /// <summary>
        /// Reloads the tree and narrows _folders and _files to paths starting with any watched root
        /// at once, before the thread starts. The prefix test has no separator, so root "C:\a" also
        /// keeps "C:\ab". The thread then queues each root and its non-excluded folders.
        /// </summary>
        public Thread CreateServerThread(string name, List<string> listToWatch, string source,
            ConcurrentQueue<string> directories, IEnumerable<string> excludeList, Action stop)
        {
            GetFilesAndFolders();
                _folders = _folders.Where(x => listToWatch.Any(watch => x.StartsWith(watch, StringComparison.OrdinalIgnoreCase))).ToList();
                _files = _files.Where(x => listToWatch.Any(watch => x.FullName.StartsWith(watch, StringComparison.OrdinalIgnoreCase))).ToList();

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
                    var files = _folders.Where(d =>
                    {
                        try
                        {
                            Logger.Debug(CheckingFolder, d);
                            // IsExcluded turns its own errors into true, so a folder it cannot cut
                            // against source is dropped here. If the tree lists the root itself,
                            // the root passes this test and is queued twice.
                            return !IsExcluded(name, excludeList, d, source) && d.StartsWith(watchDir, StringComparison.OrdinalIgnoreCase);
                        }
                        catch (Exception ex)
                        {
                            Logger.Debug(ex);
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
            }))
            { Name = $"ServerThread_{name}" };
            return serverThread;
        }
        /// <summary>
        /// Runs on the caller's thread, has no pause check and never calls stop. Folders and files
        /// under each root are collected by a case-insensitive prefix test, so a folder under two
        /// overlapping roots is added twice. _folders then becomes the whole queue, including
        /// entries it held before the call, and _files becomes the collected files. A null queue
        /// returns before the tree is reloaded.
        /// </summary>
        public void ScanFoldersRecursive(string name, IEnumerable<string> dirsToWatch,
            ConcurrentQueue<string> directories, Action stop)
        {
            if(directories== null) return;
            GetFilesAndFolders();

            var f = new List<GTFileInfo>();

            foreach (var path in dirsToWatch)
            {
                directories.AddRange(_folders.Where(x => !x.IsEmpty() && x.StartsWith(path, StringComparison.OrdinalIgnoreCase)));
                f.AddRange(_files.Where(x => !x.FullName.IsEmpty() && x.FullName.StartsWith(path, StringComparison.OrdinalIgnoreCase)));
            }

            _folders = new List<string>(directories);
            _files = f;
        }


        /// <summary>
        /// Queues folders strictly below path: the appended separator leaves out path itself and
        /// siblings such as path plus "x". The tree is reloaded before the null check and, unlike
        /// in SearchExplicitFolder, is not narrowed.
        /// </summary>
        public void SearchExplicitFolderRecursive(string name, string path, ConcurrentQueue<string> directories)
        {
            GetFilesAndFolders();
            if(directories== null) return;
            directories.AddRange(_folders.Where(x => !x.IsEmpty() && x.StartsWith(path + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// Queues path only when the tree lists it, narrows _files to the files directly in path,
        /// and sets _folders to the whole queue.
        /// </summary>
        public void SearchExplicitFolder(string name, string path, ConcurrentQueue<string> directories)
        {
            if(directories== null) return;
            GetFilesAndFolders();
            var f = new List<GTFileInfo>();

            directories.AddRange(_folders.Where(x => !x.IsEmpty() && string.Equals(x, path, StringComparison.OrdinalIgnoreCase)));
            // Matches files whose directory is exactly path.
            f.AddRange(_files.Where(x => !x.DirectoryName.IsEmpty()  && string.Equals(x.DirectoryName, path, StringComparison.OrdinalIgnoreCase)));
            
            _folders = new List<string>(directories);
            _files = f;
        }

        /// <summary>
        /// Resets the working lists to the helper's full tree, dropping any narrowing from earlier
        /// calls.
        /// </summary>
        private void GetFilesAndFolders()
        {
            _files = GTFileTreeHelper.Files;
            _folders = GTFileTreeHelper.Folders;
        }

        /// <summary>
        /// Example with origin "C:\src" and target "C:\src\logs\old": entry "logs" matches by the
        /// second test, since "logs\old" starts with "logs\"; entry "src\logs" matches by the
        /// third, since the target relative to "C:\" is "src\logs\old". Any exception, such as a
        /// drive root as origin, counts as excluded.
        /// </summary>
        private static bool IsExcluded(string name, IEnumerable<string> excludedDirList, string target, string origin)
        {
            try
            {
                var r = excludedDirList != null && excludedDirList.Any(d =>
                {
                    // Three tests: exact match relative to origin, a folder below d relative to
                    // origin, or a prefix match relative to origin's parent (so d may start with
                    // origin's own name). A target not longer than origin makes Substring throw.
                    return target.Substring(origin.Length + 1)
                        .Equals(d, StringComparison.OrdinalIgnoreCase)
                    || target.Substring(origin.Length + 1)
                        .StartsWith(d + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase)
                    || target.Substring(Directory.GetParent(origin).FullName.Length + 1)
                        .StartsWith(d, StringComparison.OrdinalIgnoreCase);
                });
                if (r)
                    Logger.Debug("Folder {0} not handeld by {1}.", target, name);
                return r;
            }
            catch
            {
                return true; //to be save
            }
        }

        /// <summary>
        /// Uses a prefix match ignoring case, unlike the exact match in the disk handler: entry
        /// "Data" accepts "Data", "Data\x" and also "Data2". A folder no longer than source makes
        /// Substring throw, and the calling filter turns that into a pass.
        /// </summary>
        private static bool IsKnownFolder(string folder, string source)
        {
            
            return GTAppConsts.KnownFolder?.Any(d =>
                folder.Substring(source.Length + 1)
                    .StartsWith(d, StringComparison.OrdinalIgnoreCase)) ?? false;
        }

        /// <summary>
        /// IsExcluded already catches its own errors and returns true, so a folder it cannot test
        /// is filtered out here rather than kept.
        /// </summary>
        private static Func<string, bool> IsNotExcluded(string name, IReadOnlyCollection<string> excludedDirectories, string rootDir) =>
            d =>
            {
                try
                {
                    Logger.Debug(CheckingFolder, d);
                    var excluded = IsExcluded(name, excludedDirectories, d, rootDir);
                    return !excluded;
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                    return true;
                }
            };

        /// <summary>
        /// Keeps a folder that is not excluded and is known. An error from IsKnownFolder lands in
        /// the catch and keeps the folder.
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
