namespace Shared.Messages
{
    /// <summary>
    /// The view is refreshed.
    /// </summary>
    public class GTRefreshViewMessage
    {
    }
}
