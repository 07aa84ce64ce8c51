/*
 * Lazily shares one BackgroundWorker that supports cancellation: a single static instance creates
 * it, GetInstance hands that instance out, and GetWorker exposes its worker. Disposing the
 * instance disposes the worker.
 */
using System;
using System.ComponentModel;

namespace RENNELIO.UI
{
    internal class GTProgressBarHandler : IDisposable
    {
        private static readonly GTProgressBarHandler Instance = new GTProgressBarHandler();
        private readonly BackgroundWorker _worker;

        private GTProgressBarHandler()
        {
            _worker = new BackgroundWorker
            {
                WorkerSupportsCancellation = true
            };

        }

        public static GTProgressBarHandler GetInstance() => Instance;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the managed worker is released, and only when called with true. No finalizer is
        /// declared, so the false path does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _worker.Dispose();
            }
        }

        internal BackgroundWorker GetWorker() => _worker;
    }
}
