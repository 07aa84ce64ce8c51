/*
 * Code-behind for a page where the user chooses between custom and automatic project groupings,
 * sees the groupings of that kind and creates or deletes custom ones. A two-entry list of group
 * kinds decides which grouping list is visible and which grouping the view model treats as
 * current. Selection changes are then passed to the hosted GTProjectGroupingView through
 * GroupChanged. The page listens on the MVVM Light messenger for database-load and sort-change
 * messages and sends reload messages to the project grid. The constructor sets _context, and most
 * handlers do nothing or fail without it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GARDENOR.Configurator.UI.Controls.Grouping;
using GARDENOR.Shared.ViewModel.Controls;
using GARDENOR.ViewModel;
using MahApps.Metro.Controls.Dialogs;
using NLog;
using Shared.DApp.Generic;
using Shared.DB.DTO;
using Shared.DB.Model;
using Shared.Enums;
using Shared.Extensions;
using Shared.i18n;
using Shared.Messages;
using Shared.ViewModel;

namespace GARDENOR.Configurator.UI
{
    public partial class GTGroupingUi : GTGenericBrowserPage
    {
        #region public

        /// <summary>
        /// Used only by RefreshView, to log each grouping's name and position after a sort change.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Taken from ProjectGrouping's DataContext. It is null if that DataContext is not a
        /// GTProjectGroupingViewModel, and then ChangeGroup and the list selection handler return
        /// at once.
        /// </summary>
        private readonly GTProjectGroupingViewModel _context;
        /// <summary>
        /// Replaced by a fresh instance on every database load. It stays null if the constructor
        /// returns early, which is why handlers call it with ?.
        /// </summary>
        private GTProjectGroupingView _view;
        /// <summary>
        /// Holds the two group-kind entries: index 0 is custom grouping and index 1 is automatic
        /// grouping. ChangeGroup relies on this order when it tests SelectedIndex.
        /// </summary>
        private readonly GTGroupViewModel _allUserGroupTypes = new GTGroupViewModel();

        /// <inheritdoc />
        public GTGroupingUi()
        {
            InitializeComponent();
            // On a database load, FetchData re-fetches the groupings and rebuilds the grid view.
            Messenger.Default.Register<GTDatabaseLoaded>(this, FetchData);
            Init(HelpBrowser);
            AllGroups.ItemsSource = _allUserGroupTypes;
            _allUserGroupTypes.Add(new GTProjectGroup(GTLangUtil.GetTranslation("Groups_CustomProjectGroup_Title"),
                    1, true, null, GTGroupType.ProjectGrouping));
            _allUserGroupTypes.Add(new GTProjectGroup(GTLangUtil.GetTranslation("Groups_AutoProjectGroup_Title"),
                        1, true, null, GTGroupType.ProjectAutoGrouping));

            Messenger.Default.Register<GTSortChangedMessage>(this, RefreshView);

            _context = ProjectGrouping.DataContext as GTProjectGroupingViewModel;
            // _context is assigned before this line because ChangeGroup returns early while it is
            // null.
            AllGroups.SelectedIndex = 0;
            // The rest runs only if the grouping list's items are exposed as a CollectionView.
            // Otherwise sorting, grid creation and visibility setup are all skipped.
            if (CollectionViewSource.GetDefaultView(ProjectGroupingList.ItemsSource) is not CollectionView cv) return;
            // Sorts by Pos and then by Name, so groupings with equal positions are listed
            // alphabetically.
            cv.SortDescriptions.Add(new SortDescription("Pos", ListSortDirection.Ascending));
            cv.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            // Setting -1 and then 0 raises a selection change even when item 0 was already
            // selected, so the buttons and the grid view are synced again.
            ProjectGroupingList.SelectedIndex = -1;
            ProjectGroupingList.SelectedIndex = 0;
            Messenger.Default.Send(new GTReloadProjectGridMessage());
            ProjectGrouping.Visibility = Visibility.Visible;
            _view = new GTProjectGroupingView();
            Datagrid.Content = _view;
            Datagrid.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Selecting a group kind makes the kind's remembered grouping current, or the first one in
        /// its collection if none is remembered. That choice is stored back as remembered, then the
        /// buttons and list visibility are set. First throws if the collection is empty.
        /// </summary>
        private void ChangeGroup(object sender, SelectionChangedEventArgs e)
        {
            // Ignores events raised before the list or the view model exist, and deselections that
            // add no item.
            if (AllGroups == null || _context == null) return;
            if (e.AddedItems.Count == 0) return;
            if (e.AddedItems[0] is not GTProjectGroup tmp) return;

            switch (tmp.GroupType)
            {
                case GTGroupType.ProjectGrouping:
                    CreateCustomPrijectGroupBtn.IsEnabled = true;
                    _context.CurrentGrouping = _context.CurrentProjectGrouping ?? _context.ProjectGroups.First();
                    _context.CurrentProjectGrouping = _context.CurrentGrouping;
                    // Delete is enabled only for a grouping of type Custom. A null current
                    // grouping disables it.
                    CustomPrjGroupDeleteBtn.IsEnabled = _context.CurrentGrouping is
                                                            { GroupType: GTProjectGrouping.Custom };
                    break;
                default:
                    // Any kind other than ProjectGrouping is treated as automatic, where creating
                    // and deleting are both disabled.
                    _context.CurrentGrouping = _context.CurrentAutoProjectGrouping ?? _context.AutoProjectGroups.First() ;
                    _context.CurrentAutoProjectGrouping = _context.CurrentGrouping;
                    CreateCustomPrijectGroupBtn.IsEnabled = false;
                    CustomPrjGroupDeleteBtn.IsEnabled = false;
                    break;
            }

            // Visibility is chosen by index, not by tmp.GroupType. The two agree because entry 0
            // is the custom kind.
            if (AllGroups.SelectedIndex == 0)
            {
                AutoProjectGroupingList.Visibility = Visibility.Hidden;
                ProjectGroupingList.Visibility = Visibility.Visible;
            }
            else
            {
                AutoProjectGroupingList.Visibility = Visibility.Visible;
                ProjectGroupingList.Visibility = Visibility.Hidden;
            }

            _view?.GroupChanged();
        }

        /// <summary>
        /// Callback for GTGlobals.CheckAdvancedExtensions. Only an Affirmative result creates a
        /// grouping through the container's view model, enables delete and reloads the project
        /// grid.
        /// </summary>
        private void CheckAdvExt(MessageDialogResult ret)
        {
            if (ret != MessageDialogResult.Affirmative) return;
            SimpleIoc.Default.GetInstance<GTProjectGroupingViewModel>().CreateNew();
            CustomPrjGroupDeleteBtn.IsEnabled = true;
            Messenger.Default.Send(new GTReloadProjectGridMessage());
        }

        private void CreateCustomProjectGroup(object sender, RoutedEventArgs e)
        {
            // The two translation keys name the license warning. CheckAdvExt acts only on the
            // result it receives.
            GTGlobals.CheckAdvancedExtensions("Global_Lic_Warning", "Global_Lic_Warning_CustomGroup",
                CheckAdvExt);
        }

        private void DeleteCustomProjectGroup(object sender, RoutedEventArgs e)
        {
            // The grouping is captured before the dialog opens, so the callback deletes the one
            // that was current when the button was pressed.
            var context = SimpleIoc.Default.GetInstance<GTProjectGroupingViewModel>();
            var group = context.CurrentGrouping;
            // Asks with yes/no settings and shows the group's name. The deletion happens only
            // inside the callback on an Affirmative answer.
            Messenger.Default.Send(new GTAskUserMessage("Group_Delete_Ask", "Group_Delete_Text", null, group.Name,
                MessageDialogStyle.AffirmativeAndNegative, ret =>
                {
                    if (ret != MessageDialogResult.Affirmative) return;
                    _context.OnDelete(group);
                    ((ProjectGroupingList.ItemsSource as ObservableCollection<GTProjectGroupingDto>))
                        ?.Remove(group);
                    ProjectGroupingList.SelectedIndex = 0;
                    if (ProjectGroupingList.SelectedItem is not GTProjectGroupingDto g) return;
                    // After falling back to the first entry, delete stays enabled only if that
                    // entry is Custom.
                    if (g.GroupType != GTProjectGrouping.Custom)
                        CustomPrjGroupDeleteBtn.IsEnabled = false;
                }, GTAskUserMessage.YesNoDialogSettings)
            );
        }

        /// <summary>
        /// Handles a database load: re-fetches groupings and reselects the first entry of whichever
        /// list is visible. It then swaps in a new grid view and reloads the project grid.
        /// </summary>
        private void FetchData(object obj)
        {
            _context.FetchData();
            if (ProjectGroupingList.Visibility == Visibility.Visible)
            {
                ProjectGroupingList.SelectedIndex = -1;
                ProjectGroupingList.SelectedIndex = 0;
            }
            else
            {
                AutoProjectGroupingList.SelectedIndex = -1;
                AutoProjectGroupingList.SelectedIndex = 0;
            }

            _view = new GTProjectGroupingView();
            Datagrid.Content = _view;
            Datagrid.Visibility = Visibility.Visible;
            Messenger.Default.Send(new GTReloadProjectGridMessage());
        }

        private void OnAllGroupTypeFocused(object sender, MouseButtonEventArgs e)
        {
            if (sender is not ContentControl control) return;
            // The entry's DataContext is cast directly, so anything other than a GTProjectGroup
            // throws here.
            var g = (GTProjectGroup)control.DataContext;
            ProjectGroupingList.SelectedIndex = 0;
            Messenger.Default.Send(new GTReloadProjectGridMessage());
            // Resets the custom list to its first entry and filters the grid view to the clicked
            // group kind.
            _view?.DoFilter(g);
        }


        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Dispose(true);
        }

        private void ProjectGroupingList_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_context == null) return;

            // Keeps the grid view and both buttons in step with the new current grouping. Buttons
            // not yet created are skipped.
            _view?.GroupChanged();
            if (CustomPrjGroupDeleteBtn != null)
                CustomPrjGroupDeleteBtn.IsEnabled = _context.CurrentGrouping?.GroupType == GTProjectGrouping.Custom;

            if (CreateCustomPrijectGroupBtn is null) return;
            var groupType = _context.CurrentGrouping?.GroupType;
            // With no current grouping, the create button keeps its state. Otherwise it is enabled
            // when the numeric group type is at most 6: 6 enables it and 7 disables it.
            if (groupType != null)
                CreateCustomPrijectGroupBtn.IsEnabled = (int)groupType <= 6;
        }

        private void RefreshView(GTSortChangedMessage obj)
        {
            RefreshView();
        }

        private void RefreshView()
        {
            // Refresh applies the Pos/Name sort again after positions changed. Each grouping's
            // name and position is then logged at debug level between separator lines.
            CollectionViewSource.GetDefaultView(ProjectGroupingList.ItemsSource).Refresh();
            Logger.Debug($"-----------------------------------------------------------------------------------------------------------");
            foreach (var dto in ProjectGroupingList.ItemsSource.Cast<object>().Select(o => o as GTProjectGroupingDto))
            {
                Logger.Debug("Group Key {0} Position {1}", dto.Name, dto.Pos);
            }
            Logger.Debug($"-----------------------------------------------------------------------------------------------------------");
        }

        #endregion
    }
}
