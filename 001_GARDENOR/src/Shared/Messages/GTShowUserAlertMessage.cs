namespace Shared.Messages
{
    /// <summary>
    /// The user's alert messages are shown.
    /// </summary>
    public class GTShowUserAlertMessage
    {
    }
}
