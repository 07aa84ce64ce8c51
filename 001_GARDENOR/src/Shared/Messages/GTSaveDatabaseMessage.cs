/*
 * Message carrying a callback that Execute runs at most once, unless WasExecuted is reset.
 */
using System;

namespace Shared.Messages
{
    internal class GTSaveDatabaseMessage
    {
        private readonly Action<bool, string> _callback;

        public bool WasExecuted { get; set; }

        public GTSaveDatabaseMessage(Action<bool, string> callback)
        {
            _callback = callback;
        }

        public void Execute(bool wasDone, string error)
        {
            if (WasExecuted)
                return;

            _callback?.Invoke(wasDone, error);
            // The flag is set after the callback, so if the callback throws, a later Execute runs
            // it again. A null callback only marks the message as executed.
            WasExecuted = true;
        }
    }
}
