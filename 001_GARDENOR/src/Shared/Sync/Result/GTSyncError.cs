using System;

namespace Shared.Sync.Result
{
    /// <summary>
    /// Failed sync
    /// </summary>
    public class GTSyncError : GTGenericSyncResult
    {
        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="syncerName"></param>
        /// <param name="path"></param>
        /// <param name="e"></param>
        public GTSyncError(string syncerName, string path, Exception e) : base(syncerName, path, e)
        {
        }
    }
}
