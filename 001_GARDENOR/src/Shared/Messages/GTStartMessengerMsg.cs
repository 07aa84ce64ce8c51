namespace Shared.Messages
{
    /// <summary>
    /// The global messenger starts.
    /// </summary>
    public class GTStartMessengerMsg
    {
    }
}
