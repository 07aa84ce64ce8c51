/*
 * Message carrying how many fail-safe starts are left, fixed at construction.
 */
namespace Shared.Messages
{
    /// <summary>
    /// Failsafe messages left
    /// </summary>
    internal class GTFailSafeStartsLeftMessage
    {
        public int LeftStarts { get; }

        public GTFailSafeStartsLeftMessage(int leftStarts)
        {
            LeftStarts = leftStarts;
        }
    }
}
