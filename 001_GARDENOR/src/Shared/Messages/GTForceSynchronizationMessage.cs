/*
 * Creating this message sends a GTAddAppStatus for ManualSync on the default messenger, before the
 * message itself is sent anywhere.
 */
using GalaSoft.MvvmLight.Messaging;

namespace Shared.Messages
{
    /// <summary>
    /// Force synchronization
    /// </summary>
    public class GTForceSynchronizationMessage
    {
        public GTForceSynchronizationMessage()
        {
            Messenger.Default.Send(new GTAddAppStatus(AppStatus.GTAppStates.ManualSync));
        }
    }
}
