/*
 * Collects the remaining parts of the source tree for a sync run. After a short wait for database
 * syncing it runs a recursive search with the list apps, data, userdata, software and datalib. It
 * then narrows source directories, source files and destination directories so nothing equal to or
 * below the configuration subfolders Database, Projects, Standard, Units and Users remains.
 * Exceptions in that narrowing are only logged, and FindDifferences runs in every case.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Shared.AppStatus;
using Shared.Extensions;
using Shared.i18n;
using Shared.Sync;
using Shared.Util;

namespace GARDENOR.Sync;

internal class GTRestFileTreeSyncher : GTGenericFileSyncher<GTFileTreeGeneratorHandler, GTFileSystemHandler>,
    IGTNeededFileSyncher
{
    public GTRestFileTreeSyncher() : base("Rest Syncher", GTAppStates.SystemSyncRunning)
    {
    }

    protected override void CheckFilesToCopy()
    {
        // Polls up to 100 times at 10 ms, about one second, for DbIsSyncing to clear, then
        // continues whether or not it cleared.
        var count = 0;
        while (GTGlobals.AppStatus.Contains(GTAppStates.DbIsSyncing) && count < 100)
        {
            Thread.Sleep(10);
            count++;
        }


        // An exception is logged at debug level and the block stops, so any assignment after the
        // failing step is skipped.
        try
        {
            SearchFoldersRecursiveWithExcludeList(new List<string>
                { "apps", "data", "userdata", "software", "datalib" }, true);

            // Filtered results are gathered in fresh queues and later replace the handler's
            // collections wholesale.
            var sourceFiles = new System.Collections.Concurrent.ConcurrentQueue<GTFileInfo>();
            var sourceFolders = new System.Collections.Concurrent.ConcurrentQueue<string>();

            // Each configuration subfolder is excluded twice: Equals drops the folder itself, and
            // StartsWith on the folder plus a separator drops everything below it, ignoring case.
            // With the separator, Source\Configuration\Units\a is dropped but a sibling named
            // Units2 is kept, since it does not start with Units followed by a separator.
            foreach (var serverDirectory in SyncWorker.SourceFileHandler.Directories
                         .Where(serverDirectory =>
                             !serverDirectory.Equals(Path.Combine(SyncWorker.SourceFileHandler.Source, Configuration, Database),
                                 StringComparison.InvariantCultureIgnoreCase)).Where(serverDirectory =>
                             !serverDirectory.Equals(Path.Combine(SyncWorker.SourceFileHandler.Source, Configuration, Projects), StringComparison.InvariantCultureIgnoreCase))
                         .Where(serverDirectory =>
                             !serverDirectory.Equals(Path.Combine(SyncWorker.SourceFileHandler.Source, Configuration, Standard),
                                 StringComparison.InvariantCultureIgnoreCase)).Where(serverDirectory =>
                             !serverDirectory.Equals(Path.Combine(SyncWorker.SourceFileHandler.Source, Configuration, Units),
                                 StringComparison.InvariantCultureIgnoreCase)).Where(serverDirectory =>
                             !serverDirectory.Equals(Path.Combine(SyncWorker.SourceFileHandler.Source, Configuration, Users),
                                 StringComparison.InvariantCultureIgnoreCase))
                         .Where(serverDirectory =>
                             !serverDirectory.StartsWith(Path.Combine(SyncWorker.SourceFileHandler.Source, Configuration, Database) + Path.DirectorySeparatorChar,
                                 StringComparison.InvariantCultureIgnoreCase)).Where(serverDirectory =>
                             !serverDirectory.StartsWith(Path.Combine(SyncWorker.SourceFileHandler.Source, Configuration, Projects) + Path.DirectorySeparatorChar,
                                 StringComparison.InvariantCultureIgnoreCase)).Where(serverDirectory =>
                             !serverDirectory.StartsWith(Path.Combine(SyncWorker.SourceFileHandler.Source, Configuration, Standard) + Path.DirectorySeparatorChar,
                                 StringComparison.InvariantCultureIgnoreCase)).Where(serverDirectory =>
                             !serverDirectory.StartsWith(Path.Combine(SyncWorker.SourceFileHandler.Source, Configuration, Units) + Path.DirectorySeparatorChar,
                                 StringComparison.InvariantCultureIgnoreCase)).Where(serverDirectory =>
                             !serverDirectory.StartsWith(Path.Combine(SyncWorker.SourceFileHandler.Source, Configuration, Users) + Path.DirectorySeparatorChar,
                                 StringComparison.InvariantCultureIgnoreCase)))
            {
                sourceFolders.Enqueue(serverDirectory);
                // Files are taken per kept directory when their full path starts with that
                // directory, ignoring case, and is not under any of the five excluded
                // configuration subfolders; files with an empty full name are skipped.
                sourceFiles.AddRange(SyncWorker.SourceFileHandler.Files.Where(x => !x.FullName.IsEmpty() &&
                                                                                   x.FullName.StartsWith(serverDirectory,
                                                                                       StringComparison
                                                                                           .OrdinalIgnoreCase) &&
                                                                                   !new[] { Database, Projects, Standard, Units, Users }.Any(name =>
                                                                                       x.FullName.StartsWith(Path.Combine(SyncWorker.SourceFileHandler.Source, Configuration, name) + Path.DirectorySeparatorChar,
                                                                                           StringComparison.InvariantCultureIgnoreCase))));
            }

            // Source files and directories are assigned only after the loop finishes, so a list
            // that is only partly filtered is never assigned.
            SyncWorker.SourceFileHandler.Files = sourceFiles;
            SyncWorker.SourceFileHandler.Directories = sourceFolders;

            // Destination directories are filtered with the same ten conditions against the
            // destination root; destination files are not filtered here. ToList builds the result
            // before it replaces the handler's directories.
            var destinationDirectories =
                SyncWorker.DestinationFileHandler.Directories.Where(clientDirectory =>
                        !clientDirectory.Equals(Path.Combine(SyncWorker.DestinationFileHandler.Destination, Configuration, Database),
                            StringComparison.InvariantCultureIgnoreCase))
                    .Where(clientDirectory => !clientDirectory.Equals(Path.Combine(SyncWorker.DestinationFileHandler.Destination, Configuration, Projects),
                        StringComparison.InvariantCultureIgnoreCase))
                    .Where(clientDirectory => !clientDirectory.Equals(Path.Combine(SyncWorker.DestinationFileHandler.Destination, Configuration, Standard),
                        StringComparison.InvariantCultureIgnoreCase))
                    .Where(clientDirectory => !clientDirectory.Equals(Path.Combine(SyncWorker.DestinationFileHandler.Destination, Configuration, Units),
                        StringComparison.InvariantCultureIgnoreCase))
                    .Where(clientDirectory => !clientDirectory.Equals(Path.Combine(SyncWorker.DestinationFileHandler.Destination, Configuration, Users),
                        StringComparison.InvariantCultureIgnoreCase)).Where(clientDirectory =>
                        !clientDirectory.StartsWith(Path.Combine(SyncWorker.DestinationFileHandler.Destination, Configuration, Database) + Path.DirectorySeparatorChar,
                            StringComparison.InvariantCultureIgnoreCase)).Where(clientDirectory =>
                        !clientDirectory.StartsWith(Path.Combine(SyncWorker.DestinationFileHandler.Destination, Configuration, Projects) + Path.DirectorySeparatorChar,
                            StringComparison.InvariantCultureIgnoreCase)).Where(clientDirectory =>
                        !clientDirectory.StartsWith(Path.Combine(SyncWorker.DestinationFileHandler.Destination, Configuration, Standard) + Path.DirectorySeparatorChar,
                            StringComparison.InvariantCultureIgnoreCase)).Where(clientDirectory =>
                        !clientDirectory.StartsWith(Path.Combine(SyncWorker.DestinationFileHandler.Destination, Configuration, Units) + Path.DirectorySeparatorChar,
                            StringComparison.InvariantCultureIgnoreCase)).Where(clientDirectory =>
                        !clientDirectory.StartsWith(Path.Combine(SyncWorker.DestinationFileHandler.Destination, Configuration, Users) + Path.DirectorySeparatorChar,
                            StringComparison.InvariantCultureIgnoreCase)).ToList();
            SyncWorker.DestinationFileHandler.Directories = destinationDirectories;
        }
        catch (Exception e)
        {
            Logger.Debug(e);
        }

        // Outside the try block, so differences are computed even when the filtering above failed
        // part-way.
        FindDifferences();
    }
}
