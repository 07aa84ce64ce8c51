/*
 * Shows six fixed group categories in a side list and, when one is clicked, shows the editor panel
 * and content view that belong to it. The constructor fills that list and sets sort orders on the
 * license file and license server list views. It then subscribes to database-loaded and
 * sort-changed messages, selects the first entry and loads it. LoadData is the one place that
 * decides what is visible; OnAllGroupTypeFocused sets _selectedType before calling it. The create
 * and delete handlers reach the panels' view models through their DataContext and act only after
 * the user confirms in a dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using GalaSoft.MvvmLight.Messaging;
using GARDENOR.Configurator.UI.Controls.Ressources;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.ViewModel;
using MahApps.Metro.Controls.Dialogs;
using NLog;
using Shared.DApp.Generic;
using Shared.DB.DTO;
using Shared.i18n;
using Shared.Messages;
using static GARDENOR.Configurator.UI.Controls.GTRoleView;

namespace GARDENOR.Configurator.UI
{
    /// <summary>
    /// Interaction logic for GTConfigGroups.xaml
    /// </summary>
    public partial class GTConfigGroups : GTGenericBrowserPage
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Backs the AllGroups list. Each entry carries a GTGroupType, and LoadData switches on
        /// that type once the entry is clicked.
        /// </summary>
        private readonly GTGroupViewModel _allUserGroupTypes = new GTGroupViewModel();

        /// <summary>
        /// Default views over the list sources, shared by the constructor, LoadData and
        /// RefreshView. Sort descriptions set on them change the order the bound lists display.
        /// </summary>
        private readonly CollectionView _licServerView;
        private readonly CollectionView _psfView;
        /// <summary>
        /// Starts at the enum's default value; the constructor sets it to AuthorizationGroup before
        /// the first load.
        /// </summary>
        private GTGroupType _selectedType;

        public GTConfigGroups()
        {
            InitializeComponent();

            Init(HelpBrowser);

            // Any later database reload re-runs LoadData for whichever category is selected at
            // that moment.
            Messenger.Default.Register<GTDatabaseLoaded>(this, LoadData);

            AllGroups.ItemsSource = _allUserGroupTypes;

            // The order of these Add calls sets the order of the list, so index 0 is the
            // authorization group, which matches the type chosen further down.
            _allUserGroupTypes.Add(new GTProjectGroup(GTLangUtil.GetTranslation("Groups_Authorization_Group_Title"),
                1, true, null, GTGroupType.AuthorizationGroup));
            _allUserGroupTypes.Add(new GTProjectGroup(GTLangUtil.GetTranslation("Groups_AllUsers_Title"),
                0, true, null, GTGroupType.AllUsers));
            _allUserGroupTypes.Add(new GTProjectGroup(GTLangUtil.GetTranslation("Groups_AllComputer_Title"),
                1, true, null, GTGroupType.AllComputer));
            _allUserGroupTypes.Add(new GTProjectGroup(GTLangUtil.GetTranslation("Groups_PsfKey_Title"),
                1, true, null, GTGroupType.CreoPsfKey));
            _allUserGroupTypes.Add(new GTProjectGroup(GTLangUtil.GetTranslation("Groups_CreoLicServer_Title"),
                1, true, null, GTGroupType.CreoLicServer));
            _allUserGroupTypes.Add(new GTProjectGroup(GTLangUtil.GetTranslation("Groups_SyncServer_Title"),
                1, true, null, GTGroupType.SyncServer));

            // Sorting PsfList
            _psfView = (CollectionView)CollectionViewSource.GetDefaultView(PsfList.ItemsSource);
            // Keys apply in order: SortPos first, then DisplayName for ties, then IntId. For
            // example, two keys with SortPos 1 named "B" and "A" show as A, then B. This setup
            // expects PsfList.ItemsSource to be set by InitializeComponent already.
            _psfView.SortDescriptions.Add(new SortDescription(nameof(GTCreoLicFilesDto.SortPos),
                ListSortDirection.Ascending));
            _psfView.SortDescriptions.Add(new SortDescription(nameof(GTCreoLicFilesDto.DisplayName),
                ListSortDirection.Ascending));
            _psfView.SortDescriptions.Add(new SortDescription(nameof(GTCreoLicFilesDto.IntId),
                ListSortDirection.Ascending));

            // Sorting Lic Server List
            _licServerView = (CollectionView)CollectionViewSource.GetDefaultView(CreoLicServerList.ItemsSource);
            _licServerView.SortDescriptions.Add(new SortDescription(nameof(GTCreoLicServerDto.SortPos),
                ListSortDirection.Ascending));
            _licServerView.SortDescriptions.Add(new SortDescription(nameof(GTCreoLicServerDto.DisplayName),
                ListSortDirection.Ascending));
            _licServerView.SortDescriptions.Add(new SortDescription(nameof(GTCreoLicServerDto.IntId),
                ListSortDirection.Ascending));

            //Listening to sort changed msg
            Messenger.Default.Register<GTSortChangedMessage >(this, RefreshView);

            // The six entries added above make this guard pass, so the page opens on the first
            // category.
            if (AllGroups.Items.Count <= 0) return;

            AllGroups.SelectedIndex = 0;
            _selectedType = GTGroupType.AuthorizationGroup;

            // Called with no message; the parameter is only there so the method fits the messenger
            // callback.
            LoadData();
        }

        private void CreateGroup(object sender, RoutedEventArgs e)
        {
            (AuthorizationGroupGrid.DataContext as GTAuthorizationGroupViewModel)?.CreateNewGroup();
        }

        private void CreateLicServer(object sender, RoutedEventArgs e)
        {
            // The callback gets the user's dialog choice, and only an affirmative answer creates
            // the entry. Datagrid is then shown because LoadData keeps it collapsed while the
            // server list is empty, and the new entry needs its editor.
            GTGlobals.CheckAdvancedExtensions("Global_Lic_Warning", "Global_Lic_Warning_CreoLicServer",
                ret =>
                {
                    if (ret != MessageDialogResult.Affirmative) return;
                    (CreoLicServer.DataContext as GTCreoLicServerViewModel)?.CreateNew();
                    Datagrid.Visibility = Visibility.Visible;
                });
        }
        
        private void CreatePf(object sender, RoutedEventArgs e)
        {
            GTGlobals.CheckAdvancedExtensions("Global_Lic_Warning", "Global_Lic_Warning_PsfKey",
                ret =>
                {
                    if (ret != MessageDialogResult.Affirmative) return;
                    (PsfKeys.DataContext as GTCreoPsfKeysViewModel)?.CreateNew();
                    Datagrid.Visibility = Visibility.Visible;
                });
        }

        private void DeleteGroup(object sender, RoutedEventArgs e)
        {
            // The group is captured before the dialog opens, so the group named in the prompt is
            // the one deleted, even if the selection changes while the dialog is open.
            var currentGroup = (AuthorizationGroupGrid.DataContext as GTAuthorizationGroupViewModel)?.CurrentGroup;
            if (currentGroup == null) return;

            Messenger.Default.Send(new GTAskUserMessage("Group_Delete_Ask", "Group_Delete_Text",
                null, currentGroup.TxtGroupName, MessageDialogStyle.AffirmativeAndNegative,
                ret =>
                {
                    if (ret != MessageDialogResult.Affirmative) return;

                    (AuthorizationGroupGrid.DataContext as GTAuthorizationGroupViewModel)?.OnDelete(currentGroup);
                }, GTAskUserMessage.YesNoDialogSettings));
        }

        private void DeleteLicServer(object sender, RoutedEventArgs e)
        {
            var currentLicServer = (CreoLicServer.DataContext as GTCreoLicServerViewModel)?.CurrentLicServer;
            if (currentLicServer == null) return;

            Messenger.Default.Send(new GTAskUserMessage("Creo_LicServer_Delete_Ask", "Creo_LicServer_Delete_Text",
                null, currentLicServer.DisplayName, MessageDialogStyle.AffirmativeAndNegative,
                ret =>
                {
                    if (ret != MessageDialogResult.Affirmative) return;

                    // The callback runs after the dialog closes, so the view model is looked up
                    // again at that point.
                    if (!(CreoLicServer.DataContext is GTCreoLicServerViewModel gtLicServerViewModel)) return;
                    gtLicServerViewModel.OnDelete(currentLicServer);
                    // Uses the same rule as LoadData: once the last server is deleted, the editor
                    // area is hidden.
                    Datagrid.Visibility = CreoLicServerList.Items.Count > 0 ? Visibility.Visible : Visibility.Collapsed;

                }, GTAskUserMessage.YesNoDialogSettings));
        }

        private void DeletePsf(object sender, RoutedEventArgs e)
        {
            var currentPsf = (PsfKeys.DataContext as GTCreoPsfKeysViewModel)?.CurrentPsf;
            if (currentPsf == null) return;

            Messenger.Default.Send(new GTAskUserMessage("Creo_Psf_Delete_Ask", "Creo_Psf_Delete_Text",
                null, currentPsf.DisplayName, MessageDialogStyle.AffirmativeAndNegative,
                ret =>
                {
                    if (ret != MessageDialogResult.Affirmative) return;

                    if (!(PsfKeys.DataContext is GTCreoPsfKeysViewModel gTConfigGroupCreoPsfKeysViewModel)) return;
                    gTConfigGroupCreoPsfKeysViewModel.OnDelete(currentPsf);
                    Datagrid.Visibility = PsfList.Items.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
                }, GTAskUserMessage.YesNoDialogSettings));
        }

        private void LoadData(GTDatabaseLoaded obj = null)
        {
            // Every panel is collapsed first, so only the panels of the selected type end up
            // visible. For example, picking AllUsers leaves the three side panels collapsed and
            // shows only Datagrid with a new user grid.
            Datagrid.Visibility = Visibility.Collapsed;
            CreoLicServer.Visibility = Visibility.Collapsed;
            PsfKeys.Visibility = Visibility.Collapsed;
            AuthorizationGroupGrid.Visibility = Visibility.Collapsed;

            switch (_selectedType)
            {
                case GTGroupType.AuthorizationGroup:
                    AuthorizationGroupGrid.Visibility = Visibility.Visible;
                    // Each call builds a new content view, so switching categories discards the
                    // previous view instance.
                    Datagrid.Content = new GARDENOR.Configurator.UI.Controls.GTRoleView();
                    Datagrid.Visibility = Visibility.Visible;
                    break;

                case GTGroupType.AllUsers:
                    Datagrid.Content = new GARDENOR.Configurator.UI.Controls.GTAllUserGrid();
                    Datagrid.Visibility = Visibility.Visible;
                    break;

                case GTGroupType.AllComputer:
                    Datagrid.Content = new GARDENOR.Configurator.UI.Controls.GTAllComputerGrid();
                    Datagrid.Visibility = Visibility.Visible;
                    break;

                case GTGroupType.CreoPsfKey:
                    PsfKeys.Visibility = Visibility.Visible;
                    Datagrid.Content = new GTCreoPsfKeysView();
                    // With no key files, Datagrid stays collapsed. Otherwise the view is refreshed
                    // so the sort order is applied again.
                    if (PsfList.Items.Count > 0)
                    {
                        Datagrid.Visibility = Visibility.Visible;
                        _psfView.Refresh();
                    }
                    break;
                case GTGroupType.CreoLicServer:
                    CreoLicServer.Visibility = Visibility.Visible;
                    Datagrid.Content = new GTCreoLicServerView();
                    if (CreoLicServerList.Items.Count > 0) Datagrid.Visibility = Visibility.Visible;
                    break;
                case GTGroupType.SyncServer:
                    Datagrid.Content = new GTSyncServerView();
                    Datagrid.Visibility = Visibility.Visible;
                    break;
            }
        }

        private void OnAllGroupTypeFocused(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only item containers reach the rest of this method, and their DataContext is
            // expected to be a GTProjectGroup entry from _allUserGroupTypes.
            if (!(sender is ContentControl contentControl)) return;

            var clickedGroup = (GTProjectGroup)contentControl.DataContext;

            _selectedType = clickedGroup.GroupType;

            LoadData();
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Unloading the page hands off to the base class's Dispose.
            Dispose(true);
        }

        /// <summary>
        /// Refreshes view for psf lists after sorting message is recieved.
        /// </summary>
        /// <param name="obj"></param>
        private void RefreshView(GTSortChangedMessage obj)
        {
            // Refresh re-sorts both lists, because a change to a SortPos value alone does not
            // reorder a CollectionView.
            _psfView.Refresh();
            _licServerView.Refresh();

            Logger.Debug("-----------------------------------------------------------------------------------------------------------");
            // Walks the source collection, not the sorted view. It logs each key's name and
            // position between separator lines, in source order.
            foreach (var psf in PsfList.ItemsSource.Cast<object>().Select(o => o as GTCreoLicFilesDto))
            {
                Logger.Debug("Psf Key {0} Position {1}", psf.DisplayName, psf.SortPos);
            }

            Logger.Debug("-----------------------------------------------------------------------------------------------------------");
        }
    }
}
