/*
 * Message carrying the Pid of a project, fixed at construction.
 */
namespace Shared.Messages
{
    internal class GTProjectStartMessage
    {
        public long Pid { get; }

        public GTProjectStartMessage(long pid)
        {
            Pid = pid;
        }
    }
}
