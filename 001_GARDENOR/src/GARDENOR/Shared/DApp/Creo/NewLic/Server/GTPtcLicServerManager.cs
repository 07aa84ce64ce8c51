/*
 * Forwards each GTAddPtcLicenseContextMessage from the default messenger to a
 * GTPtcLicenseServerHolder, and disposing the manager disposes that holder. When the app status
 * contains Admin, the constructor returns before registering, so no messages arrive. The field
 * initializer still creates the holder and starts its thread.
 */
using System;
using GalaSoft.MvvmLight.Messaging;
using Shared.AppStatus;
using Shared.DApp.Interfaces;
using GARDENOR.Shared.DApp.Creo.License;
using GARDENOR.Shared.DApp.Creo.UI;

namespace GARDENOR.Shared.DApp.Creo.NewLic.Server
{
    /// <summary>
    /// Manager
    /// </summary>
    public class GTPtcLicServerManager : IGTDAppLicManager, IDisposable
    {
        /// <summary>
        /// Worker thread
        /// </summary>
        private readonly GTPtcLicenseServerHolder _holder = new GTPtcLicenseServerHolder();

        public GTPtcLicServerManager()
        {
            //Skip registering this object if we're admin
            if (GTGlobals.AppStatus.Contains(GTAppStates.Admin))
                return;
            Messenger.Default.Register<GTAddPtcLicenseContextMessage>(this, AddToHolder);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only the managed-dispose path releases the holder; a call with false does nothing.
            if (disposing)
                _holder.Dispose();
        }

        private void AddToHolder(GTAddPtcLicenseContextMessage obj)
        {
            _holder.Add(obj);
        }
    }
}
