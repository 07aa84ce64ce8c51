/*
 * Code-behind for a grid that lists the entries of one computer group. The constructor stores the
 * group, subscribes to GTDatabaseLoaded so that a database load refetches the entries, announces a
 * help page, then does a first fetch. Every fetch goes through the GTComputerGroupEntryViewModel
 * held by SimpleIoc. The button handlers open an add flyout or remove the entry whose id sits in
 * the button's Tag. The filter box narrows the default collection view of ComputerList.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Configurator.UI.Controls.Dialogs;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.ViewModel;
using Shared.DB.Enums;
using Shared.Messages;

namespace GARDENOR.Configurator.UI.Controls
{
    /// <summary>
    /// Interaktionslogik für GTComputerGrid.xaml
    /// </summary>
    public partial class GTComputerGrid
    {
        private readonly GTSimpleGroupDto _group;

        public GTComputerGrid(GTSimpleGroupDto group)
        {
            InitializeComponent();
            Messenger.Default.Register(this, (Action<GTDatabaseLoaded>) (obj => this.LoadComputerGroup(obj)), false);
            Messenger.Default.Send(new GTHelpBrowseMessage("config_computergroups.html"));
            this._group = group;
            this.LoadComputerGroup(null);
        }
        private void AddComputer(object sender, RoutedEventArgs e) => Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, true, (FrameworkElement) new GTAddComputerControl(this._group), (Action) null));

        /// <summary>
        /// Ends row editing by committing the current row, with exitEditingMode true, rather than
        /// cancelling it. The sender must be the DataGrid, because the as-cast gives null for
        /// anything else.
        /// </summary>
        private void CancelEdit(object sender, RoutedEventArgs e) => (sender as DataGrid).CommitEdit(DataGridEditingUnit.Row, true);

        private void Delete(object sender, RoutedEventArgs e)
        {
            // The Tag holds the entry id as text. A missing Tag or "0" means there is no entry to
            // remove, so nothing happens. For example, Tag "42" calls
            // OnRemoveComputerFromGroup(42, 0, Computergroup), and a non-numeric Tag makes
            // long.Parse throw.
            if (!(sender is Button button) || button.Tag == null || button.Tag.ToString() == "0")
                return;
            SimpleIoc.Default.GetInstance<GTComputerGroupEntryViewModel>().OnRemoveComputerFromGroup(long.Parse(button.Tag.ToString()), 0L, GTAccessGroupType.Computergroup);
        }

        /// <summary>
        /// Matches case-insensitively by upper-casing both sides. A null field never matches, so
        /// "pc-01" matches the filter "PC" but a null Alias does not.
        /// </summary>
        private static bool FieldContains(string fieldText, string filter) => fieldText != null && fieldText.ToUpper().Contains(filter.ToUpper());

        private void FilterCmp(object sender, TextChangedEventArgs e)
        {
            var defaultView = CollectionViewSource.GetDefaultView(ComputerList.ItemsSource);
            // Filtering starts at three characters. Any shorter text clears the predicate, so
            // every row shows again.
            if (FilterBox.Text.Length < 3)
                defaultView.Filter = (Predicate<object>) null;
            else
            {
                // The predicate captures this text. Each keystroke installs a new predicate
                // instead of changing an old one.
                string filter = FilterBox.Text;
                defaultView.Filter = filter == "" ? (Predicate<object>) null : o =>
                {
                    if (!(o is GTSimpleGroupEntryDto settingDto))
                        return false;
                    // A row stays visible if any of these five fields contains the text. Items
                    // that are not GTSimpleGroupEntryDto are always hidden.
                    return GTComputerGrid.FieldContains(settingDto.Name, filter) || GTComputerGrid.FieldContains(settingDto.Email, filter) || GTComputerGrid.FieldContains(settingDto.Alias, filter) || GTComputerGrid.FieldContains(settingDto.AliasLong, filter) || GTComputerGrid.FieldContains(settingDto.AliasShort, filter);
                }; 
            }
        }

        /// <summary>
        /// The message argument is ignored. CheckBeginInvokeOnUI runs the fetch at once on the UI
        /// thread, or queues it to the dispatcher, so the fetch runs on the UI thread whichever
        /// thread sent the message.
        /// </summary>
        private void LoadComputerGroup(GTDatabaseLoaded obj = null) => DispatcherHelper.CheckBeginInvokeOnUI(() => SimpleIoc.Default.GetInstance<GTComputerGroupEntryViewModel>().FetchComputerGroupsEntries(this._group.Id));
    }
}
