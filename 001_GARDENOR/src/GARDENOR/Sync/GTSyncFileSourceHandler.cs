/*
 * Read-side counterpart of the destination handler that keeps the source root, a queue of
 * directories and a queue of files. It delegates scanning, thread creation, relative paths, the
 * lock-file check and stream opening to a read handler of type H. Unlike the destination side, its
 * Directories queue is handed to the handler instead of being replaced. Its two search methods
 * call the stop callback and do nothing else when the source root is missing.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using GalaSoft.MvvmLight.Threading;
using Shared.AppStatus;
using Shared.Sync;
using Shared.Util;
using System.Threading;
using GARDENOR.Sync;

namespace GARDENOR.Sync
{
    public class GTSyncFileSourceHandler<H> where H : IGTSyncFileReadHandler
    {
        private readonly H _handler;
        public ConcurrentQueue<string> Directories { get; set; }
        public ConcurrentQueue<GTFileInfo> Files { get; set; }

        public string Source { get; set; }

        public GTSyncFileSourceHandler(string source)
        {
            Source = source;
            Files = new ConcurrentQueue<GTFileInfo>();
            Directories = new ConcurrentQueue<string>();

            // H needs a public parameterless constructor, and each handler instance gets its own
            // H.
            _handler = Activator.CreateInstance<H>();
        }

        public void AddRootDir()
        {
            Directories.Enqueue(Source);
        }

        public bool CheckForLockFile()
        {
            return _handler.CheckForLockFile(Source);
        }

        public Thread CreateAnalyzerThread(string name, Action stop)
        {
            return _handler.CreateAnalyzerThread(Directories, Files, stop, name);
        }

        public Thread CreateServerThread(string name, List<string> sourceListToWatch, IEnumerable<string> excludeList, Action stop)
        {
            return _handler.CreateServerThread(name, sourceListToWatch, Source, Directories, excludeList, stop);
        }

        public IEnumerable<string> GetDirsToWatch(string name, List<string> excludedDirectories, bool unknownFolder)
        {
            return _handler.GetDirsToWatch(name, Source, excludedDirectories, unknownFolder);
        }

        public FileStream GetFileReadStream(KeyValuePair<GTFileInfo, string> kvp)
        {
            // Opens the file named by the key's FullName, and the pair's string Value is not used
            // here.
            return _handler.GetFileStream(kvp.Key.FullName);
        }

        public bool IsDirectory(string fullPath)
        {
            return _handler.IsDirectory(fullPath);
        }

        public IEnumerable<string> MakeFilesRelative()
        {
            return _handler.MakeFilesRelative(Files, Source);
        }

        public List<string> MakeRelative()
        {
            return _handler.MakeRelative(Directories, Source);
        }

        public int ScanFolder(string name, IEnumerable<string> dirsToWatch, Action stop)
        {
            _handler.ScanFoldersRecursive(name, dirsToWatch, Directories, stop);
            // The count covers the whole queue after the call, including entries such as the root
            // from AddRootDir.
            return Directories.Count;
        }

        public void SearchExplicitFolder(string name, string path, Action stop)
        {
            // With no source root, stop() is called and Directories is left unchanged.
            if (!GTFileUtil.DirectoryExists(Source))
            {
                stop();
                return;
            }
            // The existing queue is passed to the handler instead of being replaced.
            _handler.SearchExplicitFolder(name, path, Directories);
        }

        public void SearchExplicitFolderRecursive(string name, string path, Action stop)
        {
            if (!GTFileUtil.DirectoryExists(Source))
            {
                stop();
                return;
            }
            _handler.SearchExplicitFolderRecursive(name, path, Directories);
        }
    }
}
