/*
 * Code-behind for a grid that lists the config entries of a GTConfigProViewModel and toggles their
 * EnabledConfig on click. Read-only entries are filtered out of the default view. The third column
 * is shown only while some entry has licenses, and this is rechecked on every collection change.
 * Two converters map empty or non-empty text to Visibility.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Shared.Extensions;

namespace GARDENOR.Shared.DApp.Creo.UI
{
    /// <summary>
    ///     Interaction logic for GTSelectableItems.xaml
    /// </summary>
    public partial class GTSelectableItems
    {
        private readonly GTConfigProViewModel _model;
        public GTSelectableItems(GTConfigProViewModel m)
        {
            InitializeComponent();

            this._model = m;

            MyGrid.ItemsSource = _model;
            var view = (CollectionView)CollectionViewSource.GetDefaultView(MyGrid.ItemsSource);
            // The default view is shared by every control bound to this collection, so the filter
            // applies there too.
            if (view != null) view.Filter += FilterModel;

            // If collection changes reevaluate hideconfig column
            m.CollectionChanged += OnCollectionChanged;

            //check if any cpro has any licenses
            if (!m.Any(x=>x.HasLicenses)) MyGrid.Columns[2].Visibility = Visibility.Collapsed;
        }



        /// <summary>
        /// Keeps only GTCproInfo items that are not read-only; any other object is hidden.
        /// </summary>
        private static bool FilterModel(object obj)
        {
            if (!(obj is GTCproInfo item)) return false;

            return !item.IsReadOnly;
        }

        private void DataGrid_Unloaded(object sender, RoutedEventArgs e)
        {
            var dataGrid = (DataGrid)sender;
            // Commits a pending row edit so that it is written to the item before the grid goes
            // away.
            dataGrid.CommitEdit(DataGridEditingUnit.Row, true);
        }

        private void GTSelectableItems_OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes so the model no longer references this control through the event.
            _model.CollectionChanged -= OnCollectionChanged;
        }

        private void MyGrid_OnSelected(object sender, RoutedEventArgs e)
        {
            // Selection is cleared right away so the grid acts as a toggle, and clicking the same
            // row again produces a new selection. Only the first added item is flipped.
            MyGrid.UnselectAllCells();

            if (!(e is SelectionChangedEventArgs eventArgs)) return;

            if (eventArgs.AddedItems.Count == 0) return;

            if (!(eventArgs.AddedItems[0] is GTCproInfo model)) return;

            // The setter ignores this on read-only entries, and otherwise it may update toolkits
            // and revalidate the project.
            model.EnabledConfig = !model.EnabledConfig;

        }

        private void OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (!(MyGrid.ItemsSource is GTConfigProViewModel collection)) return;

            //check if any cpro has any licenses
            MyGrid.Columns[2].Visibility = collection.Any(x => x.HasLicenses) ? Visibility.Visible : Visibility.Collapsed;

        }
    }

    public class GTStringToVisibilityConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string str = value?.ToString() ?? "";
            // Visible for null or empty text and Collapsed otherwise;
            // GTStringToVisibilityInvConverter below does the reverse.
            return str.IsEmpty() ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    public class GTStringToVisibilityInvConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string str = value?.ToString() ?? "";
            return str.IsEmpty() ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
