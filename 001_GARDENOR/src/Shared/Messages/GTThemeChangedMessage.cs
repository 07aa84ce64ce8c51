namespace Shared.Messages
{
    /// <summary>
    /// The theme has been changed.
    /// </summary>
    public class GTThemeChangedMessage
    {
    }
}
