/*
 * Shows a configuration panel for one record, picked by an id and an access-group type, and gets
 * its data through whatever view model is set as its DataContext. The constructor stores the id
 * and type, builds the XAML, subscribes to database-loaded messages, asks the shared psf-group
 * view model to fetch for the same id and type, fills the sync combo box, then loads data once.
 * Switching tabs sends a help-page message, and ending a grid edit commits the whole row.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Api.Enums.SUT;

using GalaSoft.MvvmLight.Messaging;

using GARDENOR.ViewModel;

using GARDENOR.Shared.UI.Generics;

using Shared.DB.Enums;
using Shared.Enums;
using Shared.Messages;

namespace GARDENOR.Configurator.UI
{
    public partial class GTCreoControl : GTUserControl
    {
        private readonly long _id;
        private readonly GTAccessGroupType _type;

        public GTCreoControl(long id, GTAccessGroupType type)
        {
            _id = id;
            _type = type;

            InitializeComponent();

            // The subscription is made before the first load, so each later database reload
            // triggers a refetch with the same stored id and type.
            Messenger.Default.Register<GTDatabaseLoaded>(this, FetchData);

            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<GTPsfGroupViewModel>().Fetch(_id, _type);
            // The values are sorted by their display-name text, not by their numeric order.
            PsfSyncComboBox.ItemsSource =  Enum.GetValues(typeof(GTPsfSyncType)).Cast<GTPsfSyncType>().OrderBy(e => e.GetDisplayNameAttribute()).ToList();

            FetchData();
        }

        private void Browse(object sender, SelectionChangedEventArgs e)
        {
            if (sender is not TabControl tab) return;

            // Only indices 0 to 3 have help pages; any other index sends nothing.
            switch (tab.SelectedIndex)
            {
                case 0:
                    Messenger.Default.Send(new GTHelpBrowseMessage("config_creo_app.html"));
                    break;
                case 1:
                    Messenger.Default.Send(new GTHelpBrowseMessage("config_creo_licenses.html"));
                    break;
                case 2:
                    Messenger.Default.Send(new GTHelpBrowseMessage("config_creo_cleanup.html"));
                    break;
                case 3:
                    Messenger.Default.Send(new GTHelpBrowseMessage("config_creo_write.html"));
                    break;
            }
        }

        private void CancelEdit(object sender, RoutedEventArgs e)
        {
            var grid = (DataGrid)sender;
            // The second argument ends edit mode as well as committing the row.
            grid.CommitEdit(DataGridEditingUnit.Row, true);
        }

        /// <summary>
        /// Because the parameter is optional, this method serves as the messenger callback and as a
        /// direct call; nothing happens unless DataContext is a GTCreoViewModel.
        /// </summary>
        private void FetchData(GTDatabaseLoaded obj = null) => (DataContext as GTCreoViewModel)?.FetchData(_id, _type);
    }
}
