namespace Shared.Messages
{
    /// <summary>
    /// An XML import has finished.
    /// </summary>
    public class GTXmlImportedMsg
    {
    }
}
