/*
 * Message carrying a single integer progress value, fixed at construction.
 */
namespace Shared.Messages
{
    internal class GTProgressMessage
    {
        public int Progress { get; }

        public GTProgressMessage(int progress)
        {
            Progress = progress;
        }
    }
}
