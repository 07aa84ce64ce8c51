/*
 * Creates every user messenger found by reflection and connects them to application messages.
 * Alert count requests and forced alert shows reach all messengers at any time. Sync-finished
 * notices reach them only between a start message and a stop message. Setup runs on a background
 * task, so the constructor returns before any handler is registered.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using NLog;
using Shared.Messages;
using Shared.Util;

namespace GARDENOR.Shared.Msg
{
    public class GTUserMessageService
    {
        // ReSharper disable once InconsistentNaming
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private List<GTAbstractUserMessenger> _messengers;

        public GTUserMessageService()
        {
            Task.Run(() =>
            {
                Logger.Info("Starting User Messaging Service");

                // Filled before the handlers below are registered, so messages routed through
                // those handlers find the list set.
                _messengers = GTClassUtil.GetInstancesForType<GTAbstractUserMessenger>(typeof(GTAbstractUserMessenger));
     
                // Stop only unregisters the sync message, so these stay registered and this
                // service still reacts to Start after a stop.
                Messenger.Default.Register<GTStopMessengerMsg>(this, Stop);
                Messenger.Default.Register<GTStartMessengerMsg>(this, Start);
                Messenger.Default.Register<GTShowUserAlertMessage>(this, ShowAlertMessages);
                Messenger.Default.Register<GTRequestAlertMessageCount>(this, CountAlertMessages);
                Logger.Info("Finished User Messaging Service");
            });
        }

        /// <summary>
        /// Each messenger adds into the same request object, which ends up holding the totals over
        /// all messengers.
        /// </summary>
        private void CountAlertMessages(GTRequestAlertMessageCount obj)
        {
            foreach (var messenger in _messengers)
            {
                messenger.CountUnreadMessages(obj);
            }
        }

        private void InformMessenger(GTSyncFinishedMessage obj)
        {
            foreach (var messenger in _messengers)
            {
                messenger.CheckNewMessages();
            }
        }

        /// <summary>
        /// Every messenger gets the call, but only those built as both alert and global show
        /// anything.
        /// </summary>
        private void ShowAlertMessages(GTShowUserAlertMessage obj)
        {
            foreach (var messenger in _messengers)
            {
                messenger.ShowAlertMessages(true);
            }
        }

        private void Start(GTStartMessengerMsg msg)
        {
            Logger.Info("Starting User Messaging Actived");
            Messenger.Default.Register<GTSyncFinishedMessage>(this, InformMessenger);
        }

        private void Stop(GTStopMessengerMsg msg)
        {
            Logger.Info("Starting User Messaging Deactived");
            Messenger.Default.Unregister<GTSyncFinishedMessage>(this);
        }
       
    }
}
