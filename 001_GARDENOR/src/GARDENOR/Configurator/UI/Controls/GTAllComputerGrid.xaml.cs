/*
 * Code-behind for a grid that lists every computer entry, backed by the
 * GTComputerGroupEntryViewModel held in SimpleIoc. Construction registers for database-loaded and
 * XML-imported messages, which both reload the entries through the dispatcher, and then loads
 * once. IsInit is cleared while a reload is pending and set again after LoadAllComputers returns,
 * and Save ignores clicks while it is false. Adding and deleting go out as messenger messages: a
 * top flyout for the placeholder entry, or a yes/no dialog whose affirmative answer calls
 * OnDelete. Typing three or more characters filters the default collection view by name.
 */
using System;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.ViewModel;
using MahApps.Metro.Controls.Dialogs;
using Shared.DB.Enums;
using Shared.Extensions;
using Shared.i18n;
using Shared.Messages;
using GARDENOR.Configurator.UI.Controls.Dialogs;

namespace GARDENOR.Configurator.UI.Controls
{
    /// <summary>
    /// Interaction logic for GTAllComputerGrid.xaml
    /// </summary>
    public partial class GTAllComputerGrid
    {
        public GTAllComputerGrid()
        {
            InitializeComponent();
            // GTDatabaseLoaded binds to the object overload and GTXmlImportedMsg to its own
            // overload, and both end in the same reload.
            Messenger.Default.Register<GTDatabaseLoaded>(this, LoadComputerGroup);
            Messenger.Default.Register<GTXmlImportedMsg>(this, LoadComputerGroup);
            LoadComputerGroup();
            IsInit = true;
            // Asks the help browser to show this page's help file.
            Messenger.Default.Send(new GTHelpBrowseMessage("res_computer.html"));
        }

        /// <summary>
        /// Guard read by Save; it is false from the start of a reload until LoadAllComputers has
        /// returned.
        /// </summary>
        private bool IsInit { get; set; }

        /// <summary>
        /// Opens the edit flyout for the placeholder entry with Id 0; without such an entry, or
        /// without the grid or view model, nothing opens.
        /// </summary>
        private void AddComputer(object sender, RoutedEventArgs e)
        {
            var viewModel = ComputerList?.ItemsSource as GTComputerGroupEntryViewModel;
            var newComputer = viewModel?.FirstOrDefault(x => x.Id == 0);
            if (newComputer == null) return;


            Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top,
                                                    true,
                                                    new GTEditComputerFlyOut(newComputer)));
        }

        private void CancelEdit(object sender, RoutedEventArgs e)
        {
            // Sender must be a DataGrid or the cast throws; despite the name, this commits the
            // current row and leaves editing mode.
            var targetGrid = (DataGrid)sender;
            targetGrid.CommitEdit(DataGridEditingUnit.Row, true);
        }

        private void Delete(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            // Tag carries the entry Id as text; a missing tag or "0", the unsaved placeholder,
            // means there is nothing to delete.
            if (btn?.Tag == null ||
                btn.Tag.ToString() == "0") return;

            var cmpViewModel = SimpleIoc.Default.GetInstance<GTComputerGroupEntryViewModel>();
            // Ids are matched as strings, and First throws if no entry has the tagged Id.
            var entryToDelete = cmpViewModel.First(x => x.Id.ToString() == btn.Tag.ToString());

            Messenger.Default.Send(new GTAskUserMessage("Dialog_Delete_Computer",
                                                        "Dialog_Delete_Computer_Permanent",
                                                        null,
                                                        entryToDelete.DisplayName,
                                                        MessageDialogStyle.AffirmativeAndNegative,
                ret =>
                {
                    // Any answer other than Affirmative leaves the entry in place; the Id is
                    // parsed from the button's tag only once the dialog returns.
                    if (ret != MessageDialogResult.Affirmative) return;
                    cmpViewModel.OnDelete(int.Parse(btn.Tag.ToString()));
                },
                GTAskUserMessage.YesNoDialogSettings));
        }

        private static bool FieldContains(string fieldText, string filter)
        {
            // Case-insensitive substring test done by upper-casing both sides, so "pc-01" matches
            // "PC-"; a null field gives false.
            return fieldText?.ToUpper().Contains(filter.ToUpper()) ?? false;
        }

        private void FilterCmp(object sender, TextChangedEventArgs e)
        {
            if (ComputerList == null) return;
            var collectionview = CollectionViewSource.GetDefaultView(ComputerList.ItemsSource);

            // Below three characters the filter is removed and every row shows, so "PC" shows all
            // rows and "PC-" starts filtering.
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
                    // While a filter is set, items that are not GTSimpleGroupEntryDto are hidden.
                    var tmp = o as GTSimpleGroupEntryDto;
                    if (tmp == null) return false;
                    return FieldContains(tmp.Name, filter);
                };
        }

        /// <summary>
        /// Depth-first, pre-order walk that yields every descendant of type T, including matches
        /// nested under other matches; depObj itself is not yielded, and null yields nothing.
        /// </summary>
        private static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj)
            where T : DependencyObject
        {
            if (depObj == null)
                yield break;
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                var child = VisualTreeHelper.GetChild(depObj, i);
                if (child is T)
                    yield return (T)child;

                foreach (var childOfChild in FindVisualChildren<T>(child))
                    yield return childOfChild;
            }
        }

        private void LoadComputerGroup(GTXmlImportedMsg obj)
        {
            LoadComputerGroup();
        }

        private void LoadComputerGroup(object obj = null)
        {
            IsInit = false;
            // Runs at once when already on the UI thread, otherwise queues the work on the
            // dispatcher, so messages sent from other threads still load safely.
            GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(
                            () =>
                            {
                                var vm = SimpleIoc.Default.GetInstance<GTComputerGroupEntryViewModel>();
                                vm.LoadAllComputers(true);
                                IsInit = true;
                            });
        }

        private void Save(object sender, RoutedEventArgs e)
        {
            // Clicks that arrive while a reload is pending are dropped.
            if (!IsInit) return;   

            var btn = sender as Control;
            if (btn == null) return;

            var num = btn.DataContext as GTSimpleGroupEntryDto;
            if (num == null) return;
            // The row's data context is the entry; an entry with an empty name is not saved.
            if (num.Name.IsEmpty()) return;

            var cmpViewModel = SimpleIoc.Default.GetInstance<GTComputerGroupEntryViewModel>();
            var obj = cmpViewModel.OnSave(num.Id);
            // A null result from OnSave ends the method without touching any button.
            if (obj == null) return;

            // Collects every button in this control whose Tag equals the saved entry's Id as text.
            IEnumerable<Button> childrens = from childrenButton in FindVisualChildren<Button>(this)
                                            where childrenButton.Tag != null && childrenButton.Tag.ToString() == obj.Id.ToString()
                                            select childrenButton;

            foreach (Button button in from button in childrens where !Equals(button, btn) select button)
            {
                // Buttons other than the clicked one are shown when the saved Id is non-zero and
                // collapsed when it is 0, so Id 7 shows the buttons tagged "7" and Id 0 hides
                // those tagged "0".
                button.Visibility = obj.Id != 0 ? Visibility.Visible : Visibility.Collapsed;
            }
        }
    }
}
