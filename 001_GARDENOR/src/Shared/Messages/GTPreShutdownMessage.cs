using System;
using System.Collections.Generic;

namespace Shared.Messages
{
    /// <summary>
    /// Shutdown call will be made
    /// </summary>
    public class GTPreShutdownMessage
    {
        /// <summary>
        /// Any receiver setting StopShutdown cancels both the actions and the callback.
        /// </summary>
        private readonly Action _callback;

        private readonly List<Action> _shutdownActions;

        /// <summary>
        /// Shutdown will be stopped
        /// </summary>
        public bool StopShutdown { get; set; }

        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="callback"></param>
        public GTPreShutdownMessage(Action callback = null)
        {
            _callback = callback;
            _shutdownActions = new List<Action>();
        }

        public void AddAction(Action action)
        {
            _shutdownActions.Add(action);
        }

        /// <summary>
        /// Runs the shutdown actions and the callback unless the shutdown was stopped
        /// </summary>
        public void InvokeCallback()
        {
            if (StopShutdown) return;
            // Actions run in the order added. Nulls are skipped, and exceptions are swallowed so
            // the remaining actions and the callback still run.
            foreach (var a in _shutdownActions)
                try
                {
                    if (a == null) continue;
                    a();
                }
                catch
                {
                }

            _callback?.Invoke();
        }
    }
}
