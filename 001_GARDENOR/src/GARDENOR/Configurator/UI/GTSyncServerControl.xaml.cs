/*
 * Edit control for the sync server record with the given id. Its view model loads the record on
 * creation and again on every GTDatabaseLoaded message. The constructor then shows either the
 * daily or the interval panel to match the stored SyncType. In SyncTypeBox, index 1 stands for
 * Daily and index 0 for every other type, and a help page request is sent on creation.
 */
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using MahApps.Metro.Controls.Dialogs;
using Shared.DB.Enums;
using Shared.Enums.SUT;
using Shared.Messages;
using GARDENOR.ViewModel;

namespace GARDENOR.Configurator.UI
{

    /// <summary>
    ///     Interaction logic for GTSyncServerControl.xaml
    /// </summary>
    public partial class GTSyncServerControl
    {
        private readonly long _id;

        public GTSyncServerControl(long id)
        {
            _id = id;
            InitializeComponent();
            Messenger.Default.Register<GTDatabaseLoaded>(this, FetchData);
            Messenger.Default.Send(new GTHelpBrowseMessage("config_sync.html"));
            FetchData();

            // Without a GTSyncServerViewModel as DataContext, panel visibility and the combo box
            // index keep their XAML defaults.
            GTSyncServerViewModel model = DataContext as GTSyncServerViewModel;
            if (model == null) return;

            // Any stored type other than Daily falls into the else branch, showing the interval
            // panel and index 0.
            if (model.SyncType == GTSyncCronType.Daily)
            {
                DailySettings.Visibility = Visibility.Visible;
                IntervalSettings.Visibility = Visibility.Collapsed;
                SyncTypeBox.SelectedIndex = 1;
            }
            else
            {
                DailySettings.Visibility = Visibility.Collapsed;
                IntervalSettings.Visibility = Visibility.Visible;
                SyncTypeBox.SelectedIndex = 0;
            }
        }

        private void FetchData(GTDatabaseLoaded obj = null)
        {
            (DataContext as GTSyncServerViewModel)?.FetchData(_id);
        }

        /// <summary>
        /// Shows the panel of the chosen item. The Interval item also stands for every stored type
        /// but Daily, so only a change to or from Daily is written to SyncType.
        /// </summary>
        private void SyncTypeChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(DataContext is GTSyncServerViewModel model)) return;
            var daily = SyncTypeBox.SelectedIndex == 1;
            if (daily != (model.SyncType == GTSyncCronType.Daily))
                model.SyncType = daily ? GTSyncCronType.Daily : GTSyncCronType.Interval;
            DailySettings.Visibility = daily ? Visibility.Visible : Visibility.Collapsed;
            IntervalSettings.Visibility = daily ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
