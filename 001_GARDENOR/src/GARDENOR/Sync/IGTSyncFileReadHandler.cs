/*
 * Declares the read-side file operations for folder syncing. These check for a lock file, build
 * analyzer and server threads, collect the directories to watch, and scan folders into queues.
 * They also turn paths into relative form and open file streams. Scan results go into
 * ConcurrentQueue instances, a collection type built for concurrent adds and takes.
 */
using Shared.Sync;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Shared.Enums;

namespace GARDENOR.Sync
{
    public interface IGTSyncFileReadHandler
    {
        bool CheckForLockFile(string source);
        Thread CreateAnalyzerThread(IEnumerable<string> directoryList, ConcurrentQueue<GTFileInfo> fileList, System.Action stop, string name);
        Thread CreateServerThread(string name, List<string> listToWatch, string source, ConcurrentQueue<string> directories, IEnumerable<string> excludeList, System.Action stop);
        /// <summary>
        /// MakeRelative takes path strings and returns a List. MakeFilesRelative takes GTFileInfo
        /// objects and returns an IEnumerable of strings.
        /// </summary>
        List<string> MakeRelative(IEnumerable<string> directories, string rootPath);
        IEnumerable<string> MakeFilesRelative(IEnumerable<GTFileInfo> directories, string rootPath);
        IEnumerable<string> GetDirsToWatch(string name, string path, List<string> excludedDirectories, bool unknownFolder);
        void ScanFoldersRecursive(string name, IEnumerable<string> dirsToWatch, ConcurrentQueue<string> directories, System.Action stop);
        void SearchExplicitFolder(string name, string path, ConcurrentQueue<string> directories);
        void SearchExplicitFolderRecursive(string name, string path, ConcurrentQueue<string> directories);
        bool IsDirectory(string fullPath);
        FileStream GetFileStream(string path);

    }
}
