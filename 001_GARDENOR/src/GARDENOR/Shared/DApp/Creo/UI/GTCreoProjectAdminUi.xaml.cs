/*
 * Code-behind for the Creo project admin view. The constructor loads the project and its PSF
 * groups by id, and callers insert the environment and Windchill controls into presenters. The
 * handlers keep the help browser on the page that matches the selected tab.
 */
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GARDENOR.Configurator.UI;
using GARDENOR.ViewModel;
using GARDENOR.Shared.UI.Generics;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Shared.DB.Enums;
using Shared.Messages;
using System.Windows;
using System.Windows.Controls;
using DataGrid = System.Windows.Controls.DataGrid;
using TabControl = System.Windows.Controls.TabControl;

namespace GARDENOR.Shared.DApp.Creo.UI
{
    public partial class GTCreoProjectAdminUi
    {
        public GTCreoProjectAdminUi(long id)
        {
            // InitializeComponent runs first so that DataContext is read after the view is built;
            // if DataContext is not a GTCreoProjectViewModel, FetchData is skipped without error.
            InitializeComponent();
            (DataContext as GTCreoProjectViewModel)?.FetchData(id);
            // The PSF group view model is shared through SimpleIoc and loaded for this project id
            // with the Project access group type.
            SimpleIoc.Default.GetInstance<GTPsfGroupViewModel>().Fetch(id, GTAccessGroupType.Project);
            Messenger.Default.Send(new GTHelpBrowseMessage("proj_creo.html"));
        }

        public void SetEnvPresenter(GTPrjEnvSettingsControl prjEnvSettingsControl)
        {
            EnvPresenter.Content = prjEnvSettingsControl;
        }
        public void SetWtPresenter(GTWindchillControl windchillControl)
        {
            WtPresenter.Content = windchillControl;
        }
        private void CancelEdit(object sender, RoutedEventArgs e)
        {
            DataGrid grid = (DataGrid)sender;
            // Despite the handler's name, the current row edit is committed, and the true argument
            // also ends editing mode.
            grid.CommitEdit(DataGridEditingUnit.Row, true);
        }

        private void SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(sender is TabControl control)) return;
            // Tab indexes 0 to 3 each map to one help page; any other index sends no message.
            switch (control.SelectedIndex)
            {
                case 0:
                    Messenger.Default.Send(new GTHelpBrowseMessage("proj_creo.html"));
                    break;
                case 1:
                    Messenger.Default.Send(new GTHelpBrowseMessage("proj_licenses.html"));
                    break;
                case 2:
                    Messenger.Default.Send(new GTHelpBrowseMessage("config_wt.html"));
                    break;    
                case 3:
                    Messenger.Default.Send(new GTHelpBrowseMessage("config_variables.html"));
                    break;
            }
        }

        /// <summary>
        /// Clears the cell selection on every change, so the license grid keeps no selection.
        /// </summary>
        private void LicGrid_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (sender as DataGrid)?.UnselectAllCells();
        }
    }
}
