/*
 * Message carrying the duration of a finished sync.
 */
namespace Shared.Messages
{
    public class GTSyncFinishedMessage
    {
        public long Duration { get; }

        public GTSyncFinishedMessage(long duration)
        {
            Duration = duration;
        }
    }
}
