/*
 * Hosts a WCF named-pipe service so that a separately started instance can send commands to this
 * one. The constructor picks the pipe name from the command line, binds IGTService to
 * GTServiceContract under the relative address "remote", opens the host at once and subscribes to
 * GTPreShutdownMessage. The host is closed on that message, on Dispose, or from the finalizer, and
 * each of these goes through CloseService.
 */
using System;
using System.ServiceModel;
using System.Timers;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Shared.Util;
using NLog;
using Shared;
using Shared.AppStatus;
using Shared.Messages;
using Timer = System.Timers.Timer;

namespace GARDENOR.Comm
{
    public sealed class GTCommReceiver : IDisposable
    {
        private readonly ServiceHost _serviceHost;

        public GTCommReceiver()
        {
            // With the "gardenor:admin" argument the pipe is named for "conf", otherwise for
            // "starter"; a GTCommSender built with the same name reaches this host.
            _serviceHost = new ServiceHost(typeof(GTServiceContract),
                new Uri(GTCommUtil.GenerateNamedPipe(GTGlobals.CmdArgs.ContainsKey("gardenor:admin") ? GTCommSender.Conf : GTCommSender.Starter)));
            _serviceHost.AddServiceEndpoint(typeof(IGTService), new NetNamedPipeBinding(), GTCommUtil.RemoteEndPoint);
            _serviceHost.Open();

            Messenger.Default.Register<GTPreShutdownMessage>(this, Shutdown);
        }

        #region IDisposable Support

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void CloseService()
        {
            try
            {
                // Waits up to two seconds for the close; any exception is swallowed, so closing
                // repeatedly (shutdown message, then Dispose) does not throw.
                _serviceHost.Close(TimeSpan.FromSeconds(2));
            }
            catch
            {
                // Ignored
            }
        }

        private void Dispose(bool disposing)
        {
            if (disposing) CloseService();
        }

        #endregion

        #region Finalizer

        ~GTCommReceiver()
        {
            try
            {
                // Runs the close on the UI thread, directly if the finalizer already runs there,
                // otherwise queued.
                DispatcherHelper.CheckBeginInvokeOnUI(CloseService);
            }
            catch
            {
                // Ignore exception have to be canceld. We dont want an error. App has to close anyway
            }
        }

        #endregion

        private void Shutdown(GTPreShutdownMessage obj)
        {
            CloseService();
        }
    }
}
