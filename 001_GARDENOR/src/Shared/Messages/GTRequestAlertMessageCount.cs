/*
 * Message with settable Count and UnreadCount values for alert messages.
 */
namespace Shared.Messages
{
    public class GTRequestAlertMessageCount
    {
        public int UnreadCount { get; set; }
        public int Count { get; set; }
    }
}
