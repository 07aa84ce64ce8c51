using System;

namespace Shared.Sync.Result
{
    /// <summary>
    /// Result of a sync
    /// </summary>
    public class GTGenericSyncResult
    {
        /// <summary>
        /// Exception
        /// </summary>
        public Exception E { get; }

        /// <summary>
        /// Path of sync
        /// </summary>
        public string Path { get; }

        /// <summary>
        /// Syncer name
        /// </summary>
        public string SyncerName { get; }

        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="syncerName"></param>
        /// <param name="path"></param>
        /// <param name="e"></param>
        protected GTGenericSyncResult(string syncerName, string path, Exception e)
        {
            // The constructor is protected, so the subclass type gives the outcome kind. E is null
            // for successes.
            SyncerName = syncerName;
            Path = path;
            E = e;
        }
    }
}
