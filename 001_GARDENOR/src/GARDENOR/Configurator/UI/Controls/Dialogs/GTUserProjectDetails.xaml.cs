/*
 * Shows one user's project details by binding the view to a GTUserProjectDetailsViewModel built
 * from the user id; Close only sends a parameterless GTShowFlyout message through the UI
 * dispatcher.
 */
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.ViewModel;
using Shared.Messages;

namespace GARDENOR.Configurator.UI.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for GTUserProjectDetails.xaml
    /// </summary>
    public partial class GTUserProjectDetails : UserControl
    {
        public GTUserProjectDetails(long userId)
        {
            InitializeComponent();
            DataContext = new GTUserProjectDetailsViewModel(userId);
        }

        private void Close(object sender, RoutedEventArgs e) {
            DispatcherHelper.CheckBeginInvokeOnUI(() => Messenger.Default.Send(new GTShowFlyout()));
        }
    }
}
