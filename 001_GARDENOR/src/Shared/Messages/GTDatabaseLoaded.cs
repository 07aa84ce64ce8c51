using System;

namespace Shared.Messages
{
    /// <summary>
    /// DB was loaded
    /// </summary>
    internal class GTDatabaseLoaded
    {
        /// <summary>
        /// InvokeCallback runs the callback at most once. Throttle defaults to 0, meaning no extra
        /// wait.
        /// </summary>
        public Action Callback { get; private set; }
        public string DbPath { get; }

        /// <summary>
        /// additional wait to wait before switching to the database
        /// </summary>
        public int Throttle { get; }

        public GTDatabaseLoaded(string dbPath, int throttle = 0, Action callback = null)
        {
            Callback = callback;
            DbPath = dbPath;
            Throttle = throttle;
        }

        /// <summary>
        /// Invokes the callback once
        /// </summary>
        public void InvokeCallback()
        {
            Callback?.Invoke();
            Callback = null;
        }
    }
}
