namespace Shared.Messages
{
    /// <summary>
    /// The project grid is reloaded.
    /// </summary>
    public class GTReloadProjectGridMessage
    {
    }
}
