/*
 * Code-behind for a flyout where the user picks a unit, sees that unit's comment and image, and
 * saves the choice. The GTUnitsViewModel data context is fetched on creation, and UpdateComment
 * refreshes the text and image on each selection change. Save applies the unit, announces it and
 * sends the flyout message. It then opens a progress dialog whose callback, SendDatabaseSelected,
 * announces the current database again.
 */
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.Messages;
using GARDENOR.ViewModel;
using Shared;
using Shared.Const;
using Shared.DB.DTO;
using Shared.Extensions;
using Shared.i18n;
using Shared.Messages;
using Shared.Util;

namespace GARDENOR.Configurator.UI.Controls.Dialogs {
    /// <summary>
    ///     Interaktionslogik für GTModifyPersonalSettings.xaml
    /// </summary>
    public partial class GTModifyPersonalSettings : UserControl {
        public GTModifyPersonalSettings() {
            // This must come first, so a data context set in the XAML exists before the fetch;
            // without a GTUnitsViewModel nothing is fetched.
            InitializeComponent();
            (DataContext as GTUnitsViewModel)?.Fetch();
        }

        private void Close(object sender, RoutedEventArgs e) {
            DispatcherHelper.CheckBeginInvokeOnUI(() => Messenger.Default.Send(
                new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, false, null)));
        }

        /// <summary>
        /// Looks under the root directory for a PNG and then a JPG named after the unit; for
        /// example, unit "A" gives configuration/units/A/_Images/A.png. Returns an empty string
        /// when neither file exists.
        /// </summary>
        private static string GetUnitImage(string unitName) {
            var projectImagePath = Path.Combine(GTAppUtil.GetRootDir(), "configuration", "units", unitName, "_Images",
                $"{unitName}.png");
            var projectImagePath2 = Path.Combine(GTAppUtil.GetRootDir(), "configuration", "units", unitName, "_Images",
                $"{unitName}.jpg");
            if (File.Exists(projectImagePath))
                return projectImagePath;
            if (File.Exists(projectImagePath2))
                return projectImagePath2;
            return string.Empty;
        }

        private void Save(object sender, RoutedEventArgs e) {
            DispatcherHelper.CheckBeginInvokeOnUI(() => {
                // The unit is stored and saved, and the system environment values reset, before
                // listeners hear of the change, so they see the new unit.
                if (DataContext is GTUnitsViewModel units) units.Apply(new[] { units.CurrentUnit });
                // With no view model or no current unit, listeners get an empty
                // GTTreeViewUnitItemDto instead of null.
                Messenger.Default.Send(new GTPersonalSettingsChanged((DataContext as GTUnitsViewModel)?.CurrentUnit ?? new GTTreeViewUnitItemDto()));
                Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, false, null));
                DispatcherHelper.CheckBeginInvokeOnUI(() => Messenger.Default.Send(new GTOpenProgressDialogMessage(GTShowMessageConst.Project,
                    GTLangUtil.GetTranslation("Dialog_Refresh_Projects"),
                    GTLangUtil.GetTranslation("Dialog_Refresh_Projects_Validate"), SendDatabaseSelected)));
            });
        }

        /// <summary>
        /// Waits 300 ms, then sends the current database's directory and file name; on any
        /// exception it tries once more after another 300 ms and swallows a second failure.
        /// </summary>
        private static void SendDatabaseSelected() {
            try {
                Thread.Sleep(300);
                Messenger.Default.Send(new GTDbSelectedMessage(
                    Path.GetDirectoryName(GTDataBase.GetInstance().DatabasePath),
                    Path.GetFileName(GTDataBase.GetInstance().DatabasePath)));
            } catch {
                try {
                    Thread.Sleep(300);
                    Messenger.Default.Send(new GTDbSelectedMessage(
                        Path.GetDirectoryName(GTDataBase.GetInstance().DatabasePath),
                        Path.GetFileName(GTDataBase.GetInstance().DatabasePath)));
                } catch { }
            }
        }

        private void UpdateComment(object sender, SelectionChangedEventArgs e) {
            if (!(DataContext is GTUnitsViewModel vm)) return;
            if (vm.CurrentUnit == null) return;
            Comment.Text = vm.CurrentUnit?.Unit?.TxtComment ?? "";
            var unitname = vm.CurrentUnit?.Unit?.TxtUnitName ?? "";
            var unitPath = GetUnitImage(unitname);
            // Hidden keeps the image's layout space, and the unit's stored UnitImage is left
            // unchanged when no file is found.
            if (unitPath.IsEmpty()) {
                UnitImage.Visibility = Visibility.Hidden;
            } else {
                UnitImage.Visibility = Visibility.Visible;
                vm.CurrentUnit.Unit.UnitImage = unitPath;
            }
        }
    }
}
