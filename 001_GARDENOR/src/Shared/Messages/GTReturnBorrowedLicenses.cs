namespace Shared.Messages
{
    /// <summary>
    /// Borrowed licenses are returned.
    /// </summary>
    public class GTReturnBorrowedLicenses
    {
    }
}
