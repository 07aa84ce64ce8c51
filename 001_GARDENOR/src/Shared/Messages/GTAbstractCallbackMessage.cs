using System;

namespace Shared.Messages
{
    /// <summary>
    /// Abstract message that takes a callback
    /// </summary>
    public abstract class GTAbstractCallbackMessage
    {
        /// <summary>
        /// Unlike the once-only callbacks elsewhere, this one is kept. Execute may invoke it
        /// repeatedly, and does nothing when it is null.
        /// </summary>
        private readonly Action<bool> _callback;

        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="callback"></param>
        protected GTAbstractCallbackMessage(Action<bool> callback)
        {
            _callback = callback;
        }

        /// <summary>
        /// Invoke the callback
        /// </summary>
        /// <param name="wasDone"></param>
        public void Execute(bool wasDone)
        {
            _callback?.Invoke(wasDone);
        }
    }
}
