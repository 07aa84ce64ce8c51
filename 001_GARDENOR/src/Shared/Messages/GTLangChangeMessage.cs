namespace Shared.Messages
{
    /// <summary>
    /// A change of the language is requested.
    /// </summary>
    public class GTLangChangeMessage
    {
    }
}
