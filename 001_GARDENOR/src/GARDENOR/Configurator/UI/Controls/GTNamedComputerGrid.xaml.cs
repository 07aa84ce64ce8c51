/*
 * Code-behind for a grid of the computers in one group, whose Id is kept in _groupId. Loading asks
 * the shared GTComputerGroupEntryViewModel to fetch that group's named entries on the UI
 * dispatcher. A load happens at construction, on each GTDatabaseLoaded message, and whenever Fetch
 * switches to another group. When editable is false, the grid is disabled and the add button is
 * hidden. Adding opens a flyout for the current group, and deleting removes the tagged computer
 * from the group with the Role access type and asks no confirmation.
 */
using System;
using System.Collections;
using System.Windows.Controls;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GARDENOR.Configurator.UI.Controls.Dialogs;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.ViewModel;
using Shared.DB.Enums;
using Shared.Extensions;
using Shared.Messages;

namespace GARDENOR.Configurator.UI.Controls
{
    /// <summary>
    /// Interaction logic for GTNamedComputerGrid.xaml
    /// </summary>
    public partial class GTNamedComputerGrid
    {
        /// <summary>
        /// Add, Delete and every load read this field, so changing it through Fetch points all of
        /// them at the new group.
        /// </summary>
        private long _groupId;
        public GTNamedComputerGrid(long groupId, bool editable)
        {
            InitializeComponent();
            Messenger.Default.Register<GTDatabaseLoaded>(this, LoadComputerGroup);
            // In read-only mode the whole grid is disabled, not single columns.
            DataGrid.IsEnabled = editable;
            AddButton.Visibility = editable ? Visibility.Visible : Visibility.Collapsed;
            _groupId = groupId;
            LoadComputerGroup();
        }

        public void Fetch(long groupId)
        {
            // Switches to another group and reloads it in place; no message is sent.
            _groupId = groupId;
            LoadComputerGroup();
        } 

        private void AddComputer(object sender, RoutedEventArgs e)
        {
            // The flyout gets the group Id as it is at click time.
            Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top,
                                                    true,
                                                    new GTAddNamedComputerControl(_groupId)));
        }

        private void CancelEdit(object sender, RoutedEventArgs e)
        {
            var targetGrid = (DataGrid)sender;
            // Sender must be a DataGrid; the current row is committed and the grid leaves editing
            // mode.
            targetGrid.CommitEdit(DataGridEditingUnit.Row, true);
        }

        private void Delete(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            // Tag holds the computer Id as text; a missing tag or "0" is ignored, and long.Parse
            // throws on a tag that is not numeric.
            if (btn != null && btn.Tag != null && btn.Tag.ToString() != "0")
                SimpleIoc.Default.GetInstance<GTComputerGroupEntryViewModel>().OnRemoveComputerFromGroup(long.Parse(btn.Tag.ToString()), _groupId, GTAccessGroupType.Role);
        }

        private static bool FieldContains(string fieldText, string filter)
        {
            return fieldText?.ToUpper().Contains(filter.ToUpper()) ?? false;
        }

        private void FilterView(object sender, TextChangedEventArgs e)
        {
            // Returns quietly when there is no grid yet or its source is not enumerable.
            var itemsSource = DataGrid?.ItemsSource as IEnumerable;
            if (itemsSource == null) return;
            var collectionview = CollectionViewSource.GetDefaultView(itemsSource);

            // Below three characters the filter is cleared and all rows show.
            if (FilterBox.Text.Length < 3)
            {
                collectionview.Filter = null;
                return;
            }

            var filter = FilterBox.Text;
            if (filter == "")
                collectionview.Filter = null;
            else
                collectionview.Filter = o =>
                {
                    var tmp = o as GTSimpleGroupEntryDto;
                    if (tmp == null) return false;
                    // A row is kept if any of five fields contains the text, ignoring case, so
                    // "abc" keeps a row whose Alias is "xABCy" even when its Name does not match.
                    return FieldContains(tmp.Name, filter) ||
                           FieldContains(tmp.Email, filter) ||
                           FieldContains(tmp.Alias, filter) ||
                           FieldContains(tmp.AliasLong, filter) ||
                           FieldContains(tmp.AliasShort, filter);
                };
        }

        private void LoadComputerGroup(GTDatabaseLoaded obj = null)
        {
            // _groupId is read when the delegate runs, so a queued load uses whatever group a
            // later Fetch has set.
            GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(
                                                                               () =>
                                                                                   SimpleIoc.Default
                                                                                            .GetInstance
                                                                                            <GTComputerGroupEntryViewModel
                                                                                            >()
                                                                                            .FetchNamedComputerGroupsEntries
                                                                                        (_groupId));
        }
    }
}
