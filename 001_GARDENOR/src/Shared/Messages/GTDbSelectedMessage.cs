/*
 * Message naming a selected database by path and name, with either a throttle delay or a callback
 * run through InvokeCallback.
 */
using System;

namespace Shared.Messages
{
    /// <summary>
    /// Message send when DB was selected
    /// </summary>
    internal class GTDbSelectedMessage
    {
        public Action Callback { get; private set; }

        public string Db { get; }

        public string Path { get; }

        public int Throttle { get; }

        public GTDbSelectedMessage(string path, string db, int throttle = 0)
        {
            Throttle = throttle;
            Path = path;
            Db = db;
        }

        /// <summary>
        /// The callback overload always sets Throttle to 0, so a delay and a callback cannot be
        /// combined.
        /// </summary>
        public GTDbSelectedMessage(string path, string db, Action callback) : this(path, db, 0)
        {
            Callback = callback;
        }

        /// <summary>
        /// Invokes the callback once
        /// </summary>
        public void InvokeCallback()
        {
            Callback?.Invoke();
            // Clearing after a completed call makes later calls do nothing; if the callback
            // throws, it stays set.
            Callback = null;
        }
    }
}
