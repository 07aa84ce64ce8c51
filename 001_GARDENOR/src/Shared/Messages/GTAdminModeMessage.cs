/*
 * Message carrying one flag for whether admin mode is active.
 */
namespace Shared.Messages
{
    internal class GTAdminModeMessage
    {
        public bool Active { get; }

        public GTAdminModeMessage(bool active)
        {
            Active = active;
        }
    }
}
