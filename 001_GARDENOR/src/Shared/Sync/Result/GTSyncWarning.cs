using System;

namespace Shared.Sync.Result
{
    /// <summary>
    /// Sync with warning
    /// </summary>
    public class GTSyncWarning : GTGenericSyncResult
    {
        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="syncerName"></param>
        /// <param name="path"></param>
        /// <param name="e"></param>
        public GTSyncWarning(string syncerName, string path, Exception e) : base(syncerName, path, e)
        {
        }
    }
}
