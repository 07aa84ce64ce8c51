using System;

namespace Shared.Messages
{
    // ReSharper disable once InconsistentNaming

    /// <summary>
    /// App definitions were built
    /// </summary>
    internal class GTAppDefinitionBuildedMessage
    {
        /// <summary>
        /// InvokeCallback runs the callback at most once, because it clears the field afterwards. A
        /// null callback is skipped.
        /// </summary>
        private Action _callback;

        public bool Force { get; }

        public GTAppDefinitionBuildedMessage(bool force, Action callback)
        {
            _callback = callback;
            Force = force;
        }

        /// <summary>
        /// Can be invoked to tell the app that the definitions are loaded and ready to be used either using the token system or the progress bar
        /// </summary>
        public void InvokeCallback()
        {
            _callback?.Invoke();
            _callback = null;
        }
    }
}
