/*
 * Shows the users who are not in a project group as a selectable list, and adds the selected users
 * to it. The constructor binds a new local GTUserGroupEntryViewModel to GroupMemberControl and
 * loads it through LoadUserGroup. Apply adds the users and keeps the dialog open; Save adds them
 * and then closes. In AddUsers the add calls, the project-group refetch on the view model
 * registered in SimpleIoc.Default, the reload and the button update all run inside one UI-thread
 * action, in that order.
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
    ///     Interaktionslogik für GTAddUserToProjectGroup.xaml
    /// </summary>
    public partial class GTAddUserToProjectGroup : UserControl
    {
        /// <summary>
        /// The project group that receives the users, fixed for the dialog's lifetime.
        /// </summary>
        private readonly GTSimpleGroupDto _group;

        /// <summary>
        /// The local candidate list, separate from the instance resolved through SimpleIoc.Default.
        /// </summary>
        internal GTUserGroupEntryViewModel GroupMember { get; }

        public GTAddUserToProjectGroup(GTSimpleGroupDto group)
        {
            InitializeComponent();

            _group = @group;

            GroupMember = new GTUserGroupEntryViewModel();

            GroupMemberControl.ItemsSource = GroupMember;

            LoadUserGroup();
        }

        private void AddUsers()
        {
            // Keeping every step inside this action makes the refetch and reload run only after
            // all the add calls.
            DispatcherHelper.CheckBeginInvokeOnUI(
                () =>
                {
                    // Takes a snapshot of the selected entries before any add call is made.
                    var entries = GroupMember.Where(x => x.IsSelected).ToList();

                    foreach (GTSimpleGroupEntryDto entry in entries)
                    {
                        GTUserGroupEntryViewModel.OnAddUserToProjectGroup(entry.Id, _group);
                    }

                    // Refreshes the shared view model so that views bound to it show the new
                    // members.
                    SimpleIoc.Default.GetInstance<GTUserGroupEntryViewModel>().FetchProjectGroupsEntries(_group.Id);

                    LoadUserGroup();

                    // Runs after the reload, so the buttons reflect the new list. The null
                    // arguments are never read.
                    ChangeSelectionState(null, null);
                });
        }

        private void Apply(object sender, RoutedEventArgs e)
        {
            AddUsers();
        }

        private void ChangeSelectionState(object sender, RoutedEventArgs e)
        {
            // Save and Apply are enabled only while at least one entry is selected.
            SaveButton.IsEnabled = GroupMember.Any(x => x.IsSelected);
            ApplyButton.IsEnabled = GroupMember.Any(x => x.IsSelected);
        }

        private void Close(object sender, RoutedEventArgs e)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                // Sends the top-position flyout message and refetches the project group's entries
                // from the shared view model.
                Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top));
                SimpleIoc.Default.GetInstance<GTUserGroupEntryViewModel>().FetchProjectGroupsEntries(_group.Id);
            });
        }

        private void LoadUserGroup()
        {
            // Loads only the users who are not yet in _group.
            DispatcherHelper.CheckBeginInvokeOnUI(() => { GroupMember.LoadAllUsersNotInProjectGroup(_group); });
        }

        private void Save(object sender, RoutedEventArgs e)
        {
            AddUsers();
            // The adds are queued or already done before Close sends the flyout message.
            Close(sender, e);
        }
    }
}
