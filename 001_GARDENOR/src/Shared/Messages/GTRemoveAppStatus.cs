using System;
using Shared.AppStatus;

namespace Shared.Messages
{
    /// <summary>
    /// Message for removing a app status
    /// </summary>
    internal class GTRemoveAppStatus : GTAbstractCallbackMessage
    {
        /// <summary>
        /// The callback is optional. Without one, Execute does nothing.
        /// </summary>
        public GTAppStates RemoveState { get; }

        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="removeState"></param>
        /// <param name="callback"></param>
        public GTRemoveAppStatus(GTAppStates removeState, Action<bool> callback = null) : base(callback)
        {
            RemoveState = removeState;
        }
    }
}
