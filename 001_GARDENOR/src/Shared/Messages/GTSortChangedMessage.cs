namespace Shared.Messages
{
    /// <summary>
    /// The sort order changed; views refresh.
    /// </summary>
    public class GTSortChangedMessage
    {
    }
}
