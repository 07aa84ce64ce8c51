/*
 * Lets the user add named users who are not yet in the group with the given id to that group. A
 * new GTUserGroupEntryViewModel, separate from the one held by the SimpleIoc container, feeds
 * GroupMemberControl with the users outside the group. AddUsers adds each ticked user and sets its
 * group id, then refreshes the container's instance and reloads the local list. Save follows this
 * with Close, which sends a top flyout message.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.ViewModel;
using Shared.Messages;

namespace GARDENOR.Configurator.UI.Controls.Dialogs
{
    public partial class GTAddNamedUserControl
    {
        private readonly long _groupId;

        internal GTUserGroupEntryViewModel GroupMember { get; }

        public GTAddNamedUserControl(long groupId)
        {
            InitializeComponent();
            _groupId = groupId;
            // This instance holds only the dialog's candidate list; the container's instance is
            // the one refreshed after adding.
            GroupMember = new GTUserGroupEntryViewModel();
            GroupMemberControl.ItemsSource = GroupMember;
            LoadUserGroup();
        }

        private void AddUsers(object sender, RoutedEventArgs e)
        {
            // Only this loop goes through the dispatcher; the refresh, reload and button update
            // below run directly on the calling thread.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                var selectedPeople = GroupMember.Where(x => x.IsSelected).ToList();

                foreach (var selectedPerson in selectedPeople)
                {
                    GTUserGroupEntryViewModel.OnAddNamedUserToGroup(selectedPerson.Id, _groupId);

                    selectedPerson.GroupId = _groupId;
                }
            });

            SimpleIoc.Default.GetInstance<GTUserGroupEntryViewModel>().FetchNamedUserGroupsEntries(_groupId);
            LoadUserGroup();
            ChangeSelectionState(null, null);
        }

        private void ChangeSelectionState(object sender, RoutedEventArgs e)
        {
            // An empty or wholly unticked list disables both buttons.
            SaveButton.IsEnabled = GroupMember.Any(x => x.IsSelected);
            ApplyButton.IsEnabled = GroupMember.Any(x => x.IsSelected);
        }

        private void Close(object sender, RoutedEventArgs e)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top));
                SimpleIoc.Default.GetInstance<GTUserGroupEntryViewModel>().FetchNamedUserGroupsEntries(_groupId);
            });
        }

        private void LoadUserGroup() =>
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
                GroupMember.LoadAllNamedUsersNotInGroup(_groupId));

        private void Save(object sender, RoutedEventArgs e)
        {
            AddUsers(sender, e);
            Close(sender, e);
        }
    }
}
