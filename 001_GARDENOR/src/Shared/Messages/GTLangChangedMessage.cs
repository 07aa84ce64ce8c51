namespace Shared.Messages
{
    /// <summary>
    /// The language has been changed.
    /// </summary>
    public class GTLangChangedMessage
    {
    }
}
