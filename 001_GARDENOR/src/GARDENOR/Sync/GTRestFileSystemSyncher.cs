/*
 * Defines a file syncer with GTFileSystemHandler on both sides under SystemSyncRunning.
 * CheckFilesToCopy waits briefly while the database sync status is set, then runs the recursive
 * search with four top-level folders excluded. It then strips the Database, Projects, Standard,
 * Units and Users folders under Configuration, and everything below them, from both handlers'
 * directory lists. The filtered source list goes back as a ConcurrentQueue and the destination
 * list as a List, and FindDifferences runs last.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using GalaSoft.MvvmLight.Messaging;
using Shared;
using Shared.AppStatus;

namespace GARDENOR.Sync
{
    /// <summary>
    /// The platform syncer excludes the whole Configuration folder from its search. This class
    /// keeps Configuration in the search and removes only five named children by path, so any other
    /// Configuration contents stay in both lists.
    /// </summary>
    internal class GTRestFileSystemSyncher : GTGenericFileSyncher<GTFileSystemHandler, GTFileSystemHandler>, IGTNeededFileSyncher
    {
        /// <summary>
        /// Passes SystemSyncRunning, the same state the platform and configuration sub-folder
        /// syncers use; the toolkit syncers pass CreoSyncRunning.
        /// </summary>
        public GTRestFileSystemSyncher() : base("Rest Syncher", GTAppStates.SystemSyncRunning)
        {
        }

        /// <summary>
        /// The steps run in a fixed order: wait, search, filter the source, filter the destination,
        /// compare. The filters read Directories and the Source and Destination roots as the search
        /// call leaves them, so they must stay after it and before FindDifferences.
        /// </summary>
        protected override void CheckFilesToCopy()
        {
            // Counter that caps the wait loop below at 100 passes.
            var i = 0;

            // Polls the shared GTGlobals.AppStatus for DbIsSyncing. Each pass sleeps 10 ms, so the
            // wait lasts at most about 100 × 10 = 1000 ms plus scheduling delay. When the cap is
            // reached, the method continues even if DbIsSyncing is still present. If the status is
            // absent on entry, no sleep happens.
            while (GTGlobals.AppStatus.Contains(GTAppStates.DbIsSyncing) && i < 100)
            {
                // Blocks the calling thread. The loop ends only when a re-check misses DbIsSyncing
                // or the counter reaches 100.
                Thread.Sleep(10);
                i++;
            }

            // Runs the base recursive search with apps, data, userdata and software excluded and
            // the flag set to true; the platform syncer passes false and a different list.
            // Configuration is not excluded here, so any Configuration entries the search yields
            // reach the path filters below.
            SearchFoldersRecursiveWithExcludeList(new List<string>
                                                      {
                                                          "apps", "data", "userdata",
                                                          "software"
                                                      },
                                                  true);
            // Collects the source directories that pass every filter, in the order they are
            // enumerated. Afterwards it replaces SourceFileHandler.Directories as a whole.
            var queue = new ConcurrentQueue<string>();
            foreach (var serverDirectory in SyncWorker.SourceFileHandler.Directories.Where(serverDirectory =>
                                                                                                     !serverDirectory.Equals(
                                                                                                         Path.Combine(
                                                                                                             SyncWorker.SourceFileHandler.Source,
                                                                                                             Configuration,
                                                                                                             Database),
                                                                                                         StringComparison.
                                                                                                             InvariantCultureIgnoreCase))
                                                          .Where(serverDirectory => !serverDirectory.Equals(
                                                                                                            Path.Combine(
                                                                                                                SyncWorker.SourceFileHandler.Source,
                                                                                                                Configuration,
                                                                                                                Projects),
                                                                                                            StringComparison.InvariantCultureIgnoreCase))
                                                          .Where(serverDirectory => !serverDirectory.Equals(
                                                                                                            Path.Combine(
                                                                                                                SyncWorker.SourceFileHandler.Source,
                                                                                                                Configuration,
                                                                                                                Standard),
                                                                                                            StringComparison.InvariantCultureIgnoreCase))
                                                          .Where(serverDirectory => !serverDirectory.Equals(
                                                                                                            Path.Combine(
                                                                                                                SyncWorker.SourceFileHandler.Source,
                                                                                                                Configuration,
                                                                                                                Units),
                                                                                                            StringComparison.InvariantCultureIgnoreCase))
                                                          .Where(serverDirectory => !serverDirectory.Equals(
                                                                                                            Path.Combine(
                                                                                                                SyncWorker.SourceFileHandler.Source,
                                                                                                                Configuration,
                                                                                                                Users),
                                                                                                            StringComparison.InvariantCultureIgnoreCase))
                                                          .Where(serverDirectory => !serverDirectory.StartsWith(
                                                                                                                Path.Combine(
                                                                                                                    SyncWorker.SourceFileHandler.Source,
                                                                                                                    Configuration,
                                                                                                                    Database) + Path.DirectorySeparatorChar,
                                                                                                                StringComparison.InvariantCultureIgnoreCase))
                                                          .Where(serverDirectory => !serverDirectory.StartsWith(
                                                                                                                Path.Combine(
                                                                                                                    SyncWorker.SourceFileHandler.Source,
                                                                                                                    Configuration,
                                                                                                                    Projects) + Path.DirectorySeparatorChar,
                                                                                                                StringComparison.InvariantCultureIgnoreCase))
                                                          .Where(serverDirectory => !serverDirectory.StartsWith(
                                                                                                                Path.Combine(
                                                                                                                    SyncWorker.SourceFileHandler.Source,
                                                                                                                    Configuration, Standard
                                                                                                                ) + Path.DirectorySeparatorChar,
                                                                                                                StringComparison.InvariantCultureIgnoreCase))
                                                          .Where(serverDirectory => !serverDirectory.StartsWith(
                                                                                                                Path.Combine(
                                                                                                                    SyncWorker.SourceFileHandler.Source,
                                                                                                                    Configuration,
                                                                                                                    Units) + Path.DirectorySeparatorChar,
                                                                                                                StringComparison.InvariantCultureIgnoreCase))
                                                          .Where(serverDirectory => !serverDirectory.StartsWith(
                                                                                                                Path.Combine(
                                                                                                                    SyncWorker.SourceFileHandler.Source,
                                                                                                                    Configuration,
                                                                                                                    Users) + Path.DirectorySeparatorChar,
                                                                                                                StringComparison.InvariantCultureIgnoreCase)
                                                                 ))
            {
                // Every surviving occurrence is enqueued, so duplicates in the source list stay
                // duplicated.
                queue.Enqueue(serverDirectory);
            }

            // From here the source handler holds only the kept paths. An empty source list, or one
            // whose entries are all excluded, leaves an empty queue rather than null.
            SyncWorker.SourceFileHandler.Directories = queue;


            // Applies the same ten filters to the destination list, built from
            // DestinationFileHandler.Destination instead of Source, so each side is filtered
            // against its own root. With Destination D, D\C\U and D\C\U\a go while D\C\Ux stays.
            // ToList evaluates the filters once here, before the assignment, instead of each time
            // the list is enumerated later.
            var clientList = SyncWorker.DestinationFileHandler.Directories
                                       .Where(clientDirectory => !clientDirectory.Equals(
                                                                                         Path.Combine(SyncWorker.DestinationFileHandler.Destination,
                                                                                                      Configuration,
                                                                                                      Database),
                                                                                         StringComparison.InvariantCultureIgnoreCase))
                                       .Where(clientDirectory => !clientDirectory.Equals(
                                                                                         Path.Combine(SyncWorker.DestinationFileHandler.Destination,
                                                                                                      Configuration,
                                                                                                      Projects),
                                                                                         StringComparison.InvariantCultureIgnoreCase))
                                       .Where(clientDirectory => !clientDirectory.Equals(
                                                                                         Path.Combine(SyncWorker.DestinationFileHandler.Destination,
                                                                                                      Configuration,
                                                                                                      Standard),
                                                                                         StringComparison.InvariantCultureIgnoreCase))
                                       .Where(clientDirectory => !clientDirectory.Equals(
                                                                                         Path.Combine(SyncWorker.DestinationFileHandler.Destination,
                                                                                                      Configuration,
                                                                                                      Units),
                                                                                         StringComparison.InvariantCultureIgnoreCase))
                                       .Where(clientDirectory => !clientDirectory.Equals(
                                                                                         Path.Combine(SyncWorker.DestinationFileHandler.Destination,
                                                                                                      Configuration,
                                                                                                      Users),
                                                                                         StringComparison.InvariantCultureIgnoreCase))
                                       .Where(clientDirectory => !clientDirectory.StartsWith(
                                                                                             Path.Combine(SyncWorker.DestinationFileHandler.Destination,
                                                                                                          Configuration,
                                                                                                          Database) +
                                                                                             Path.DirectorySeparatorChar,
                                                                                             StringComparison.InvariantCultureIgnoreCase))
                                       .Where(clientDirectory => !clientDirectory.StartsWith(
                                                                                             Path.Combine(SyncWorker.DestinationFileHandler.Destination,
                                                                                                          Configuration,
                                                                                                          Projects) +
                                                                                             Path.DirectorySeparatorChar,
                                                                                             StringComparison.InvariantCultureIgnoreCase))
                                       .Where(clientDirectory => !clientDirectory.StartsWith(
                                                                                             Path.Combine(SyncWorker.DestinationFileHandler.Destination,
                                                                                                          Configuration,
                                                                                                          Standard) +
                                                                                             Path.DirectorySeparatorChar,
                                                                                             StringComparison.InvariantCultureIgnoreCase))
                                       .Where(clientDirectory => !clientDirectory.StartsWith(
                                                                                             Path.Combine(SyncWorker.DestinationFileHandler.Destination,
                                                                                                          Configuration,
                                                                                                          Units) +
                                                                                             Path.DirectorySeparatorChar,
                                                                                             StringComparison.InvariantCultureIgnoreCase))
                                       .Where(clientDirectory => !clientDirectory.StartsWith(
                                                                                             Path.Combine(SyncWorker.DestinationFileHandler.Destination,
                                                                                                          Configuration,
                                                                                                          Users) +
                                                                                             Path.DirectorySeparatorChar,
                                                                                             StringComparison.InvariantCultureIgnoreCase))
                                       .ToList();
            // The destination side is stored as a List, while the source side received a
            // ConcurrentQueue; both go to a property named Directories on their handlers.
            SyncWorker.DestinationFileHandler.Directories = clientList;
            // Runs only after both Directories lists have been replaced. Both flags are false, as
            // in the platform and configuration sub-folder syncers; the toolkit syncers pass true
            // as the first flag.
            FindDifferences(false, false);
        }
    }
}
