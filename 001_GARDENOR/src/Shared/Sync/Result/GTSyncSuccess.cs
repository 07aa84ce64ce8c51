namespace Shared.Sync.Result
{
    /// <summary>
    /// Successful sync
    /// </summary>
    public class GTSyncSuccess : GTGenericSyncResult
    {
        /// <summary>
        /// Successes always pass a null exception to the base. FileSize is stored as given.
        /// </summary>
        public long FileSize { get; }

        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="syncerName"></param>
        /// <param name="path"></param>
        /// <param name="fileSize"></param>
        public GTSyncSuccess(string syncerName, string path, long fileSize) : base(syncerName, path, null)
        {
            FileSize = fileSize;
        }
    }
}
