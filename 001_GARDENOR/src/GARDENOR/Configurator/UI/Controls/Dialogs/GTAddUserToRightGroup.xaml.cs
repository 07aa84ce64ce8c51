/*
 * Shows the users who are not in a right group as a selectable list, and adds the selected users
 * to that group. The constructor binds a new local GTUserGroupEntryViewModel to GroupMemberControl
 * and fills it through LoadUserGroup. Apply adds the users and keeps the dialog open; Save adds
 * them and then closes. Inside one UI-thread action, AddUsers runs the add calls, refetches the
 * right group on the GTUserGroupRightEntryViewModel registered in SimpleIoc.Default, reloads the
 * list and updates the buttons. Close instead refetches through the registered
 * GTUserGroupEntryViewModel.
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
    ///     Interaktionslogik für GTAddUserToRightGroup.xaml
    /// </summary>
    public partial class GTAddUserToRightGroup : UserControl
    {
        /// <summary>
        /// The right group, passed as a GTRightGroupsDto object rather than an id to every add,
        /// load and fetch.
        /// </summary>
        private readonly GTRightGroupsDto _group;

        /// <summary>
        /// The local candidate list shown in GroupMemberControl.
        /// </summary>
        internal GTUserGroupEntryViewModel GroupMember { get; }

        public GTAddUserToRightGroup(GTRightGroupsDto group)
        {
            InitializeComponent();

            _group = @group;

            GroupMember = new GTUserGroupEntryViewModel();

            GroupMemberControl.ItemsSource = GroupMember;

            LoadUserGroup();
        }

        private void AddUsers()
        {
            // Everything below runs as one UI-thread action, so the reload and button update
            // follow the add calls.
            DispatcherHelper.CheckBeginInvokeOnUI(
                () =>
                {
                    // Takes a snapshot of the selection before any entry is added.
                    var entries = GroupMember.Where(x => x.IsSelected).ToList();

                    foreach (GTSimpleGroupEntryDto entry in entries)
                    {
                        GTUserGroupEntryViewModel.OnAddUserToRightGroup(entry.Id, _group);
                    }

                    // Unlike Close, the refetch here is resolved as GTUserGroupRightEntryViewModel
                    // from the container.
                    SimpleIoc.Default.GetInstance<GTUserGroupRightEntryViewModel>().FetchRightGroupsEntries(_group);

                    LoadUserGroup();

                    // Re-evaluates the buttons against the reloaded list. Both null arguments are
                    // ignored.
                    ChangeSelectionState(null, null);
                });
        }

        private void Apply(object sender, RoutedEventArgs e)
        {
            AddUsers();
        }

        private void ChangeSelectionState(object sender, RoutedEventArgs e)
        {
            // Both buttons are enabled only while at least one entry is selected.
            SaveButton.IsEnabled = GroupMember.Any(x => x.IsSelected);
            ApplyButton.IsEnabled = GroupMember.Any(x => x.IsSelected);
        }

        private void Close(object sender, RoutedEventArgs e)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top));
                // Sends the top-position flyout message, then refetches the right group through
                // the registered GTUserGroupEntryViewModel.
                SimpleIoc.Default.GetInstance<GTUserGroupEntryViewModel>().FetchRightGroupsEntries(_group);
            });
        }

        private void LoadUserGroup()
        {
            // Loads only the users who are not already in _group.
            DispatcherHelper.CheckBeginInvokeOnUI(() => { GroupMember.LoadAllUsersNotInRightGroup(_group); });
        }

        private void Save(object sender, RoutedEventArgs e)
        {
            AddUsers();
            // Close runs right after the adds are scheduled.
            Close(sender, e);
        }
    }
}
