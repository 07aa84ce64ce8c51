/*
 * Code-behind for the starter view that lists project groupings in GtGroups and the projects of
 * the selected grouping in PrjView, and starts a project on double-click, middle-click or Enter.
 * The constructor sets up sorting and filtering on both collection views and subscribes to
 * messenger messages. Each handler moves its work onto the UI dispatcher because messages can
 * arrive from other threads. Selecting a grouping reloads GTFilteredProjects through
 * GetProjectsForGroup. After project validation the list is reloaded and CheckSelection restores
 * the remembered project or falls back to the last started one. Personal-settings messages rebuild
 * the chain of child-unit controls, and the user menu icon is rebuilt from the database aliases
 * and any image file named after the login.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using GARDENOR.Configurator.UI;

using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;

using GARDENOR.Core;
using GARDENOR.Core.DApp.Creo;
using GARDENOR.Shared.Config;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.ViewModel;
using GARDENOR.Starter.UI.Dialogs;
using GARDENOR.ViewModel;

using MahApps.Metro.IconPacks;

using Shared;
using Shared.DApp.Generic;
using Shared.DB.DTO;
using Shared.DB.Model;
using Shared.Enums;
using Shared.Enums.SUT;
using Shared.Extensions;
using Shared.i18n;
using Shared.Messages;
using Shared.Starter.License;
using Shared.Util;
using Shared.ViewModel;

namespace GARDENOR.Starter.UI
{
    /// <summary>
    /// Interaction logic for GTUserClient.xaml
    /// </summary>
    public partial class GTUserClient : IDisposable
    {
        /// <summary>
        /// Grouping view model from the IoC container; CheckSelection tests the remembered group
        /// name against its ProjectGrouping list.
        /// </summary>
        private readonly GTGroupingViewModel _groups;
        /// <summary>
        /// Default view over the groups list, sorted by Pos and then by Name, showing only
        /// groupings with ShowInApp set.
        /// </summary>
        private readonly CollectionView _gView;

        /// <summary>
        /// Project source bound as PrjView's DataContext; it is created here and disposed in
        /// Dispose(true).
        /// </summary>
        private readonly GTFilteredProjects _projectsSource;
        /// <summary>
        /// Null when PrjView's ItemsSource is not a ListCollectionView, which is why later uses are
        /// null-conditional.
        /// </summary>
        private readonly ListCollectionView _pView;
        /// <summary>
        /// Last selected project; after a reload, SearchOldSelection finds the same project again
        /// by ProjectType and Id.
        /// </summary>
        private IGTGenericProject _selectedPrj;

        /// <summary>
        /// Grouping remembered for selection restore; set only in CheckNewSelection, and an empty
        /// value makes CheckSelection pick again.
        /// </summary>
        private string _selectedPrjGroupName;

        public GTUserClient()
        {
            InitializeComponent();
            Messenger.Default.Register<GTPersonalSettingsChanged>(this, PersonalSettingsChanged);
            this._projectsSource = new GTFilteredProjects();
            this.PrjView.DataContext = this._projectsSource;
            // If the binding yields another view type, the cast gives null and sort setup is
            // skipped.
            this._pView = this.PrjView.ItemsSource as ListCollectionView;
            if (this._pView != null)
            {
                foreach (var d in GTProjectSortingHelper.ProjectSortDescriptions)
                {
                    this._pView.SortDescriptions.Add(d);
                }

                // With live sorting on, items re-sort when the listed properties change, without a
                // full Refresh.
                this._pView.IsLiveSorting = true;
                foreach (var g in GTProjectSortingHelper.LiveSortDescriptions)
                {
                    this._pView.LiveSortingProperties.Add(g);
                }
            }

            this._gView = (CollectionView)CollectionViewSource.GetDefaultView(this.GtGroups.ItemsSource);
            this._gView.SortDescriptions.Add(new SortDescription("Pos", ListSortDirection.Ascending));
            this._gView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            // Null items and items that are not grouping DTOs fall to false through the ?? and are
            // hidden.
            this._gView.Filter = o => (o as GTProjectGroupingDto)?.ShowInApp ?? false;
            Messenger.Default.Register<GTProjectGroupingChanged>(this, this.RefreshGroups);
            Messenger.Default.Register<GTProjectValidationFinished>(this, this.ProjectValidationFinished);

            this._groups = SimpleIoc.Default.GetInstance<GTGroupingViewModel>();

            this.StudentEdition.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/gardenor-stools-se.png"));
            Messenger.Default.Register<GTAppStatusChangedMessage>(this, this.AfterAppStatusChanged);
            this.PrjView.ContextMenu = (ContextMenu)this.Resources["ProjectContextMenu"];
            // A second handler for the same message type; both this one and
            // ProjectValidationFinished run on each validation.
            Messenger.Default.Register<GTProjectValidationFinished>(this, UpdateUserIcon);
            this.PrjView.Focus();
            // Counts unlocked units the user belongs to; with one or none the constructor stops
            // here and no previous units are restored.
            if (GTDataBase.GetInstance().GetAllUnits().Count(x => x.BlnLocked != GTYesNo.Yes && x.UserIsInGroup()) <= 1)
            {
                return;
            }

            try
            {
                // A missing level-0 unit makes First throw, so that case ends in the catch just
                // like a failed reload.
                this.ReLoadLastUnits();
                Messenger.Default.Send(
                    new GTPersonalSettingsChanged(
                        GTAbstractGlobals.CurrentUnits.First(x => x.Unit.Level == 0)));
            }
            catch
            {
                // On any failure the current units are cleared and the multi-unit switch dialog
                // opens in a top flyout so a unit can be chosen again.
                GTAbstractGlobals.CurrentUnits.ClearUnits();
                Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, true, new GTMultiUnitSwitchDialog(true)));
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the managed path releases anything; the finalizer call with false does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            this._projectsSource?.Dispose();
        }

        ~GTUserClient()
        {
            this.Dispose(false);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // Runs on each render pass; the icon rebuild itself is queued on the dispatcher.
            UpdateUserIcon();
        }

        /// <summary>
        /// Builds the child-unit controls level by level. Each pass creates a view model for
        /// parentId's children, adds a settings control for it and then descends into that view
        /// model's current unit. For example, parent 5 at level 1 whose current child 7 has
        /// children leads to a next pass with parentId 7 and level 2. The loop stops at a level
        /// with no units, with no current unit, or whose current unit has no children.
        /// </summary>
        private void AddChildUnit(long parentId, int level)
        {
            this.ChildUnits.Children.Clear();
            while (true)
            {
                var tmp = new GTChildUnitsViewModel(parentId, level);
                if (tmp.Count == 0)
                {
                    return;
                }

                this.ChildUnits.Children.Add(new GTStarterChildUnitSettings(tmp));
                // Any null in the chain gives an empty list, which ends the loop.
                var children = (tmp.CurrentUnit?.Unit?.GetChildren(tmp.CurrentUnit.IntId).Select(x => x.Unit))?.ToList() ?? new List<GTUnitDto>(0);
                if (!children.Any() || tmp.CurrentUnit == null)
                {
                    break;
                }

                parentId = tmp.CurrentUnit.IntId;
                level++;
            }
        }

        private void AfterAppStatusChanged(GTAppStatusChangedMessage msg)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(this.SetVisibilityOfSeImg);
        }

        /// <summary>
        /// Picks the first visible grouping and loads its projects. It selects the last started
        /// project when one is recorded and found, otherwise the first item, and remembers the
        /// result.
        /// </summary>
        private void CheckNewSelection()
        {
            this._selectedPrjGroupName = (this.GtGroups.Items[0] as GTProjectGroupingDto)?.Name ?? string.Empty;
            this.GtGroups.SelectedIndex = 0;
            (this.PrjView.DataContext as GTFilteredProjects)?.GetProjectsForGroup(this._selectedPrjGroupName);
            if (this.PrjView.Items.Count <= 0)
            {
                return;
            }

            if (GTGlobals.GardenorConfig.GetLastStartedProjectId() > 0)
            {
                try
                {
                    var filtered = this.PrjView.DataContext as GTFilteredProjects;
                    if (filtered == null)
                    {
                        return;
                    }

                    // Looks the Id up in the whole registry. A source that is not a
                    // GTProjectRegistry, or an Id that is not found, throws, and the catch falls
                    // back to index 0.
                    this.PrjView.SelectedItem = ((IEnumerable<IGTGenericProject>)(filtered.FilteredProjects.Source as GTProjectRegistry
                                                                                 ?? throw new InvalidOperationException()))
                        .First(x => x.Id == GTGlobals.GardenorConfig.GetLastStartedProjectId());
                }
                catch
                {
                    this.PrjView.SelectedIndex = 0;
                }
            }
            else
            {
                this.PrjView.SelectedIndex = 0;
            }

            this._selectedPrj = this.PrjView.SelectedItem as IGTGenericProject;
        }

        /// <summary>
        /// Called from a background task and run on the UI thread. If the remembered grouping is
        /// empty or no longer exists (case-insensitive name match), a new selection is made;
        /// otherwise the old project is searched again. If no project ends up selected, the first
        /// item is taken.
        /// </summary>
        private void CheckSelection()
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                if (this.GtGroups.Items.Count == 0)
                {
                    return;
                }

                if (this._selectedPrjGroupName.IsEmpty()
                    || !this._groups.ProjectGrouping.Any(
                        x => x.Name.Equals(this._selectedPrjGroupName, StringComparison.OrdinalIgnoreCase)))
                {
                    this.CheckNewSelection();
                }
                else if (this._selectedPrj != null)
                {
                    this.SearchOldSelection();
                }

                if (this._selectedPrj != null)
                {
                    return;
                }

                this.PrjView.SelectedIndex = 0;
                this._selectedPrj = this.PrjView.SelectedItem as IGTGenericProject;
            });
        }

        /// <summary>
        /// Removes and disposes child-unit controls starting at index obj.Level, stopping at the
        /// first child that is not a GTStarterChildUnitSettings.
        /// </summary>
        private void ClearChildren(GTPersonalSettingsChanged obj)
        {
            for (var i = obj.Level; i < this.ChildUnits.Children.Count - obj.Level; i++)
            {
                var child = this.ChildUnits.Children[i] as GTStarterChildUnitSettings;
                this.ChildUnits.Children.RemoveAt(i);
                if (child == null)
                {
                    return;
                }

                child.Dispose();
            }
        }

        /// <summary>
        /// The label is the first non-empty trimmed value of long alias, alias or short alias, else
        /// the login name. The image is searched only by the lower-cased login, first in the user
        /// config directory and then in the user folder. Without a file, an account icon item is
        /// added instead of an image item.
        /// </summary>
        private static void DoUpdateUserIcon(GTStarterMainViewModel mainVm)
        {
            var userName = GTDataBase.GetInstance().GetUserByName(Environment.UserName);
            var alias = userName?.TxtSutAlias?.Trim();
            var aliasLong = userName?.TxtSutAliasLong?.Trim();
            var aliasShort = userName?.TxtSutAliasShort?.Trim();
            string imgName;

            var imgDir = GTGlobals.SystemEnv.UserConfigDir;
            if (!aliasLong.IsEmpty()) { imgName = aliasLong; }
            else if (!alias.IsEmpty()) { imgName = alias; }
            else if (!aliasShort.IsEmpty()) { imgName = aliasShort; }
            else { imgName = Environment.UserName; }

            var user = Environment.UserName.ToLower();
            // May hold null entries when aliases are missing; passed on as the names the menu item
            // shows.
            var searchStrings = new List<string>(4) { user, aliasShort, alias, aliasLong };

            var icon = SearchImage(imgDir, user);
            if (icon.IsEmpty())
            {
                var userFolder = GTAppUtil.GetUserFolder();
                icon = SearchImage(userFolder, user);
                if (icon.IsEmpty())
                {
                    mainVm.AddUserImage(new GTMenuIconItem
                    {
                        Icon = new PackIconMaterial
                        {
                            Kind = PackIconMaterialKind.Account
                        },
                        Label = imgName,
                        ToolTip = GTLangUtil.GetTranslation("Menu_User_Tooltip_Tip"),
                        ToolTipLangKey = "Menu_User_Tooltip_Tip",
                        Ui = new GTUserMenuItem(searchStrings, icon)
                    });

                    return;
                }
            }

            mainVm.AddUserImage(new GTMenuImageItem
            {
                Label = imgName,
                Glyph = icon,
                ListToShow = searchStrings,
                ToolTip = GTLangUtil.GetTranslation("Menu_User_Tooltip"),
                ToolTipLangKey = "Menu_User_Tooltip",
                Ui = new GTUserMenuItem(searchStrings, icon)
            });
        }

        private void GtGroups_OnUnloaded(object sender, RoutedEventArgs e)
        {
            var dg = sender as DataGrid;
            // Commits a pending row edit so that a change in the groups grid is kept when it
            // unloads.
            dg?.CommitEdit(DataGridEditingUnit.Row, true);
        }

        private void InternalDeselect_Click(object sender, RoutedEventArgs e)
        {
            var project = this.PrjView?.SelectedItem as GTCreoProject;
            project?.SelectAllSelectables(false);
        }

        private void InternalSelect_Click(object sender, RoutedEventArgs e)
        {
            var project = this.PrjView?.SelectedItem as GTCreoProject;
            project?.SelectAllSelectables(true);
        }

        /// <summary>
        /// Each new project selection shows that project's information UI in the right flyout and
        /// gives focus back to the list.
        /// </summary>
        private void LoadPrjInfo(object sender, SelectionChangedEventArgs e)
        {
            var prj = (sender as ListView)?.SelectedItem as IGTGenericProject;
            if (prj == null)
            {
                return;
            }

            this.PrjView.Focus();
            Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Right, false, prj.InformationUi));
        }

        /// <summary>
        /// A null e means the Enter key, and the current selection is used. For mouse clicks, the
        /// project under the pointer is selected first, and buttons other than left and middle are
        /// ignored. Starting is refused while a sync runs or the project has errors, and Creo
        /// projects check out a license into the context before Start.
        /// </summary>
        private void OnDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e != null)
            {
                var src = e.OriginalSource as FrameworkElement;
                var prj = src?.DataContext as IGTGenericProject;
                if (prj == null)
                {
                    return;
                }

                if (e.ChangedButton != MouseButton.Left && e.ChangedButton != MouseButton.Middle)
                {
                    return;
                }

                this.PrjView.SelectedItem = prj;
            }

            var selection = (IGTGenericProject)this.PrjView.SelectedItem;
            if (selection == null)
            {
                return;
            }

            if (selection.IsSyncRunning)
            {
                MessageBox.Show($"Please be patient!", "Sync is running", MessageBoxButton.OK);
            }
            else if (selection.HasErrors)
            {
                MessageBox.Show($"The project can not be started, please check Error Tab.",
                    "Project can not be started!", MessageBoxButton.OK);
            }
            else
            {
                var ct = new GTStarterAppLicenseContext();
                if (selection is GTCreoProject)
                {
                    GTGlobals.LicenseManager.CheckOutLicense(ct);
                }

                selection.Start(ct);
            }
        }

        /// <summary>
        /// A middle press starts the project as a double-click does; a right press opens the
        /// project context menu.
        /// </summary>
        private void OnMiddleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Middle && e.ButtonState == MouseButtonState.Pressed)
            {
                this.OnDoubleClick(sender, e);
            }

            if (e.ChangedButton != MouseButton.Right || e.ButtonState != MouseButtonState.Pressed)
            {
                return;
            }

            var ctx = (ContextMenu)this.Resources["ProjectContextMenu"];
            ctx.IsOpen = true;
        }

        /// <summary>
        /// Drops child-unit controls from the changed level onward, then rebuilds the chain below
        /// the changed unit one level deeper. If the unit has no children, the panel is cleared
        /// instead.
        /// </summary>
        private void PersonalSettingsChanged(GTPersonalSettingsChanged obj)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                this.ClearChildren(obj);
                var child = obj.Unit.GetChildren(obj.Id);
                if (!child.Any())
                {
                    this.ChildUnits.Children.Clear();
                    return;
                }

                this.AddChildUnit(obj.Id, obj.Level + 1);
                // Forces a redraw and layout so the changed panel shows at once.
                this.ClientContent.InvalidateVisual();
                this.ClientContent.UpdateLayout();
            });
        }

        /// <summary>
        /// Enter starts the selected project through OnDoubleClick with null arguments.
        /// </summary>
        private void PrjView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                this.OnDoubleClick(sender, null);
            }
        }

        /// <summary>
        /// Reloads the selected grouping's projects, using -1 when none is selected. Selection
        /// restore runs on a background task, and CheckSelection dispatches back to the UI thread
        /// itself.
        /// </summary>
        private void ProjectValidationFinished(GTProjectValidationFinished msg)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                var groupingId =
                    (this.GtGroups?.SelectedItem as GTProjectGroupingDto)?.IntId ?? -1;

                (this.PrjView?.DataContext as GTFilteredProjects)?.GetProjectsForGroup(groupingId);

                Task.Factory.StartNew(this.CheckSelection);
            });
        }

        private void RefreshGroups(GTProjectGroupingChanged e)
        {
            // Re-applies the ShowInApp filter and the Pos/Name sort after groupings change.
            DispatcherHelper.CheckBeginInvokeOnUI(() => this._gView.Refresh());
        }

        /// <summary>
        /// Each saved entry is looked up by UnitId and Level and passed to
        /// CurrentUnits.AddOrReplace; database errors propagate to the constructor's catch.
        /// </summary>
        private void ReLoadLastUnits()
        {
            var units = GTConfigDb.Instance.LastUsedUnit();
            foreach (var u in units)
            {
                var unit = GTDataBase.GetInstance().GetChildUnit(u.UnitId, u.Level);
                GTAbstractGlobals.CurrentUnits.AddOrReplace(unit);
            }
        }

        /// <summary>
        /// Checks for .png, .jpg and then .gif, and returns the first full path that exists, or
        /// empty when none exists or dir is empty.
        /// </summary>
        private static string SearchImage(string dir, string userName)
        {
            if (dir.IsEmpty())
            {
                return string.Empty;
            }

            if (System.IO.File.Exists(System.IO.Path.Combine(dir, userName + ".png")))
            {
                return System.IO.Path.Combine(dir, userName + ".png");
            }

            if (System.IO.File.Exists(System.IO.Path.Combine(dir, userName + ".jpg")))
            {
                return System.IO.Path.Combine(dir, userName + ".jpg");
            }

            return System.IO.File.Exists(System.IO.Path.Combine(dir, userName + ".gif")) ? System.IO.Path.Combine(dir, userName + ".gif") : string.Empty;
        }

        /// <summary>
        /// Walks the reloaded items for one with the same ProjectType and Id as the remembered
        /// project; if none matches, index 0 stays selected.
        /// </summary>
        private void SearchOldSelection()
        {
            foreach (var item in this.PrjView.Items)
            {
                this.PrjView.SelectedIndex = 0;
                var prj = item as IGTGenericProject;
                if (prj == null)
                {
                    continue;
                }

                if (prj.ProjectType != this._selectedPrj.ProjectType || prj.Id != this._selectedPrj.Id)
                {
                    continue;
                }

                this.PrjView.SelectedItem = prj;
                break;
            }
        }

        /// <summary>
        /// Uses id -1 when no grouping is selected, stores the grouping name as the current project
        /// collection, reloads the projects and refreshes the sorted view.
        /// </summary>
        private void SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var grp = (sender as ListView)?.SelectedItem as GTProjectGroupingDto;
            var id = grp?.IntId ?? -1;
            GTGlobals.CurrentProjectCollection = grp?.Name ?? string.Empty;
            (this.PrjView?.DataContext as GTFilteredProjects)?.GetProjectsForGroup(id);
            this._pView?.Refresh();
            // Groupings of the other applications (numbered from 100 up) close the right-hand info flyout.
            if (grp != null && grp.GroupType >= GTProjectGrouping.MathCad)
            {
                Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Right, false, null, null));
            }
        }

        private void SetVisibilityOfSeImg()
        {
            // The education status shows the student-edition image in place of the full-version
            // one.
            if (GTGlobals.AppStatus.Contains(global::Shared.AppStatus.GTAppStates.Education))
            {
                this.FullVersion.Visibility = Visibility.Collapsed;
                this.StudentEdition.Visibility = Visibility.Visible;
            }
            else
            {
                this.FullVersion.Visibility = Visibility.Visible;
                this.StudentEdition.Visibility = Visibility.Collapsed;
            }
        }

        private static void UpdateUserIcon(GTProjectValidationFinished obj)
        {
            UpdateUserIcon();
        }

        /// <summary>
        /// Does nothing unless the registered main view model is the starter's; the rebuild is
        /// queued on the dispatcher.
        /// </summary>
        private static void UpdateUserIcon()
        {
            var instance = SimpleIoc.Default.GetInstance<GTAbstractMainViewModel>();
            if (!(instance is GTStarterMainViewModel mainVm))
            {
                return;
            }

            DispatcherHelper.CheckBeginInvokeOnUI(() => DoUpdateUserIcon(mainVm));
        }
    }
}
