using System.ComponentModel;
using Shared.AppStatus;

namespace Shared.Messages
{
    /// <summary>
    /// App status was changed
    /// </summary>
    public class GTAppStatusChangedMessage
    {
        /// <summary>
        /// Carries both the status object and the event args that name the changed property.
        /// </summary>
        public GTAppStatus AppStatus { get; }
        public PropertyChangedEventArgs PropertyChangedEventArgs { get; }

        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="status"></param>
        /// <param name="propertyChangedEventArgs"></param>
        public GTAppStatusChangedMessage(GTAppStatus status, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            PropertyChangedEventArgs = propertyChangedEventArgs;
            AppStatus = status;
        }
    }
}
