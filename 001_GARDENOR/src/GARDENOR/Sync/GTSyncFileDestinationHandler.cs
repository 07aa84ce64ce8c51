/*
 * Holds the destination side of a sync, which is a root path, a list of directory paths and a
 * queue of files. Each operation is forwarded to a write handler of type H together with that
 * state. The source root is kept only for deleting files that no longer exist on the source.
 * AddRootDir appends to Directories, ScanFolder passes the list to the handler, and the two search
 * methods replace it with the handler's result.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Threading;
using Shared.AppStatus;
using Shared.Sync;
using Shared.Util;
using System;
using System.Threading;
using GARDENOR.Sync;

namespace GARDENOR.Sync
{
    public class GTSyncFileDestinationHandler<H> where H : IGTSyncFileWriteHandler
    {
        private readonly H _handler;
        private readonly string _source;
        /// <summary>
        /// It is settable so a syncher can rebase it, and every later call then passes on the new
        /// root.
        /// </summary>
        public string Destination { get; set; }

        public List<string> Directories { get; set; }

        public ConcurrentQueue<GTFileInfo> Files { get; set; }

        public GTSyncFileDestinationHandler(string destination, string source)
        {
            Destination = destination;
            _source = source;
            Files = new ConcurrentQueue<GTFileInfo>();
            Directories = new List<string>();

            // H needs a public parameterless constructor, and each handler instance gets its own
            // H.
            _handler = Activator.CreateInstance<H>();
        }

        public void AddRootDir()
        {
            Directories.Add(Destination);
        }

        public Thread CreateAnalyzerThread(string name, Action stop)
        {
            return _handler.CreateAnalyzerThread(Directories, Files, stop, name);
        }

        public Thread CreateClientThread(string name, List<string> sourceListToWatch, IEnumerable<string> excludeList, Action stop)
        {
            return _handler.CreateClientThread(name, sourceListToWatch, Destination, Directories, excludeList, stop);
        }

        public void DeleteDirectories(IEnumerable<string> differenceQuery, Action stop)
        {
            _handler.DeleteDirectories(differenceQuery, stop, Directories, Destination);
        }

        public void DeleteFilesNotExistsOnServerDir(string name, List<string> differenceQuery, Action stop)
        {
            _handler.DeleteFilesNotExistsOnServerDir(name, Destination, _source, differenceQuery, stop);
        }

        public IEnumerable<string> GetDirsToWatch(string name, List<string> excludedDirectories, bool unknownFolder)
        {
            return _handler.GetDirsToWatch(name, Destination, excludedDirectories, unknownFolder);
        }

        public IEnumerable<string> MakeFilesRelative()
        {
            return _handler.MakeFilesRelative(Files, Destination);
        }

        public IEnumerable<string> MakeRelative()
        {
            return _handler.MakeRelative(Directories, Destination);
        }

        public int ScanFolder(string name, IEnumerable<string> clientDirsToWatch, Action stop)
        {
            _handler.ScanFoldersRecursive(name, clientDirsToWatch, Directories, stop);
            // The count covers the whole list after the call, including any entries that were
            // there before it.
            return Directories.Count;
        }

        public void SearchExplicitFolder(string name, string path)
        {
            // Replaces the list, discarding anything AddRootDir or an earlier scan put there; the
            // recursive form below does the same.
            Directories = _handler.SearchExplicitFolder(name, path);
        }

        public void SearchExplicitFolderRecursive(string name, string path)
        {
            Directories = _handler.SearchExplicitFolderRecursive(name, path);
        }

        public void TryCreateDirectory(string dir)
        {
            _handler.TryCreateDirectory(Destination, dir);
        }
    }
}
