namespace Shared.Messages
{
    /// <summary>
    /// The database has been saved.
    /// </summary>
    public class GTDbAfterSaveMessage
    {
    }
}
