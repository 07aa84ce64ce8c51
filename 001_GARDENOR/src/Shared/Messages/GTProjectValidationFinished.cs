namespace Shared.Messages
{
    /// <summary>
    /// The projects have been validated.
    /// </summary>
    public class GTProjectValidationFinished
    {
    }
}
