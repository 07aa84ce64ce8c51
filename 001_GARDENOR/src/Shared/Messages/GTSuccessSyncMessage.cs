/*
 * Message carrying the time of a successful sync as text.
 */
namespace Shared.Messages
{
    internal class GTSuccessSyncMessage
    {
        public string SyncTime { get; }

        public GTSuccessSyncMessage(string time)
        {
            SyncTime = time;
        }
    }
}
