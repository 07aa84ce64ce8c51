namespace Shared.Messages
{
    /// <summary>
    /// A project has been changed.
    /// </summary>
    public class GTProjectChangedMessage
    {
    }
}
