/*
 * Code-behind for a project group page: a grid of the group's projects, plus tabs that show the
 * members of the group's project-rights access group. The constructor stores the group, subscribes
 * to database-loaded and reload messages, gives the AccessGroup panel a new
 * GTAccessGroupUsageViewModel, and starts the first load. Each load runs on the UI dispatcher. It
 * refetches the project entries through the grid's view model, looks up the access group, rebuilds
 * the LDAP, user and computer tabs for that group's id, and then fetches usage data. Removing a
 * project parses an id and a project type from the button's Tag. Mouse-wheel input over the
 * control is passed on to an enclosing ScrollViewer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Configurator.UI.Controls.Dialogs;
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.ViewModel;
using Shared.DB.Enums;
using Shared.Messages;
using UIElement = System.Windows.UIElement;

namespace GARDENOR.Configurator.UI.Controls
{
    /// <summary>
    /// Interaktionslogik für GTProjectGrid.xaml
    /// </summary>
    public partial class GTProjectGrid
    {
        private readonly GTSimpleGroupDto _group;

        public GTProjectGrid(GTSimpleGroupDto group)
        {
            InitializeComponent();
            _group = group;
            Messenger.Default.Register(this, (Action<GTDatabaseLoaded>)(obj => this.LoadProjectGroup(obj)), false);

            // The cast lambda resolves to the LoadProjectGroup(GTReloadProjectGridMessage)
            // overload, which drops the message and runs the same load as a database load.
            Messenger.Default.Register(this, (Action<GTReloadProjectGridMessage>)(obj => this.LoadProjectGroup(obj)), false);

            Messenger.Default.Send(new GTHelpBrowseMessage("rights_projectaccess.html"));
            // This must be set before the first load, because LoadProjectGroup and
            // AfterPropertyChanged return early unless this context is a
            // GTAccessGroupUsageViewModel.
            AccessGroup.DataContext = new GTAccessGroupUsageViewModel();
            this.LoadProjectGroup((object) null);
        }

        private void AddProject(object sender, RoutedEventArgs e) => Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, true, (FrameworkElement) new GTAddProjectToProjectGroup(this._group), (Action) null));

        /// <summary>
        /// The default arguments let code call this directly as well as use it as a
        /// SelectionChanged handler. It makes Tabs visible and puts new LDAP, user and computer
        /// controls into each tab that exists, all keyed on the current access group's IntId. When
        /// there is no access group, 0 is passed.
        /// </summary>
        private void AfterPropertyChanged(object sender = null, SelectionChangedEventArgs e = null)
        {
            var access = AccessGroup.DataContext as GTAccessGroupUsageViewModel;
            if(access == null || Tabs == null)
                return;
            
            Tabs.Visibility = Visibility.Visible;
            if (LDAP != null) LDAP.Content = (object) new GTLdapMemberControl(access.AccessGroup?.IntId ?? 0L, false);
            if (DatagridUser != null) DatagridUser.Content = (object) new GTNamedUserGrid(access.AccessGroup?.IntId ?? 0L, false);
            if (DatagridComputer != null) DatagridComputer.Content = (object) new GTNamedComputerGrid(access.AccessGroup?.IntId ?? 0L, false);
        }

        private void CancelEdit(object sender, RoutedEventArgs e) => (sender as DataGrid).CommitEdit(DataGridEditingUnit.Row, true);
        
        private static bool FieldContains(string fieldText, string filter) => fieldText != null && fieldText.ToUpper().Contains(filter.ToUpper());
        
        private void FilterProject(object sender, TextChangedEventArgs e)
        {
            // There is no view to filter until the grid and its ItemsSource exist.
            object itemsSource = this.ProjectGrid?.ItemsSource;
            if (itemsSource == null)
                return;
            var defaultView = CollectionViewSource.GetDefaultView(itemsSource);
            if (FilterBox.Text.Length < 3)
                defaultView.Filter = (Predicate<object>) null;
            else
            {
                string filter = FilterBox.Text;
                defaultView.Filter = filter == "" ? (Predicate<object>) null : o =>
                {
                    if (!(o is GTSimpleProjectDto settingDto))
                        return false;
                    // A project matches on Name or Comment. Other item types are hidden.
                    return GTProjectGrid.FieldContains(settingDto.Name, filter) || GTProjectGrid.FieldContains(settingDto.Comment, filter);

                }; 
            }
        }

        /// <summary>
        /// Climbs the visual tree, starting at the child's parent, so the child itself is never
        /// returned. It stops at the first ancestor that is both a FrameworkElement and a T. A null
        /// child, reaching the root without a match, or any exception from VisualTreeHelper all
        /// give default (null).
        /// </summary>
        private static T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            T parent;
            try
            {
                if (child == null)
                    return  default;
                parent = default;
                var target = VisualTreeHelper.GetParent(child);
                do
                {
                    if (target is FrameworkElement && target is T)
                    {
                        parent = (T) target;
                        break;
                    }
                    target = VisualTreeHelper.GetParent(target);
                }
                while (target != null);
            }
            catch
            {
                return  default;
            }
            return parent;
        }

        private void LoadProjectGroup(GTReloadProjectGridMessage obj) => this.LoadProjectGroup((object) null);

        private void LoadProjectGroup(object obj = null) => DispatcherHelper.CheckBeginInvokeOnUI((Action) (() =>
        {
            // This is a hard cast, so the grid's ItemsSource must be a
            // GTProjectGroupPrjEntryViewModel or the load throws before anything is fetched.
            var itemsSource = (GTProjectGroupPrjEntryViewModel) this.ProjectGrid.ItemsSource;
            
            itemsSource.FetchProjectGroupsEntries(this._group.Id);
            if (!(this.AccessGroup.DataContext is GTAccessGroupUsageViewModel dataContext))
                return;
            try
            {
                // The order matters. The access group is assigned first, the tabs are then rebuilt
                // from its IntId, and only then is usage data fetched. An exception at any step is
                // swallowed, which skips the later steps.
                dataContext.AccessGroup = GTDataBase.GetInstance().GetAccessGroupForGroup(this._group.Id, GTAccessGroupType.ProjectRights);
                AfterPropertyChanged();
                dataContext.FetchData(_group.Id, GTAccessGroupType.ProjectRights);
            }
            catch
            {
                // ignored
            }
        }));

        private void RemoveProject(object sender, RoutedEventArgs e)
        {
            if (!(sender is Button button) || button.Tag == null || button.Tag.ToString() == "0")
                return;
            
            // The Tag has the form "id:type". For example, "17:2" removes project 17 with
            // GTProjectType value 2. A Tag without ':' throws when the second part is read.
            string[] strArray = button.Tag.ToString().Split(':');
            
            GTProjectGroupEntryViewModel.OnRemoveProjectFromProjectGroup(long.Parse(strArray[0]), (GTProjectType) int.Parse(strArray[1]), _group);
            // Refetches the list so that the removed project disappears from the grid.
            SimpleIoc.Default.GetInstance<GTProjectGroupPrjEntryViewModel>().FetchProjectGroupsEntries(this._group.Id);
        }

        private void UIElement_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Builds a copy of the wheel event, retargeted as MouseWheelEvent with the same source
            // and delta, so it can be raised again on another element.
            var e1 = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = UIElement.MouseWheelEvent,
                Source = e.Source
            };
            // The original event is marked handled so it goes no further here. The copy is then
            // raised on the nearest ancestor ScrollViewer, which scrolls the surrounding page. If
            // there is no such ancestor, the wheel input is simply absorbed.
            e.Handled = true;
            FindParent<ScrollViewer>(this)?.RaiseEvent(e1);
        }
    }
}
