/*
 * Lists the projects of the current project grouping in a filtered, sorted collection view and
 * lets the user add, remove and save members of custom groupings. The view model is read from
 * DataContext right after InitializeComponent. Every refresh goes through GroupChanged, which also
 * toggles the add and delete buttons. Messenger registrations tie the list to sort changes, grid
 * reloads and database loads, and Save sends a sort change itself, so saving also refreshes this
 * view. Filtering combines the view model's filter with a text search.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using GalaSoft.MvvmLight.Messaging;
using GARDENOR.Configurator.UI.Controls.Dialogs;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.ViewModel.Controls;
using Shared.DApp.Generic;
using Shared.DB.DTO;
using Shared.Enums;
using Shared.DB.Model;
using Shared.Messages;

namespace GARDENOR.Configurator.UI.Controls.Grouping
{
    /// <summary>
    /// Interaction logic for GTProjectGroupingView.xaml
    /// </summary>
    public partial class GTProjectGroupingView {
        private readonly GTProjectGroupingViewModel _context;
        private readonly ICollectionView _cv;
        public GTProjectGroupingView() {
            InitializeComponent();
            _context ??= DataContext as GTProjectGroupingViewModel;
            // The default view is shared by every binding to this items source, so its filter and
            // sorting apply wherever the collection is shown through that view.
            _cv = CollectionViewSource.GetDefaultView(GtProjectList.ItemsSource);
            _cv.Filter = GroupFilterFunc;
            // Sort keys apply in order: group position, then sort position, then project name,
            // then display name, each one breaking ties left by the key before it.
            _cv.SortDescriptions.Add(new SortDescription(nameof(IGTGenericProject.GroupPos),ListSortDirection.Ascending));
            _cv.SortDescriptions.Add(new SortDescription(nameof(IGTGenericProject.SortPos),ListSortDirection.Ascending));

            _cv.SortDescriptions.Add(new SortDescription(nameof(IGTGenericProject.PrjName), ListSortDirection.Ascending));
            _cv.SortDescriptions.Add(new SortDescription(nameof(IGTGenericProject.DisplayName), ListSortDirection.Ascending));
            Messenger.Default.Register<GTSortChangedMessage>(this, Refresh);
            Messenger.Default.Register<GTReloadProjectGridMessage>(this, Refresh);
            Messenger.Default.Register<GTDatabaseLoaded>(this, Reload);
            Messenger.Default.Send(new GTHelpBrowseMessage("coll_proj.html"));
        }

        public void GroupChanged() {
            // Add and delete show only for Custom groupings; with no context or no current
            // grouping the inequality holds, so both buttons stay collapsed.
            AddButton.Visibility = _context?.CurrentGrouping?.GroupType != GTProjectGrouping.Custom ? Visibility.Collapsed : Visibility.Visible;
            DeleteBtn.Visibility = _context?.CurrentGrouping?.GroupType != GTProjectGrouping.Custom ? Visibility.Collapsed : Visibility.Visible;
            _cv?.Refresh();
        }

        internal void DoFilter(GTProjectGroup g) {
            if (g == null) return;
            // Auto groupings hide the project list and switch the help page to the auto-grouping
            // topic.
            PrjList.Visibility = g.GroupType == GTGroupType.ProjectAutoGrouping ? Visibility.Collapsed : Visibility.Visible;
            Messenger.Default.Send(g.GroupType == GTGroupType.ProjectAutoGrouping ? new GTHelpBrowseMessage("coll_auto.html") : new GTHelpBrowseMessage("coll_proj.html"));
        }

        private void AddProject(object sender, RoutedEventArgs e) {
            // The dialog's close callback refreshes this view so newly added projects appear.
            Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, true,
                new GTAddProjectToGrouping(_context.CurrentGrouping, () => _cv.Refresh())));
        }

        private static bool FieldContains(string fieldText, string filter) {
            // Upper-casing both sides makes the match case-insensitive, so "Pump A" matches the
            // filter "mp a"; a null field gives false.
            return fieldText?.ToUpper().Contains(filter.ToUpper()) == true;
        }

        private void FilterProject(object sender, TextChangedEventArgs e) {
            _cv.Refresh();
        }

        private bool GroupFilterFunc(object o) {
            // A null context makes this comparison false, so only an explicit false from the view
            // model's filter rejects the item.
            if (_context?.FilterFunc.Invoke(o) == false) return false;
            // Search text under three characters turns off the text filter: "ab" shows everything
            // the view model's filter allows, while "abc" keeps only items whose name or
            // description contains it.
            if (FilterBox.Text.Length < 3) return true;
            var filter = FilterBox.Text;
            if (filter == "") return true;
            // Once the text filter is active, items that are not IGTGenericProject are hidden.
            if (o is not IGTGenericProject item) return false;
            return FieldContains(item.Name, filter) || FieldContains(item.Description, filter);
        }

        private void Refresh(GTSortChangedMessage obj) {
            Refresh();
        }
        private void Refresh(GTReloadProjectGridMessage obj) {
            Refresh();
        }
        private void Refresh() {
            GroupChanged();
        }

        private void Reload(GTDatabaseLoaded obj) {
            // The projects are reloaded into the view model before refreshing, because the
            // database was loaded anew.
            _context?.LoadProjects();
            Refresh();
        }

        private void RemoveFromGrouping(object sender, RoutedEventArgs e) {
            // Nothing is removed unless both a selected project and a current grouping exist.
            if (_context?.SelectedPrj == null || _context?.CurrentGrouping == null) return;
            GTDataBase.GetInstance().RemoveProjFromGrouping(_context.CurrentGrouping, _context.SelectedPrj );
            _cv.Refresh();
        }
        
        private void Save(object sender, object e) {
            var grouping = _context?.CurrentGrouping;
            if (grouping != null) GTDataBase.GetInstance().SaveProjectGrouping(grouping);
            // This view also listens for this message, so saving refreshes the list and the
            // buttons as well.
            Messenger.Default.Send(new GTSortChangedMessage());
        }
    }
}
