/*
 * Extends the read handler with write-side operations: a client thread, directory creation,
 * deletions driven by a difference list, and List-based versions of the folder scans.
 */
using System.Collections.Generic;
using System.Threading;
using Shared.Enums;
using System;

namespace GARDENOR.Sync
{
    public interface IGTSyncFileWriteHandler : IGTSyncFileReadHandler
    {
        Thread CreateClientThread(string name, List<string> listToWatch, string source, List<string> directories, IEnumerable<string> excludeList, Action stop);
        void TryCreateDirectory(string destination, string dir);
        /// <summary>
        /// This overloads the inherited ScanFoldersRecursive, taking a List instead of a
        /// ConcurrentQueue. The SearchExplicitFolder pair below returns a new List rather than
        /// filling a queue.
        /// </summary>
        void ScanFoldersRecursive(string name, IEnumerable<string> dirsToWatch, List<string> directories, Action stop);
        List<string> SearchExplicitFolder(string name, string path);
        List<string> SearchExplicitFolderRecursive(string name, string path);
        void DeleteDirectories(IEnumerable<string> differenceQuery, Action stop, List<string> directories, string destination);
        void DeleteFilesNotExistsOnServerDir(string name, string destination, string source, List<string> differenceQuery, Action stop);

    }
}
