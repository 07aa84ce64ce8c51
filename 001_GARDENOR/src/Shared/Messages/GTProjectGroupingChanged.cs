namespace Shared.Messages
{
    /// <summary>
    /// The project grouping has been changed.
    /// </summary>
    public class GTProjectGroupingChanged
    {
    }
}
