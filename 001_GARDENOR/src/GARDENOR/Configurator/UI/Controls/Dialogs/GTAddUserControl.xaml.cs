/*
 * Shows the users who are not yet in one group as a selectable list, and adds the selected users
 * to that group. The constructor binds a new local GTUserGroupEntryViewModel to GroupMemberControl
 * and fills it through LoadUserGroup. Apply adds the users and keeps the dialog open. Save adds
 * them and then closes. After an add, the view model registered in SimpleIoc.Default refetches the
 * group's entries, the local list is reloaded and the buttons are re-evaluated. Close sends a
 * GTShowFlyout message for the top position and refetches again.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.ViewModel;
using Shared.Messages;

namespace GARDENOR.Configurator.UI.Controls.Dialogs
{
    /// <summary>
    ///     Interaktionslogik für GTAddUserControl.xaml
    /// </summary>
    public partial class GTAddUserControl : UserControl
    {
        /// <summary>
        /// The target group, set once in the constructor and used by every add, reload and refetch.
        /// </summary>
        private readonly GTSimpleGroupDto _group;

        /// <summary>
        /// Holds only the candidates shown in this dialog. It is a separate instance from the one
        /// resolved through SimpleIoc.Default in AddUsers and Close.
        /// </summary>
        internal GTUserGroupEntryViewModel GroupMember { get; }

        public GTAddUserControl(GTSimpleGroupDto group)
        {
            InitializeComponent();

            _group = @group;

            GroupMember = new GTUserGroupEntryViewModel();

            GroupMemberControl.ItemsSource = GroupMember;

            LoadUserGroup();
        }

        private void AddUsers()
        {
            // CheckBeginInvokeOnUI runs the action at once when already on the UI thread and
            // otherwise queues it there. The refetch, reload and button update below do not wait
            // for a queued action.
            DispatcherHelper.CheckBeginInvokeOnUI(
                () =>
                {
                    // ToList takes a snapshot of the selected entries before the loop changes
                    // them.
                    var entries = GroupMember.Where(x => x.IsSelected).ToList();
                    foreach (GTSimpleGroupEntryDto entry in entries)
                    {
                        GTUserGroupEntryViewModel.OnAddUserToGroup(entry.Id, _group);
                        // Setting GroupId and GroupName marks the entry as a member locally,
                        // without waiting for the reload.
                        entry.GroupId = _group.Id;
                        entry.GroupName = _group.Name;
                    }
                });

            SimpleIoc.Default.GetInstance<GTUserGroupEntryViewModel>().FetchUserGroupsEntries(_group.Id);

            LoadUserGroup();

            // Passing null arguments works because ChangeSelectionState never reads them.
            ChangeSelectionState(null, null);
        }

        private void Apply(object sender, RoutedEventArgs e)
        {
            AddUsers();
        }

        private void ChangeSelectionState(object sender, RoutedEventArgs e)
        {
            // Both buttons are enabled only while at least one listed entry is selected. After a
            // reload with no selection, both are disabled.
            SaveButton.IsEnabled = GroupMember.Any(x => x.IsSelected);
            ApplyButton.IsEnabled = GroupMember.Any(x => x.IsSelected);
        }

        private void Close(object sender, RoutedEventArgs e)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top));
                SimpleIoc.Default.GetInstance<GTUserGroupEntryViewModel>().FetchUserGroupsEntries(_group.Id);
            });
        }

        private void LoadUserGroup()
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() => { GroupMember.LoadAllUsersNotInGroup(_group); });
        }

        private void Save(object sender, RoutedEventArgs e)
        {
            AddUsers();
            // Close runs right after AddUsers, so the group is refetched a second time when the
            // dialog closes.
            Close(sender, e);
        }
    }
}
