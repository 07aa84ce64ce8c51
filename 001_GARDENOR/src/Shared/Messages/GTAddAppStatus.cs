using Shared.AppStatus;

namespace Shared.Messages
{
    /// <inheritdoc />
    /// <summary>
    /// Add a certain app status
    /// </summary>
    public class GTAddAppStatus : GTAbstractCallbackMessage
    {
        /// <summary>
        /// The callback is optional. Without one, Execute does nothing.
        /// </summary>
        public GTAppStates NewState { get; }

        /// <inheritdoc />
        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="newState"></param>
        /// <param name="callback"></param>
        public GTAddAppStatus(GTAppStates newState, System.Action<bool> callback = null) : base(callback)
        {
            NewState = newState;
        }
    }
}
