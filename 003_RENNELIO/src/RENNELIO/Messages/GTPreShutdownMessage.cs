/*
 * Marker message whose construction also sets the status bar view model's info text, resolved
 * through the service locator.
 */
using CommonServiceLocator;
using RENNELIO.ViewModel;

namespace RENNELIO.Messages {
    internal class GTPreShutdownMessage {
        public GTPreShutdownMessage() {
            ServiceLocator.Current.GetInstance<GTStatusBarViewModel>().InfoMessage = "Test!";
        }
    }
}
