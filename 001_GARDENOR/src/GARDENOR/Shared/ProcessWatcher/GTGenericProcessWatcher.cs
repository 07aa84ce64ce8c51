/*
 * Maps the presence of one named process to one application state. Each Watch sends an add message
 * if any process with that name runs, and a remove message otherwise. A failure while listing
 * processes counts as not running.
 */
using System;
using System.Diagnostics;
using System.Linq;

using GalaSoft.MvvmLight.Messaging;
using Shared.AppStatus;
using Shared.Messages;

namespace GARDENOR.Shared.ProcessWatcher
{
    abstract class GTGenericProcessWatcher
    {
        private readonly GTAppStates _appState;
        private readonly string _processName;

        protected GTGenericProcessWatcher(String processName, GTAppStates appState)
        {
            _appState = appState;
            _processName = processName;
        }

        public void Watch()
        {
            try
            {
                // The message goes out on every call, not only when presence changes.
                if (Process.GetProcessesByName(_processName).Any())
                    Messenger.Default.Send(new GTAddAppStatus(_appState, null));
                else
                    Messenger.Default.Send(new GTRemoveAppStatus(_appState, null));
            }
            catch
            {
                Messenger.Default.Send(new GTRemoveAppStatus(_appState, null));
            }
        }
    }
}
