/*
 * Code-behind for a grid of the project's tagged configs, where a click enables the selected
 * config and disables the deselected one. After each change, or when a toggle button is checked,
 * the project is revalidated and its template reassigned.
 */
using System.Windows;
using System.Windows.Controls;
using CreoApp.DApp.Creo;
using GARDENOR.Core.DApp.Creo;

namespace GARDENOR.Shared.DApp.Creo.UI
{
    /// <summary>
    ///     Interaction logic for GTTaggedItems.xaml
    /// </summary>
    public partial class GTTaggedItems
    {
        private readonly GTCreoProject _project;
        /// <summary>
        /// Set while the handler clears the selection, so any selection event raised by
        /// UnselectAllCells is ignored.
        /// </summary>
        private bool _clearingSelection;

        public GTTaggedItems(GTCreoProject p)
        {
            InitializeComponent();

            MyGrid.ItemsSource = p.TagList;
            _project = p;
        }

        private void DataGrid_Unloaded(object sender, RoutedEventArgs e)
        {
            var dataGrid = (DataGrid)sender;
            dataGrid.CommitEdit(DataGridEditingUnit.Row, true);
        }

        private void MyGrid_OnSelected(object sender, RoutedEventArgs e)
        {
            if (_clearingSelection || !(e is SelectionChangedEventArgs eventArgs)) return;

            if (eventArgs.AddedItems.Count > 0 && eventArgs.AddedItems[0] is GTTaggedConfig added) added.Enabled = true;

            if (eventArgs.RemovedItems.Count > 0 && eventArgs.RemovedItems[0] is GTTaggedConfig removed) removed.Enabled = false;

            _project.Model.ReValidateProject(false);
            _project.ReassignTemplate();
            _clearingSelection = true;
            try
            {
                // Clearing the selection lets the same row be clicked again, and the finally block
                // resets the flag even if this throws.
                MyGrid.UnselectAllCells();
            }
            finally
            {
                _clearingSelection = false;
            }
        }

        private void ToggleButton_OnChecked(object sender, RoutedEventArgs e)
        {
            _project.Model.ReValidateProject(true);
            _project.ReassignTemplate();
            
        }
    }
}
