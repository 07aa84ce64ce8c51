namespace Shared.Sync.Result
{
    /// <summary>
    /// Adds a sync result
    /// </summary>
    public class GTAddSyncResultMessage
    {
        /// <summary>
        /// Result can be any subtype: success, warning or error.
        /// </summary>
        public GTGenericSyncResult Result { get; }

        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="result"></param>
        public GTAddSyncResultMessage(GTGenericSyncResult result)
        {
            Result = result;
        }
    }
}
