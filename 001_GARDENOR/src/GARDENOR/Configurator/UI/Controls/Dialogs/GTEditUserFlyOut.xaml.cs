/*
 * Code-behind for a flyout that edits one user group entry and keeps a snapshot so edits can be
 * undone. The constructor binds the DTO and clones it. Abort copies fields from the clone back
 * onto the live DTO and then runs Close. Delete and Save pass the entry's Id to the
 * GTUserGroupEntryViewModel from SimpleIoc, then send the top-position GTShowFlyout message.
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
    ///     Interaktionslogik für GTEditUserFlyOut.xaml
    /// </summary>
    public partial class GTEditUserFlyOut : UserControl {
        private readonly GTSimpleGroupEntryDto _model;
        /// <summary>
        /// This copy is taken at construction, before any edit, and holds the values that Abort
        /// restores.
        /// </summary>
        private readonly GTSimpleGroupEntryDto _modelOld;

        public GTEditUserFlyOut(GTSimpleGroupEntryDto model) {
            InitializeComponent();
            DataContext = model;
            _model = model;
            // ReSharper disable once VirtualMemberCallInConstructor
            _modelOld = model.Clone();
        }

        /// <summary>
        /// Restores seven fields by assignment onto the same instance rather than swapping objects,
        /// so everything holding that DTO sees the old values; any field not listed here keeps its
        /// edit.
        /// </summary>
        private void Abort(object sender, RoutedEventArgs e) {
            _model.Comment = _modelOld.Comment;
            _model.Name = _modelOld.Name;
            _model.Alias = _modelOld.Alias;
            _model.AliasLong = _modelOld.AliasLong;
            _model.AliasShort = _modelOld.AliasShort;
            _model.DisplayName = _modelOld.DisplayName;
            _model.Email = _modelOld.Email;
            Close(sender, e);
        }

        private void Close(object sender, RoutedEventArgs e) {
            DispatcherHelper.CheckBeginInvokeOnUI(() => Messenger.Default.Send(
                new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, false, null)));
        }

        private void Delete(object sender, RoutedEventArgs e) {
            DispatcherHelper.CheckBeginInvokeOnUI(() => Messenger.Default.Send(
                new GTAskUserMessage("Dialog_Delete_User", "Dialog_Delete_User_Permanent", null, _model.DisplayName,
                    MessageDialogStyle.AffirmativeAndNegative, ret => {
                        // A Negative answer ends here, leaving the entry and the flyout untouched.
                        if (ret == MessageDialogResult.Negative) return;
                        SimpleIoc.Default.GetInstance<GTUserGroupEntryViewModel>().OnDelete(_model.Id);
                        Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, false, null));
                    }, GTAskUserMessage.YesNoDialogSettings)));
        }

        private void Save(object sender, RoutedEventArgs e) {
            DispatcherHelper.CheckBeginInvokeOnUI(() => {
                SimpleIoc.Default.GetInstance<GTUserGroupEntryViewModel>().OnSave(_model.Id);
                Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, false, null));
            });
        }
    }
}
