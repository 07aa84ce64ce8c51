/*
 * Lists the project groups and shows the selected group's projects beside the list. PrjGroup's
 * ItemsSource is used as a GTComputerUserGroupViewModel for fetching, creating and looking up
 * groups. Selecting, creating or deleting a group puts a new GTProjectGrid into Datagrid.
 * SetCurrentGroup keeps CurrentGroup, the name panel and the delete button in step with the list
 * selection. The constructor fetches the groups, shows the current one, sends the help page
 * message and sorts the list by Name.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.ViewModel;
using MahApps.Metro.Controls.Dialogs;
using Shared.DB.DTO;
using Shared.Messages;

namespace GARDENOR.Configurator.UI.Controls
{
    /// <summary>
    /// Interaction logic for GTProjectGroupDetails.xaml
    /// </summary>
    public partial class GTProjectGroupDetails
    {
        public GTSimpleGroupDto CurrentGroup { get; set; } = new GTSimpleGroupDto();

        public GTProjectGroupDetails()
        {
            InitializeComponent();
            LoadProjectGroup();
            // Uses whatever CurrentGroup holds now: the group chosen by SetCurrentGroup if the
            // fetch ran inline, otherwise the empty DTO the property starts with.
            LoadGroup(CurrentGroup);
            Messenger.Default.Send(new GTHelpBrowseMessage("res_projectgroups.html"));

            // Sorting on the default view orders the list by the Name property ascending, whatever
            // order the fetch returns.
            var view = (CollectionView) CollectionViewSource.GetDefaultView(PrjGroup.ItemsSource);
            view.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
        }

        private void CreateGroup(object sender, RoutedEventArgs e)
        {
            // A new group takes the current group's type, or Project when no group is current;
            // null from a missing view model or a failed create leaves the selection as it was.
            var group = (PrjGroup.ItemsSource as GTComputerUserGroupViewModel)?.CreateNewGroup(CurrentGroup?.Type ?? GTGroupType.Project);
            if (group == null) return;
            PrjGroup.SelectedItem = group;
            LoadGroup(group);
        }

        private void DeleteGroup(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new GTAskUserMessage("Group_Delete_Ask", "Group_Delete_Text", null, CurrentGroup.Name,
                MessageDialogStyle.AffirmativeAndNegative, ret =>
                {
                    try
                    {
                        // Only an Affirmative answer deletes. The list is refetched and the detail
                        // grid reloaded after deletion, and any exception from these steps is
                        // discarded.
                        if (ret != MessageDialogResult.Affirmative) return;
                        CurrentGroup.OnDelete();
                        LoadProjectGroup();
                        LoadGroup(CurrentGroup);
                    }
                    catch
                    {
                        // ignored
                    }
                }, GTAskUserMessage.YesNoDialogSettings));
        }

        private void LoadGroup(GTSimpleGroupDto selectedItem)
        {
            if (selectedItem == null) return;
            // Builds a fresh project grid for each selection instead of rebinding the old one.
            Datagrid.Content = new GTProjectGrid(selectedItem);
            SetCurrentGroup();
        }

        private void LoadProjectGroup()
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                (PrjGroup.ItemsSource as GTComputerUserGroupViewModel)?.FetchProjectGroups();
                SetCurrentGroup();
            });
        }

        private void OnGroupFocused(object sender, MouseButtonEventArgs e)
        {
            var ctr = sender as ContentControl;
            if (ctr == null) return;
            // The clicked item's DataContext must be a GTSimpleGroupDto, or the cast throws; First
            // throws if no listed group has the same Id.
            var group = (GTSimpleGroupDto) ctr.DataContext;
            var elem = PrjGroup.ItemsSource;
            if (elem != null)
                PrjGroup.SelectedItem = (elem as GTComputerUserGroupViewModel)?.First(x => x.Id == group.Id);
            LoadGroup(PrjGroup.SelectedItem as GTSimpleGroupDto);
            SetCurrentGroup();
        }

        private void SetCurrentGroup()
        {
            // With nothing selected the first entry is chosen; on an empty list the selection
            // stays null, so CurrentGroup becomes null.
            if (PrjGroup.SelectedItem == null) PrjGroup.SelectedIndex = 0;
            CurrentGroup = PrjGroup.SelectedItem as GTSimpleGroupDto;
            PrjGroupNameContent.DataContext = CurrentGroup;
            if (PrjDeleteBtn != null)
                PrjDeleteBtn.IsEnabled = CurrentGroup != null && CurrentGroup.Id != 0;
        }
    }
}
