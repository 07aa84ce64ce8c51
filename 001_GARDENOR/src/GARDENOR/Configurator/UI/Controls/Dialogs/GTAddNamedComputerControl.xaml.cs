/*
 * Lets the user add named computers that are outside a group, known here only by its id, to that
 * group. The constructor binds a new GTUserGroupEntryViewModel to GroupMemberControl and loads the
 * non-members. AddComputer adds every ticked entry, marks it with the group id, refreshes the
 * container's GTComputerGroupEntryViewModel named-computer entries and reloads the list. Save runs
 * AddComputer and then Close, which sends a top flyout message and refreshes the same entries.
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
    public partial class GTAddNamedComputerControl
    {
        private readonly long _groupId;

        internal GTUserGroupEntryViewModel GroupMember { get; }

        public GTAddNamedComputerControl(long groupId)
        {
            InitializeComponent();
            _groupId = groupId;
            GroupMember = new GTUserGroupEntryViewModel();
            GroupMemberControl.ItemsSource = GroupMember;
            LoadComputerGroup();
        }

        private void AddComputer(object sender, RoutedEventArgs e)
        {
            // CheckBeginInvokeOnUI runs the block at once when already on the UI thread and queues
            // it otherwise, so on the UI thread the add finishes before Save calls Close.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                var selectedPeople = GroupMember.Where(x => x.IsSelected).ToList();

                foreach (var selectedPerson in selectedPeople)
                {
                    GTUserGroupEntryViewModel.OnAddNamedComputerToGroup(selectedPerson.Id, _groupId);
                    selectedPerson.GroupId = _groupId;
                }

                SimpleIoc.Default.GetInstance<GTComputerGroupEntryViewModel>().FetchNamedComputerGroupsEntries(_groupId);
                LoadComputerGroup();
                ChangeSelectionState(null, null);
            });
        }

        private void ChangeSelectionState(object sender, RoutedEventArgs e)
        {
            // Both buttons are enabled only while at least one entry is ticked, so an empty list
            // leaves them off.
            SaveButton.IsEnabled = GroupMember.Any(x => x.IsSelected);
            ApplyButton.IsEnabled = GroupMember.Any(x => x.IsSelected);
        }

        private void Close(object sender, RoutedEventArgs e)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top));
                SimpleIoc.Default.GetInstance<GTComputerGroupEntryViewModel>().FetchNamedComputerGroupsEntries(_groupId);
            });
        }

        private void LoadComputerGroup() =>
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
                GroupMember.LoadAllNamedComputerNotInGroup(_groupId));

        private void Save(object sender, RoutedEventArgs e)
        {
            AddComputer(sender, e);
            Close(sender, e);
        }
    }
}
