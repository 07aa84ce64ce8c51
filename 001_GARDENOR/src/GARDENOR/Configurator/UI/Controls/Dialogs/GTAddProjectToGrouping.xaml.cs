/*
 * Lets the user pick projects that are not yet in a given grouping and add them to it. The
 * constructor fills the list through LoadProjects. Apply adds the checked entries and reloads the
 * list, while Save adds them and then closes. Each add ends by broadcasting
 * GTReloadProjectGridMessage so other views can redraw, and closing runs the caller's callback
 * after sending the flyout message.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Shared.ViewModel;
using GARDENOR.ViewModel;
using Shared.DB.Model;
using Shared.Messages;

namespace GARDENOR.Configurator.UI.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for GTAddProjectToGrouping.xaml
    /// </summary>
    public partial class GTAddProjectToGrouping
    {
        internal GTProjectGroupEntryViewModel GroupMember { get; }
        private readonly GTProjectGroupingDto _group;
        private readonly Action _onClose;
        public GTAddProjectToGrouping(GTProjectGroupingDto group, Action onClose)
        {
            InitializeComponent();
            _group = group;
            _onClose = onClose;
            GroupMember = new GTProjectGroupEntryViewModel();
            // The view model is itself the item source, so the checked entries are read straight
            // from it when adding.
            GroupMemberControl.ItemsSource = GroupMember;
            LoadProjects();
        }

        private void AddUsers() {
            var changed = GroupMember.Where(x => x.IsSelected).ToList();
            foreach (var user in changed) {
                GTProjectGroupEntryViewModel.OnAddProjectToGrouping(user.Id,user.ProjectType,_group);
            }

            // Re-evaluates the Save and Apply buttons after adding; the handler ignores its
            // arguments, so nulls are passed.
            ChangeSelectionState(null,null);
            Messenger.Default.Send(new GTReloadProjectGridMessage());
        }

        private void Apply(object sender, RoutedEventArgs e)
        {
            AddUsers();
            // Reloading afterwards rebuilds the list against the grouping's updated contents.
            LoadProjects();
        }

        private void ChangeSelectionState(object sender, RoutedEventArgs e) {
            SaveButton.IsEnabled = GroupMember.Any(x => x.IsSelected);
            ApplyButton.IsEnabled = GroupMember.Any(x => x.IsSelected);
        }

        private void Close(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new GTShowFlyout());
            _onClose();
        }

        private void LoadProjects() {
            // CheckBeginInvokeOnUI runs the load at once when already on the UI thread and
            // otherwise queues it to the dispatcher.
            DispatcherHelper.CheckBeginInvokeOnUI(() => GroupMember.LoadAllProjectsNotInGrouping(_group));
        }

        private void Save(object sender, RoutedEventArgs e) {
            AddUsers();
            Close(sender,e);
        }
    }
}
