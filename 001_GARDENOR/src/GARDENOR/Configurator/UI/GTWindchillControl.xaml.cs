/*
 * Shows a Windchill panel whose view model is passed in and set as DataContext, with one
 * constructor for each DTO type. Both constructors refetch when a database-loaded message arrives.
 * Only the system-environment variant also opens a help page.
 */
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;

using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.UI.Generics;
using GARDENOR.ViewModel;

using Shared.Messages;
using Shared.ViewModel;

namespace GARDENOR.Configurator.UI
{
    public partial class GTWindchillControl : GTUserControl
    {
        public GTWindchillControl(GTWindchillViewModel<GTTblSystemEnvDto> viewmodel)
        {
            DataContext = viewmodel;

            InitializeComponent();

            Messenger.Default.Register<GTDatabaseLoaded>(this, FetchData);
            Messenger.Default.Send(new GTHelpBrowseMessage("config_wt.html"));
        }

        public GTWindchillControl(GTWindchillViewModel<GTCreoProjectDto> viewmodel)
        {
            DataContext = viewmodel;

            InitializeComponent();

            Messenger.Default.Register<GTDatabaseLoaded>(this, FetchData);
        }

        /// <summary>
        /// This runs the fetch at once when already on the UI thread and otherwise queues it on the
        /// dispatcher; it is skipped if DataContext lacks IGTHasFetch.
        /// </summary>
        private void FetchData(GTDatabaseLoaded obj) => DispatcherHelper.CheckBeginInvokeOnUI(() => (DataContext as IGTHasFetch)?.FetchData());
    }
}
