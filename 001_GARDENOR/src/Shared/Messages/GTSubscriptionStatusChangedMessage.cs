namespace Shared.Messages
{
    /// <summary>
    /// The subscription status may have changed.
    /// </summary>
    public class GTSubscriptionStatusChangedMessage
    {
    }
}
