namespace Shared.Messages
{
    /// <summary>
    /// Settings are loaded before the projects are validated.
    /// </summary>
    public class GTLoadSettingsBeforeValidationMessage
    {
    }
}
