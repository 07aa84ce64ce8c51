/*
 * Declares an empty internal message type with no members or data.
 */
namespace RENNELIO.Messages
{
    internal class GTPreShutdownMessage
    {
    }
}
