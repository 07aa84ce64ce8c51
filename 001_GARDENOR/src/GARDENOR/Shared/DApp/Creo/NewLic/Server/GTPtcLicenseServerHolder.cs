/*
 * Keeps one GTPtcLicServer per lower-cased server name in the concurrent dictionary it inherits,
 * fed by messages that arrive through Add. Add puts each message on a blocking queue and signals
 * an auto-reset event; a dedicated thread started in the constructor wakes on that signal and
 * drains the queue into the dictionary. Selecting a database, or a forced license-context reset,
 * clears the server view model on the UI thread, swaps in a new queue and empties the dictionary.
 * Dispose aborts the thread, waits up to 100 ms for it, then disposes the queue and the event.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Shared.DApp.Creo.License;
using GARDENOR.Shared.DApp.Creo.UI;
using Shared;
using Shared.Const;
using Shared.Messages;
using NLog;

/// ***************************************************************************
/// Provide worker thread for adding licence servers to the Licence server view
/// ***************************************************************************
namespace GARDENOR.Shared.DApp.Creo.NewLic.Server
{
    public class GTPtcLicenseServerHolder : ConcurrentDictionary<string, GTPtcLicServer>, IDisposable
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly Thread _thread;
        /// <summary>
        /// Not readonly because ClearServer replaces it, so messages still queued at a clear are
        /// dropped.
        /// </summary>
        private BlockingCollection<GTAddPtcLicenseContextMessage> _queue = new BlockingCollection<GTAddPtcLicenseContextMessage>();
        private AutoResetEvent _waitHandle;

        public GTPtcLicenseServerHolder()
        {
            Messenger.Default.Register<GTDbSelectedMessage>(this, ClearServer);
            // So does a forced rebuild of the projects; the build then adds the servers again.
            Messenger.Default.Register<GTResetPtcLicenseContext>(this, msg => { if (msg.Force) ClearServer(null); });
            // Starts unsignalled; a Set made before the thread reaches WaitOne stays pending, so
            // the first Add is not missed.
            _waitHandle = new AutoResetEvent(false);
            _thread = new Thread(Do);
            _thread.Start();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
                return;

            try
            {
                _thread.Abort();

            }
            catch { 
                //nothing to do, is canceled then
            }
            _thread.Join(100);
            _queue?.Dispose();
            _waitHandle?.Dispose();
        }

        public void Add(GTAddPtcLicenseContextMessage msg)
        {
            _queue.Add(msg);
            _waitHandle.Set();
        }

        private void ClearServer(GTDbSelectedMessage obj)
        {
            // Runs at once when already on the UI thread and is posted to the dispatcher
            // otherwise, since the view model belongs to the UI.
            DispatcherHelper.CheckBeginInvokeOnUI(() => SimpleIoc.Default.GetInstance<GTPtcLicServerViewModel>().Clear());
            _queue = new BlockingCollection<GTAddPtcLicenseContextMessage>(); ;
            Clear();
        }

        /// <summary>
        /// Wait for queued messages and add each new licence server
        /// to the dictionary
        /// </summary>
        private void Do()
        {
            while (true)
            {
                _waitHandle.WaitOne();
                try
                {
                    // Drains everything queued, so several Adds between two wakes are handled in
                    // one pass; their extra Sets only cause empty passes later.
                    while (_queue.Count > 0)
                    {
                        GTAddPtcLicenseContextMessage ss = _queue.Take();
                        // Keys are lower-cased, so "SRV1" and "srv1" share one entry; the spelling
                        // seen first is the one passed to GTPtcLicServer.
                        if (ContainsKey(ss.Server.ToLower()))
                            continue;

                        TryAdd(ss.Server.ToLower(), new GTPtcLicServer(ss.Server));
                    }
                }
                catch (Exception e)
                {
                    // Any exception ends the current pass; items still queued wait for the next
                    // Set, and the loop goes back to waiting.
                    Logger.Error(e);
                }
            }
        }
    }
}
