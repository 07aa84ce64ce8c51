/*
 * Keeps one process-wide BackgroundWorker that supports cancellation. It is created together with
 * the eagerly built static instance. Callers reach the shared object through GetInstance and take
 * the worker from GetWorker, and Dispose releases that worker.
 */
using System;
using System.ComponentModel;

namespace RENNELIO.UI
{
    internal class GTProgressBarHandler : IDisposable
    {
        #region SINGLETON

        private static readonly GTProgressBarHandler Instance = new GTProgressBarHandler();

        private GTProgressBarHandler()
        {
            _worker = new BackgroundWorker { WorkerSupportsCancellation = true };
        }

        #endregion

        private readonly BackgroundWorker _worker;

        public static GTProgressBarHandler GetInstance()
        {
            return Instance;
        }

        #region CONTROL

        public void Dispose()
        {
            _worker?.Dispose();
        }

        #endregion

        #region GETTER

        internal BackgroundWorker GetWorker()
        {
            return _worker;
        }

        #endregion
    }
}
