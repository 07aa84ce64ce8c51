/*
 * Code-behind for a configuration page with a unit tree (UnitUsage) and a draggable list of
 * configuration groups (GtConfigGroup). The constructor reloads the tree and fetches the groups
 * through the SimpleIoc container. If the list has a CollectionView, it also groups the list by
 * GroupingType, sorts it, applies the initial filter and requests a help page. Both search boxes
 * wait for at least three characters: one expands matching tree branches and the other filters the
 * group list by name. Units leave the tree through the delete button or the Delete key, and only
 * items whose Id is not -1 can be deleted.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GARDENOR.Configurator.ViewModel;
using GARDENOR.Shared.UI.Generics;
using GARDENOR.Shared.ViewModel.Group;
using Shared.Messages;
using Shared.ViewModel;

namespace GARDENOR.Configurator.UI
{
    /// <summary>
    /// Interaction logic for GTMultiUnitTreeControl.xaml
    /// </summary>
    public partial class GTMultiUnitTreeControl : GTUserControl
    {
        #region public

        /// <inheritdoc />
        public GTMultiUnitTreeControl()
        {
            InitializeComponent();
            // A database load reloads the tree view model.
            Messenger.Default.Register<GTDatabaseLoaded>(this, Refresh);
            var d = SimpleIoc.Default.GetInstance<GTUnitTreeViewModel>();
            d.Reload();
            var s = SimpleIoc.Default.GetInstance<GTDraggableConfigGroupViewModel>();
            s.Fetch();
            // Without a CollectionView, grouping, sorting, the initial filter and the help message
            // are all skipped.
            if (CollectionViewSource.GetDefaultView(GtConfigGroup.ItemsSource) is not CollectionView cv
                || cv.GroupDescriptions is null
            ) return;

            var gd = new PropertyGroupDescription("GroupingType");
            // GetDefaultView returns one shared view per source collection. Clearing first keeps
            // descriptions from being added twice.
            cv.GroupDescriptions.Clear();
            cv.GroupDescriptions.Add(gd);
            cv.SortDescriptions.Clear();
            // SortPos comes before GroupingType, so SortPos decides the order.
            cv.SortDescriptions.Add(new SortDescription("SortPos", ListSortDirection.Ascending));
            cv.SortDescriptions.Add(new SortDescription("GroupingType", ListSortDirection.Ascending));
            // Called with null arguments to apply the filter for the current box text. While the
            // box holds fewer than three characters, that means no filter.
            SearchUnitToDrag(null, null);
            Messenger.Default.Send(new GTHelpBrowseMessage("Config_orga.html"));
        }

        private void Delete(object sender, RoutedEventArgs e)
        {
            if (UnitUsage.SelectedItem is not GTTreeViewUnitItem item) return;
            SimpleIoc.Default.GetInstance<GTUnitTreeViewModel>()?.RemoveFromTree(item);
        }

        private void GtConfigGroup_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The group list would otherwise consume wheel events. A copy is raised on Scrolii as
            // a MouseWheelEvent and the original is marked handled, so the outer scroller moves
            // instead.
            var e2 = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = MouseWheelEvent,
                Source = e.Source
            };
            e.Handled = true;
            Scrolii?.RaiseEvent(e2);
        }

        /// <summary>
        /// Expands each ancestor in turn up to the root. The recursion is as deep as the item's
        /// nesting.
        /// </summary>
        private void OpenParents(GTTreeViewUnitItem parent)
        {
            parent.Expanded = true;
            if (parent.Parent != null) OpenParents(parent.Parent);
        }

        private void OpenTree(GTUnitTreeViewModel model, string search)
        {
            if (model == null) return;
            foreach (var unit in model)
            {
                OpenTree(unit, search);
            }
        }

        private void OpenTree(GTTreeViewUnitItem item, string search)
        {
            // Matches case-insensitively by substring. Children are searched whether or not the
            // parent matched, so every match in the subtree is opened. Nothing is ever collapsed.
            if (item.Name.ToLower().Contains(search.ToLower()))
            {
                item.Expanded = true;
                if (item.Parent != null) OpenParents(item.Parent);
            }

            foreach (var child in item.Children)
            {
                OpenTree(child, search);
            }
        }

        private void Refresh(GTDatabaseLoaded obj)
        {
            SimpleIoc.Default.GetInstance<GTUnitTreeViewModel>().Reload();
        }

        private void SearchUnit(object sender, TextChangedEventArgs e)
        {
            // One or two characters leave the tree untouched.
            if (FilterBox.Text.Length < 3) return;
            OpenTree(UnitUsage.DataContext as GTUnitTreeViewModel, FilterBox.Text);
        }

        private void SearchUnitToDrag(object sender, TextChangedEventArgs? e)
        {
            var defaultView = CollectionViewSource.GetDefaultView(GtConfigGroup.ItemsSource);
            // Text shorter than three characters removes the filter, so every group shows.
            if (FilterUnits.Text.Length < 3)
            {
                defaultView.Filter = null;
                return;
            }

            var myFilter = FilterUnits.Text;
            switch (myFilter)
            {
                case "":
                    defaultView.Filter = null;
                    break;
                default:
                    // Keeps only GTConfigGroup items whose Name contains the text, ignoring case
                    // through ToUpper. For example, "pum" keeps "Pump A".
                    defaultView.Filter = o =>
                    {
                        if (o is not GTConfigGroup c) return false;
                        return c.Name.ToUpper().Contains(myFilter.ToUpper());
                    };
                    break;
            }
        }

        private void UnitUsage_OnKeyUp(object sender, KeyEventArgs e)
        {
            // The Delete key does the same as the delete button.
            if (e.Key != Key.Delete) return;
            if (UnitUsage.SelectedItem is not GTTreeViewUnitItem item) return;
            SimpleIoc.Default.GetInstance<GTUnitTreeViewModel>()?.RemoveFromTree(item);
        }

        private void UnitUsage_OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (UnitUsage.SelectedItem is not GTTreeViewUnitItem t)
            {
                DeleteBtn.IsEnabled = false;
                return;
            }

            // Items with Id -1 cannot be deleted. Any non-tree-item selection disables the button
            // as well.
            DeleteBtn.IsEnabled = t.Id != -1;
        }

        #endregion
    }
}
