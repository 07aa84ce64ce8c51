/*
 * Menu entries for the starter: one for the signed-in user and one for each selectable unit. The
 * user entry shows up to four name strings and either a cached image or a fallback icon, and it
 * opens personal settings in a flyout. Choosing a unit saves it as the current unit, resets
 * environments, notifies listeners, closes the flyout and announces the selected database.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Configurator.UI.Controls.Dialogs;
using GARDENOR.Shared.Config;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.Util;
using Shared;
using Shared.Converter;
using Shared.DB.DTO;
using Shared.Extensions;
using Shared.Messages;

namespace GARDENOR.Starter.UI {
    /// <summary>
    ///   Interaction logic for GTUserMenuItem.xaml
    /// </summary>
    public partial class GTUserMenuItem {
        /// <summary>
        /// The model must hold at least four entries; index 0 is the username, and indexes 1 to 3
        /// fill the other name fields.
        /// </summary>
        public GTUserMenuItem(IReadOnlyList<string> model, string image) {
            InitializeComponent();
            DataContext = model;

            // With no image the backup icon stands in, and the image converter is never called.
            if (image.IsEmpty()) {
                UserIconPanel.Visibility = Visibility.Collapsed;
                BackupIcon.Visibility = Visibility.Visible;
            } else {
                BackupIcon.Visibility = Visibility.Collapsed;
                UserIconPanel.Visibility = Visibility.Visible;

                UserIcon.Source = new GTUriToCachedImageConverter().Convert(image, typeof(BitmapImage), null, null) as ImageSource;
            }

            // Takes the last non-null entry, counting down from index 3. For ["u1", "S", null,
            // null] the header is "S". Empty strings are not skipped.
            Header.Text = model[3] ?? model[2] ?? model[1] ?? model[0];
            Username.Text = model[0];
            GardenorShort.Text = model[1];
            GardenorAlias.Text = model[2];
            GardenorLong.Text = model[3];
        }

        /// <summary>
        /// The user's menu opens the personal settings (the unit to work in) in the top flyout.
        /// </summary>
        private void OpenPersonalSettings(object sender, RoutedEventArgs e) {
            Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, true, new GTModifyPersonalSettings()));
        }
    }


    /// <summary>
    /// Interaction logic for GTUnitMenuItem.xaml
    /// </summary>
    public partial class GTUnitMenuItem {

        public GTUnitMenuItem(GTTreeViewUnitItemDto model) {
            InitializeComponent();
            DataContext = model;

            // Only hides the backup icon; with an empty unit image its visibility stays as the
            // XAML sets it.
            if (!model.Unit.UnitImage.IsEmpty()) UnitBackupIcon.Visibility = Visibility.Collapsed;

        }

        private void ChangeUnit(object sender, RoutedEventArgs e) {
            DispatcherHelper.CheckBeginInvokeOnUI(() => {
                var selected = DataContext as GTTreeViewUnitItemDto;
                if (selected == null) return;
                // The selection is stored, then persisted as the last used unit, before
                // environments reset and listeners are told.
                GTAbstractGlobals.CurrentUnits.AddOrReplace(selected);
                GTConfigDb.Instance.SaveLastUsedUnit(GTAbstractGlobals.CurrentUnits);
                GTGlobals.ResetSystemEnvs();
                Messenger.Default.Send(new GTPersonalSettingsChanged(selected));
                Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, false, null, null));
                // This lambda already runs on the UI thread, so this call runs
                // SendDatabaseSelected at once. Its 300 ms wait blocks here before the unit's
                // environment variables are set.
                DispatcherHelper.CheckBeginInvokeOnUI(SendDatabaseSelected);
                GTEnvironmentUtil.SetUnitEnvironmentVariables();
            });
        }


        /// <summary>
        /// Waits 300 ms, then announces the current database's directory and file name; after a
        /// failure it tries once more the same way, and a second failure is dropped.
        /// </summary>
        private static void SendDatabaseSelected() {
            try {
                System.Threading.Thread.Sleep(300);
                Messenger.Default.Send(new GTDbSelectedMessage(System.IO.Path.GetDirectoryName(GTDataBase.GetInstance().DatabasePath), System.IO.Path.GetFileName(GTDataBase.GetInstance().DatabasePath), 0));
            } catch {
                try {
                    System.Threading.Thread.Sleep(300);
                    Messenger.Default.Send(new GTDbSelectedMessage(System.IO.Path.GetDirectoryName(GTDataBase.GetInstance().DatabasePath), System.IO.Path.GetFileName(GTDataBase.GetInstance().DatabasePath), 0));
                } catch {
                }
            }
        }
    }
}
