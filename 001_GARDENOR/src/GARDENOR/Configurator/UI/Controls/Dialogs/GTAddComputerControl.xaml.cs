/*
 * Lets the user pick computers that are not yet in a given group and add them to it. The
 * constructor binds a fresh GTUserGroupEntryViewModel list to GroupMemberControl and fills it with
 * the group's non-members. Apply and Save both run AddComputer, which adds each ticked entry,
 * refreshes the container's shared computer-group view model and reloads the list. Save then runs
 * Close, which raises a top flyout message and refreshes again.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.ViewModel;
using Shared.Messages;

namespace GARDENOR.Configurator.UI.Controls.Dialogs
{
    public partial class GTAddComputerControl
    {
        private readonly GTSimpleGroupDto _group;

        internal GTUserGroupEntryViewModel GroupMember { get; }

        public GTAddComputerControl(GTSimpleGroupDto group)
        {
            InitializeComponent();
            _group = group;
            GroupMember = new GTUserGroupEntryViewModel();
            GroupMemberControl.ItemsSource = GroupMember;
            LoadComputerGroup();
        }

        private void AddComputer() =>
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                // ToList fixes the set of selected entries before the loop changes their group
                // fields.
                var selectedPeople = GroupMember.Where(x => x.IsSelected).ToList();

                foreach (var selectedPerson in selectedPeople)
                {
                    GTUserGroupEntryViewModel.OnAddComputerToGroup(selectedPerson.Id, _group);

                    // Entries are updated in place so the shown list matches the new membership
                    // before it is reloaded.
                    selectedPerson.GroupId = _group.Id;
                    selectedPerson.GroupName = _group.Name;
                }

                SimpleIoc.Default.GetInstance<GTComputerGroupEntryViewModel>().FetchComputerGroupsEntries(_group.Id);
                LoadComputerGroup();
                // Re-evaluates the buttons; with no ticked entries left, both Save and Apply are
                // disabled.
                ChangeSelectionState(null, null);
            });

        private void Apply(object sender, RoutedEventArgs e) => AddComputer();

        private void ChangeSelectionState(object sender, RoutedEventArgs e)
        {
            SaveButton.IsEnabled = GroupMember.Any(x => x.IsSelected);
            ApplyButton.IsEnabled = GroupMember.Any(x => x.IsSelected);
        }

        private void Close(object sender, RoutedEventArgs e)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top));
                SimpleIoc.Default.GetInstance<GTComputerGroupEntryViewModel>().FetchComputerGroupsEntries(_group.Id);
            });
        }

        private void LoadComputerGroup() =>
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
                GroupMember.LoadAllComputerNotInGroup(_group));

        private void Save(object sender, RoutedEventArgs e)
        {
            AddComputer();
            Close(sender, e);
        }
    }
}
