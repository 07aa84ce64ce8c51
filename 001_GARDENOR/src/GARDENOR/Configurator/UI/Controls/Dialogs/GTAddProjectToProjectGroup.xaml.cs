/*
 * Lets the user add projects that are outside a project group to that group. GroupMemberControl
 * shows a new GTProjectGroupEntryViewModel filled with the projects not in the group. AddUsers
 * adds each ticked project with its ProjectType, then updates the buttons, refreshes the
 * container's project-group entries and sends GTReloadProjectGridMessage. Apply reloads the
 * candidate list afterward; Save instead runs Close, which repeats the refresh and reload message
 * and sends a top flyout message.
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
    public partial class GTAddProjectToProjectGroup
    {
        private readonly GTSimpleGroupDto _group;

        internal GTProjectGroupEntryViewModel GroupMember { get; }

        public GTAddProjectToProjectGroup(GTSimpleGroupDto group)
        {
            InitializeComponent();
            _group = group;
            GroupMember = new GTProjectGroupEntryViewModel();
            GroupMemberControl.ItemsSource = GroupMember;
            LoadProjects();
        }

        /// <summary>
        /// Runs on the calling thread without the dispatcher, unlike LoadProjects, and does not
        /// reload the candidate list itself.
        /// </summary>
        private void AddUsers()
        {
            var selectedPeople = GroupMember.Where(x => x.IsSelected).ToList();

            foreach (var selectedPerson in selectedPeople)
            {
                GTProjectGroupEntryViewModel.OnAddProjectToProjectGroup(selectedPerson.Id,
                    selectedPerson.ProjectType, _group);
            }

            // The buttons are recomputed from the current list, before Apply reloads it.
            ChangeSelectionState(null, null);
            SimpleIoc.Default.GetInstance<GTProjectGroupEntryViewModel>().FetchProjectGroupsEntries(_group.Id);
            Messenger.Default.Send(new GTReloadProjectGridMessage());
        }

        private void Apply(object sender, RoutedEventArgs e)
        {
            AddUsers();

            LoadProjects();
        }

        private void ChangeSelectionState(object sender, RoutedEventArgs e)
        {
            SaveButton.IsEnabled = GroupMember.Any(x => x.IsSelected);
            ApplyButton.IsEnabled = GroupMember.Any(x => x.IsSelected);
        }

        private void Close(object sender, RoutedEventArgs e)
        {
            SimpleIoc.Default.GetInstance<GTProjectGroupEntryViewModel>().FetchProjectGroupsEntries(_group.Id);
            Messenger.Default.Send(new GTReloadProjectGridMessage());
            Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top));
        }

        private void LoadProjects() =>
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
                GroupMember.LoadAllProjectsNotInProjectGroup(_group));

        private void Save(object sender, RoutedEventArgs e)
        {
            AddUsers();
            // Close refreshes and sends GTReloadProjectGridMessage again, so on Save both happen
            // twice.
            Close(sender, e);
        }
    }
}
