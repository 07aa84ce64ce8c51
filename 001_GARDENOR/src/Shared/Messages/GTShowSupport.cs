/*
 * Message carrying a single show-or-hide flag.
 */
namespace Shared.Messages
{
    internal class GTShowSupport
    {
        public bool Show { get; }

        public GTShowSupport(bool show)
        {
            Show = show;
        }
    }
}
