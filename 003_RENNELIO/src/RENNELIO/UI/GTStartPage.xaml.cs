/*
 * Drives a WPF page whose DataGrid shows material files, with one generated column for each
 * selected parameter. The view model in sp is the DataContext, and its OBS_parameter collection
 * decides which columns exist. ColumnBuildIndexer creates missing columns and writes each column's
 * display position back into the parameter's Index, which the pre-shutdown save stores.
 * DG_CellEditEnding checks each edit and sets success; when Shift or Ctrl gathered more than one
 * cell, DG_MultiCellEditEnding copies the edited text into the gathered cells of the same column.
 * Context menus pass the clicked column's name to the view model, and a license flyout appears on
 * load until a marker file exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;

using GT_Material_Browser.Daten;
using GT_Material_Browser.Properties;
using GT_Material_Browser.UI;

using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using RENNELIO.ViewModel;
using RENNELIO.Navigation;
using RENNELIO.Messages;
using System.Windows.Media.Effects;
using MahApps.Metro.Controls;
using System.ComponentModel;
using System.IO;
using System.Windows.Data;

namespace RENNELIO.UI
{
    /// <summary>
    /// Interaktionslogik für GTStartPage.xaml
    /// </summary>
    public partial class GTStartPage : Page
    {
        /// <summary>
        /// View model for the page, also set as DataContext; every handler reads or changes files
        /// and parameters through it.
        /// </summary>
        GTStartPageViewModel sp;
        /// <summary>
        /// Parameter name from the header whose context menu was last used, set by GetHeaderName;
        /// it keeps the previous name when a header has no content.
        /// </summary>
        string headerName = "";
        /// <summary>
        /// Created once per page instance, so the license handlers show and hide the same flyout
        /// content.
        /// </summary>
        GT_Material_Browser.UI.GTLicense licenseDialog = new GT_Material_Browser.UI.GTLicense();
        /// <summary>
        /// Cells gathered while Shift or Ctrl is pressed; DG_MultiCellEditEnding clears it at the
        /// end of every edit.
        /// </summary>
        private List<DataGridCellInfo> selectedCellList;
        /// <summary>
        /// Cell that was current when a multi-cell selection was released; only an edit ending on
        /// this cell is copied, and only into gathered cells of its column.
        /// </summary>
        private DataGridCellInfo dgcell = new DataGridCellInfo();
        /// <summary>
        /// Parameter name, with underscores restored, of the column last edited;
        /// deleteFileParameter_Click falls back to it.
        /// </summary>
        private string columnheader;
        private GTMtlFile mtlfile;
        private GTListParameter param = new GTListParameter();
        /// <summary>
        /// Result of the view model's CheckValue for the last single-cell edit; SetValueForAll
        /// writes the shared value only while it is true.
        /// </summary>
        private bool success = false;
        public GTStartPage()
        {
            InitializeComponent();
            // Handles every navigation of the shared frame, so a navigation tagged with a "No ..."
            // menu item swaps this page's DataContext.
            GTNavigation.Frame.NavigationService.Navigated += NavigationService_LoadCompleted;
            sp = new GTStartPageViewModel();
            selectedCellList = new List<DataGridCellInfo>();
            this.DataContext = sp;

            // Selecting or deselecting a parameter raises ItemPropertyChanged and rebuilds the
            // columns; adding or removing parameters prunes columns whose parameter is gone.
            sp.OBS_parameter.ItemPropertyChanged += ParameterListSelectionChanged;
            sp.OBS_parameter.CollectionChanged += OBS_parameter_CollectionChanged; ;
            // Called once directly so that parameters already selected when the page is built get
            // their columns without waiting for a change event; it needs both sp and DG, hence its
            // place after InitializeComponent and the view model.
            ParameterListSelectionChanged(null, null);
            // Column order and settings are written when the pre-shutdown message arrives.
            Messenger.Default.Register<GTPreShutdownMessage>(this, Save);
        }

        private void OBS_parameter_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Removes a column whose header, with doubled underscores mapped back, matches no
            // parameter name. Columns 0 and 1 are never removed because of i > 1; e.g. with
            // columns [A, B, Rough__Val] and no parameter Rough_Val left, only index 2 is removed.
            // An exception for one column is ignored and the scan continues.
            int i = 0;
            while (i < DG.Columns.Count)
            {
                try
                {
                    if (!sp.OBS_parameter.Any(x => x.Name == DG.Columns[i].Header.ToString().Replace("__", "_")) && i > 1)
                    {
                        DG.Columns.Remove(DG.Columns[i]);
                    }
                }
                catch
                {
                }
                i++;
            }
        }

        public void ParameterListSelectionChanged(object sender, PropertyChangedEventArgs e)
        {
            // When any parameter is selected, missing columns are created and indexes refreshed
            // first; with none selected only the removal pass runs.
            if (sp.OBS_parameter.Any(x => x.Selected == true))
            {
                AddNewColumns();
            }

            int i = 0;
            while (i < DG.Columns.Count)
            {
                try
                {
                    // Removes a column whose matching parameter is not selected. If no parameter
                    // matches a header, ElementAt(0) throws and the catch leaves that column in
                    // place, so columns not tied to a parameter stay.
                    if (!sp.OBS_parameter.Where(x => x.Name == DG.Columns[i].Header.ToString().Replace("__", "_")).ElementAt(0).Selected)
                    {
                        DG.Columns.Remove(DG.Columns[i]);
                    }
                }
                catch
                {
                }
                i++;
            }
        }

        private void Save(GTPreShutdownMessage obj)
        {
            // Column positions are copied into each selected parameter's Index before the view
            // model saves, so the saved parameters carry the current order.
            ColumnBuildIndexer();
            sp.SaveSavedParameter();
            // The folder path and subfolder check go into the application settings, which the next
            // line writes.
            GT_Material_Browser.Properties.Settings.Default.PathSetting = sp.OrdnerClickCommandText;
            GT_Material_Browser.Properties.Settings.Default.SubfolderSetting = sp.Check;
            GT_Material_Browser.Properties.Settings.Default.Save();

        }

        private void AddNewColumns()
        {
            ColumnBuildIndexer();
        }

        private void CreateColumns(string parameterName)
        {
            // Builds a text column for one parameter; e.g. Rough_Val gets the header Rough__Val,
            // because WPF reads a single underscore in header text as an access-key marker, and
            // every other method maps the header back with Replace("__", "_") before comparing it
            // with a parameter name.
            DataGridTextColumn col = new DataGridTextColumn();
            col.Header = parameterName.Replace("_", "__");
            DG.Columns.Add(col);

            // The cell binds through the row item's Parameter indexer, using the parameter name as
            // key, so each row shows its own file's value.
            col.Binding = new Binding("Parameter[" + parameterName + "].Value");
            Style s = new Style(typeof(DataGridCell));
            DataTrigger changedtriggerforegorund = new DataTrigger();
            // Cells whose parameter is marked Changed get a MediumSeaGreen foreground.
            changedtriggerforegorund.Binding = new Binding("Parameter[" + parameterName + "].Changed");
            changedtriggerforegorund.Value = true;
            changedtriggerforegorund.Setters.Add(new Setter { Property = ForegroundProperty, Value = Brushes.MediumSeaGreen });
            s.Triggers.Add(changedtriggerforegorund);

            Setter setter4 = new Setter();
            setter4.Property = Border.BorderBrushProperty;
            // The border brush is bound to the parameter's Unset string, which Unset_RedBoxer and
            // the edit handlers set to "White" or "Red".
            setter4.Value = new Binding("Parameter[" + parameterName + "].Unset");
            s.Setters.Add(setter4);

            Setter setter3 = new Setter();
            setter3.Property = ContextMenuProperty;
            // The context menu comes from the CellContextMenu resource, looked up dynamically.
            setter3.Value = new DynamicResourceExtension("CellContextMenu");
            s.Setters.Add(setter3);

            DataTrigger red = new DataTrigger();
            red.Binding = new Binding("Parameter[" + parameterName + "].NotRed");
            red.Value = true;
            red.Setters.Add(setter3);
            s.Triggers.Add(red);

            col.CellStyle = s;
        }

        private void DG_Focus(object sender, RoutedEventArgs e)
        {
            // Edit mode starts only when focus lands on a cell itself; focus on other elements
            // inside the grid is ignored.
            if (e.OriginalSource.GetType() == typeof(DataGridCell))
            {
                DataGrid dg = (DataGrid)sender;
                dg.BeginEdit(e);

                // Each handler is detached before attaching so DG_KeyDown, DG_KeyUp and
                // DG_MultiCellEditEnding stay subscribed once however often a cell is selected
                // or a key pressed.
                DG.KeyDown -= DG_KeyDown;
                DG.KeyDown += DG_KeyDown;
            }
        }


        private void DG_KeyDown(object sender, KeyEventArgs e)
        {
            // Key names such as LeftShift, RightShift, LeftCtrl and RightCtrl match here; each
            // selected cell is added only once, so the list grows over repeated presses.
            if (e.Key.ToString().Contains("Shift") || e.Key.ToString().Contains("Ctrl"))
            {
                //shift or ctrl pressed -> multicellselect
                foreach (var item in DG.SelectedCells)
                {
                    if (!selectedCellList.Contains(item))
                    {
                        selectedCellList.Add(item);
                    }
                }
            }
            DG.KeyUp -= DG_KeyUp;
            DG.KeyUp += DG_KeyUp;
        }

        private void DG_KeyUp(object sender, KeyEventArgs e)
        {
            // More than one gathered cell marks a multi-cell edit, and the current cell becomes
            // the reference for which edit and which column are copied.
            if (selectedCellList.Count > 1)
            {
                //multiple cells selected
                dgcell = DG.CurrentCell;
                DG.CellEditEnding -= DG_MultiCellEditEnding;
                DG.CellEditEnding += DG_MultiCellEditEnding;
            }
        }

        private void DG_MultiCellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {

            // Text is copied only if the edit ends on dgcell. The list is cleared afterwards in
            // every case, so the next multi-cell edit needs a new selection with Shift or Ctrl.
            if (selectedCellList.Any())
            {
                if (DG.CurrentCell.IsValid)
                {//only do something it we still have a current cell. (we exit the datagrid if we press enter)
                    if (DG.CurrentCell == dgcell)
                    {//only do something if we are still editing the same cell that we have edited before
                        // The editing element is the TextBox of a DataGridTextColumn, and its text
                        // is what gets copied.
                        TextBox tb = e.EditingElement as TextBox;

                        foreach (DataGridCellInfo cell in selectedCellList)
                        {
                            SetValueForAll(cell, tb.Text);
                        }
                    }
                }
            }
            selectedCellList.Clear();
        }
        private void SetValueForAll(DataGridCellInfo cell, string text)
        {
            // Gathered cells in other columns are skipped; e.g. with dgcell in Rough__Val, a
            // gathered cell in a different column is left unchanged.
            string header = cell.Column.Header.ToString().Replace("__", "_");

            if (header == dgcell.Column.Header.ToString().Replace("__", "_"))
            { //gleiche Spalte 
                GTMtlFile file = cell.Item as GTMtlFile;

                // The value is written only if this row's file already has the parameter and the
                // last single edit passed CheckValue; a non-empty value also resets the border to
                // White.
                if (file.Parameter.Values.Any(x => x.Name == header) && success)
                {
                    file.Parameter.Values.Where(x => x.Name == header).ElementAt(0).Value = text;
                    if (text != "")
                    {
                        file.Parameter.Values.Where(x => x.Name == header).ElementAt(0).Unset = "White";
                    }
                }
            }
        }

        private void DG_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // Edits are ignored once the grid has been left (no valid current cell) and in
            // read-only columns.
            if (DG.CurrentCell.IsValid)
            {
                if (!DG.CurrentCell.Column.IsReadOnly)
                {
                    // The header and the row's file are kept in fields for the delete handler and
                    // SetValueForAll.
                    columnheader = e.Column.Header.ToString().Replace("__", "_");

                    mtlfile = e.EditingElement.DataContext as GTMtlFile;

                    TextBox t = (TextBox)e.EditingElement;

                    // The view model first handles the entered text for this file and column, then
                    // CheckValue decides whether multi-cell copying is allowed.
                    sp.SelectType(mtlfile, columnheader, t.Text);

                    success = sp.CheckValue(mtlfile, columnheader, t.Text);

                    // A parameter that had no value and now gets non-empty text loses its red
                    // border.
                    if (mtlfile.Parameter.Values.Any(x => x.Name == columnheader && x.Value == null) && t.Text != "")
                    {
                        mtlfile.Parameter.Values.Where(x => x.Name == columnheader && x.Value == null).ElementAt(0).Unset = "White";
                    }

                }
            }
        }

        private void Description_Click(object sender, RoutedEventArgs e)
        {
            DataGridCell c = (DataGridCell)((ContextMenu)((MenuItem)sender).Parent).PlacementTarget;
            // The cell's DataContext is cast to GTListParameter and kept in param before the
            // description request is passed on.
            param = (GTListParameter)c.DataContext;

            sp.DescriptionClick(param);
        }

        private void deleteFileParameter_Click(object sender, RoutedEventArgs e)
        {
            DataGridCell cell = (DataGridCell)((ContextMenu)((MenuItem)sender).Parent).PlacementTarget;
            if (cell.Column != null)
            {
                if (!cell.Column.IsReadOnly)
                {
                    // columnheader keeps its previous value when the clicked cell's column is
                    // missing or read-only, so the delete then targets the last edited column.
                    columnheader = cell.Column.Header.ToString().Replace("__", "_");
                }
            }
            mtlfile = cell.DataContext as GTMtlFile;

            // After the delete, borders are recomputed and columns rebuilt so the grid matches the
            // changed files.
            sp.DeleteInFile(mtlfile, columnheader);

            Unset_RedBoxer();
            ColumnBuildIndexer();
        }

        private void Path_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The typed folder path is passed to the view model only when Enter is pressed.
            if (e.Key == Key.Return)
            {
                sp.OrdnerClickCommandText = path.Text;
            }
        }

        private void DG_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Removing and re-adding HeaderContextMenu under the same key replaces the dictionary
            // entry, and every right-click in the grid sets the menu back to Visible.
            ContextMenu cm = (ContextMenu)DG.Resources["HeaderContextMenu"];
            DG.Resources.Remove("HeaderContextMenu");
            DG.Resources.Add("HeaderContextMenu", cm);
            cm.Visibility = Visibility.Visible;
        }

        private void HeaderContextMenu_VisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ContextMenu cm = (ContextMenu)sender;
            // The menu's placement target must be a column header; a header without content
            // disables every menu item.
            DataGridColumnHeader dgc = (DataGridColumnHeader)cm.PlacementTarget;
            if (dgc.Content != null)
            {
                string cmHeader = dgc.Content.ToString();

                if (cmHeader.Contains("__"))
                {
                    cmHeader = cmHeader.Replace("__", "_");
                }

                // The items are copied into a list so SetMenuItems can enable them by position.
                List<MenuItem> mItems = new List<MenuItem>();
                foreach (MenuItem item in cm.Items)
                {
                    mItems.Add(item);
                }

                SetMenuItems(mItems, cmHeader);
            }
            else
            {
                foreach (MenuItem item in cm.Items)
                {
                    item.IsEnabled = false;
                }
            }
        }

        private void SetMenuItems(List<MenuItem> mItems, string cmHeader)
        {
            // Scans every file for the header's parameter: Create is cleared when any file has it
            // with a null value, and SetIfThen is cleared when any file has it with a value.
            bool Create = true;
            bool SetIfThen = true;
            foreach (GTMtlFile item in sp.mtl_files)
            {
                if (item.Parameter.Values.Any(x => x.Name == cmHeader && x.Value == null))
                {
                    Create = false;
                }
                if (item.Parameter.Values.Any(x => x.Name == cmHeader && x.Value != null))
                {
                    SetIfThen = false;
                }
            }
            // Item 0 is enabled only when some file has an empty entry for this parameter; e.g.
            // three files with values 5, null and 7 enable item 0 and items 1 to 3. The menu needs
            // at least four items.
            if (Create)
            {
                mItems[0].IsEnabled = false;
            }
            else
            {
                mItems[0].IsEnabled = true;
            }

            // Items 1 to 3 are enabled only when some file holds a value for the parameter.
            if (SetIfThen)
            {
                mItems[1].IsEnabled = false;
                mItems[2].IsEnabled = false;
                mItems[3].IsEnabled = false;
            }
            else
            {
                mItems[1].IsEnabled = true;
                mItems[2].IsEnabled = true;
                mItems[3].IsEnabled = true;
            }

        }

        private void GetHeaderName(object sender)
        {
            // The menu's placement target is the column header, and its content with underscores
            // restored is the parameter name.
            DataGridColumnHeader dgc = (DataGridColumnHeader)((ContextMenu)((MenuItem)sender).Parent).PlacementTarget;
            if (dgc.Content != null)
            {
                headerName = dgc.Content.ToString().Replace("__", "_");
            }
        }

        private void Create_Click(object sender, RoutedEventArgs e)
        {
            GetHeaderName(sender);
            // Each header menu handler resolves the column's parameter name and passes it to the
            // matching view model action.
            sp.CreateParameterForAll(headerName);
        }

        private void Set_Click(object sender, RoutedEventArgs e)
        {
            GetHeaderName(sender);
            sp.SetValueClick(headerName);
        }

        private void IfThen_Click(object sender, RoutedEventArgs e)
        {
            GetHeaderName(sender);
            sp.IfThenClick(headerName);
        }

        private void Split_Click(object sender, RoutedEventArgs e)
        {
            GetHeaderName(sender);
            sp.SplitParameter(headerName);
        }

        private void NavigationService_LoadCompleted(object sender, NavigationEventArgs e)
        {
            // Navigations without extra data are ignored; otherwise the extra data must be a
            // GTMenuItem, and text starting with "No " swaps the DataContext to the button page
            // view model from the IoC container.
            if (e.ExtraData == null) return;
            if (((GTMenuItem)e.ExtraData).Text.StartsWith("No "))
                DataContext = SimpleIoc.Default.GetInstance<GTButtonPageViewModel>();
        }

        private void ClientContent_Loaded(object sender, RoutedEventArgs e)
        {
            // The license flyout shows only while the acceptance marker file is missing from the
            // galrora folder in roaming application data; the button handlers attached here are
            // removed by whichever button is clicked.
            if (!File.Exists(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "galrora", "GENIUS_TOOLS_MaterialBrowser_accept.txt")))
            {
                Messenger.Default.Send<GTShowFlyout>(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, true, licenseDialog));
                licenseDialog.OK_Button.Click += License_OK_Button_Click;
                licenseDialog.Cancel_Button.Click += License_Cancel_Button_Click;
            }
        }

        private void License_OK_Button_Click(object sender, RoutedEventArgs e)
        {
            // The folder does not exist before the first shutdown has saved the settings.
            Directory.CreateDirectory(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "galrora"));
            // The marker file makes later loads skip the flyout; detaching the handlers stops a
            // later showing from attaching them twice.
            File.Create(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "galrora", "GENIUS_TOOLS_MaterialBrowser_accept.txt"));
            licenseDialog.OK_Button.Click -= License_OK_Button_Click;
            licenseDialog.Cancel_Button.Click -= License_Cancel_Button_Click;

            Messenger.Default.Send<GTShowFlyout>(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, false, licenseDialog));
        }

        private void License_Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            licenseDialog.OK_Button.Click -= License_OK_Button_Click;
            licenseDialog.Cancel_Button.Click -= License_Cancel_Button_Click;

            Messenger.Default.Send<GTShowFlyout>(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, false, licenseDialog));

            // Declining the license ends the process with exit code 0 right after the flyout is
            // hidden.
            Environment.Exit(0);
        }

        private void DG_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Leaving the grid refreshes borders and column indexes; any exception is shown in
                // a message box and does not leave the handler.
                Unset_RedBoxer();
                ColumnBuildIndexer();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        private void Unset_RedBoxer()
        {
            foreach (GTMtlFile file in sp.mtl_files)
            {
                // Only parameters marked Changed are touched: those with a value get a White
                // border and those without get Red, while unchanged parameters keep their border.
                var notUnsets = file.Parameter.Values.Where(x => x.Changed == true);

                foreach (var item in notUnsets)
                {
                    if (item.Value != null)
                    {
                        item.Unset = "White";
                    }
                    else
                    {
                        item.Unset = "Red";
                    }
                }
            }
        }

        private void DG_ColumnDisplayIndexChanged(object sender, DataGridColumnEventArgs e)
        {
            // Moving a column updates every selected parameter's Index; only the border refresh
            // sits inside the try.
            ColumnBuildIndexer();
            try
            {
                Unset_RedBoxer();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        private void ColumnBuildIndexer()
        {
            // Selected parameters are visited in stored Index order, so newly created columns are
            // appended in that order.
            var selectedColumns = sp.OBS_parameter.OrderBy(y => y.Index).Where(x => x.Selected == true);
            foreach (GTListParameter item in selectedColumns)
            {
                var name = item.Name;
                // A column is created only when no header maps back to this name, which keeps each
                // parameter to one column.
                bool isBuild = DG.Columns.Any(x => x.Header != null && x.Header.ToString().Replace("__", "_") == name);
                if (!isBuild)
                {
                    CreateColumns(name);
                }

                // The matching column's DisplayIndex is copied into Index; e.g. moving Rough__Val
                // to position 3 gives Rough_Val Index 3, which saving and later column building
                // reuse.
                for (int index = 0; index < DG.Columns.Count; index++)
                {
                    try
                    {
                        if (DG.Columns[index].Header != null && item.Name == DG.Columns[index].Header.ToString().Replace("__", "_"))
                        {
                            item.Index = DG.Columns[index].DisplayIndex;
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }
    }
}
