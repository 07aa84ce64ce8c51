namespace Shared.Messages
{
    /// <summary>
    /// The application definitions are built again.
    /// </summary>
    public class GTForceAppDefReloadMessage
    {
    }
}
