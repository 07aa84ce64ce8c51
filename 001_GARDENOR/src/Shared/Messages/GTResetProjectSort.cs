namespace Shared.Messages
{
    /// <summary>
    /// The project sort order is reset.
    /// </summary>
    public class GTResetProjectSort
    {
    }
}
