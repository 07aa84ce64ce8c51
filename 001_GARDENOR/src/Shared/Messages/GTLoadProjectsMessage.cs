namespace Shared.Messages
{
    /// <summary>
    /// The projects are (re)loaded.
    /// </summary>
    public class GTLoadProjectsMessage
    {
    }
}
