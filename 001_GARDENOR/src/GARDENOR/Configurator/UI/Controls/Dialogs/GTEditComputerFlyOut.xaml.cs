/*
 * Code-behind for a flyout that edits one computer group entry held as a DTO. Delete asks for
 * confirmation first and Save acts at once. Both pass the entry's Id to the
 * GTComputerGroupEntryViewModel resolved from SimpleIoc, then send the same top-position
 * GTShowFlyout message that Close sends. Nothing here restores the entry's earlier values.
 */
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.ViewModel;
using MahApps.Metro.Controls.Dialogs;
using Shared.Messages;

namespace GARDENOR.Configurator.UI.Controls.Dialogs {
    /// <summary>
    ///     Interaktionslogik für GTEditComputerFlyOut.xaml
    /// </summary>
    public partial class GTEditComputerFlyOut : UserControl {
        private readonly GTSimpleGroupEntryDto _model;

        /// <summary>
        /// The same DTO serves as data context and as _model, so the handlers act on the instance
        /// the view is bound to.
        /// </summary>
        public GTEditComputerFlyOut(GTSimpleGroupEntryDto model) {
            InitializeComponent();
            DataContext = model;
            _model = model;
        }

        private void Close(object sender, RoutedEventArgs e) {
            DispatcherHelper.CheckBeginInvokeOnUI(() => Messenger.Default.Send(
                new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, false, null)));
        }

        private void Delete(object sender, RoutedEventArgs e) {
            DispatcherHelper.CheckBeginInvokeOnUI(() => Messenger.Default.Send(
                new GTAskUserMessage("Dialog_Delete_User", "Dialog_Delete_User_Permanent", null, _model.DisplayName,
                    MessageDialogStyle.AffirmativeAndNegative, ret => {
                        // Only a non-negative answer from the dialog goes on to delete and send
                        // the flyout message.
                        if (ret == MessageDialogResult.Negative) return;
                        SimpleIoc.Default.GetInstance<GTComputerGroupEntryViewModel>().OnDelete(_model.Id);
                        Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, false, null));
                    }, GTAskUserMessage.YesNoDialogSettings)));
        }

        private void Save(object sender, RoutedEventArgs e) {
            DispatcherHelper.CheckBeginInvokeOnUI(() => {
                // OnSave runs before the flyout message is sent, and both run inside one
                // dispatched action.
                SimpleIoc.Default.GetInstance<GTComputerGroupEntryViewModel>().OnSave(_model.Id);
                Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, false, null));
            });
        }
    }
}
