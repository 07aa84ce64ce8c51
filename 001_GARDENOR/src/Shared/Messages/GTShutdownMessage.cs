namespace Shared.Messages
{
    /// <summary>
    /// The application shuts down.
    /// </summary>
    public class GTShutdownMessage
    {
    }
}
