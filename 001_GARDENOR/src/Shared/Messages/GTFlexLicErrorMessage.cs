/*
 * Message carrying the reason text of a license error.
 */
namespace Shared.Messages
{
    public class GTFlexLicErrorMessage
    {
        public string Reason { get; }

        public GTFlexLicErrorMessage(string reason)
        {
            Reason = reason;
        }
    }
}
