namespace Shared.Messages
{
    /// <summary>
    /// The global messenger stops.
    /// </summary>
    public class GTStopMessengerMsg
    {
    }
}
