/*
 * Builds the starter's settings menu and keeps its items matched to global application state. It
 * registers for app-status, config-change and support-visibility messages, then pulls the current
 * language, theme and status once so the menu is correct before any message arrives. Click
 * handlers either send messenger messages, call static view-model commands, or start external
 * processes. Item visibility depends on the run mode, the sync servers and the user's rights.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Shared.UI;
using GARDENOR.ViewModel;
using Castle.Core.Internal;
using NLog;
using Shared;
using Shared.AppStatus;
using Shared.DB.DTO;
using Shared.Extensions;
using Shared.Messages;
using Shared.UI;
using Shared.Util;
using Shared.ViewModel;

namespace GARDENOR.Starter.UI {
    /// <summary>
    ///   Interaction logic for GTStarterSettingsMenu.xaml
    /// </summary>
    public partial class GTStarterSettingsMenu {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public GTStarterSettingsMenu() {
            InitializeComponent();

            // Registration comes before the initial state calls below, so a message sent meanwhile
            // still reaches this menu.
            Messenger.Default.Register<GTAppStatusChangedMessage>(this, AfterAppStatusChanged);
            Messenger.Default.Register<GTConfigChangeMessage>(this, AfterConfigChanged);
            Messenger.Default.Register<GTShowSupport>(this, ShowSupport);

            SetLangStates(GTAbstractGlobals.Config.Get("lang"));
            SetThemeStates(GTAbstractGlobals.Config.Get("theme"));
            // Passing null is fine because the handler never reads its argument; this applies the
            // current status once at startup.
            AfterAppStatusChanged(null);
        }

        private void About(object sender, System.Windows.RoutedEventArgs e) {
            var w = new GTAbout();
            Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, true, w, w.ShowBrowser));
        }

        /// <summary>
        /// Opens the button's own context menu on a left click, anchored just below the button with
        /// a 2-pixel gap; buttons without a context menu are ignored.
        /// </summary>
        private void AddPresetButton_Click(object sender, System.Windows.RoutedEventArgs e) {
            var fe = sender as System.Windows.FrameworkElement;
            if (fe == null) return;
            if (fe.ContextMenu == null) return;
            fe.ContextMenu.IsOpen = true;
            fe.ContextMenu.PlacementTarget = fe;
            fe.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            fe.ContextMenu.HorizontalOffset = 0;
            fe.ContextMenu.VerticalOffset = 2;
        }

        private void AfterAppStatusChanged(GTAppStatusChangedMessage msg) {
            // Status messages may arrive from any thread, so every control update is marshalled
            // onto the UI dispatcher.
            DispatcherHelper.CheckBeginInvokeOnUI(() => {
                if (GTGlobals.AppStatus.Contains(GTAppStates.UnderConstruction)) {
                    UnderConstruction.IsChecked = true;
                    StartSynchronization.IsEnabled = false;
                } else {
                    UnderConstruction.IsChecked = false;
                    StartSynchronization.IsEnabled = true;
                }

                // In local mode the project configurator is always shown, and the sync and
                // construction items are hidden without checking rights.
                if (GTGlobals.AppStatus.Contains(GTAppStates.Local)) {
                    ProjectConfig.Visibility = System.Windows.Visibility.Visible;
                    ProjectConfigSep.Visibility = System.Windows.Visibility.Visible;

                    StartSynchronization.Visibility = System.Windows.Visibility.Collapsed;
                    Uc1.Visibility = System.Windows.Visibility.Collapsed;
                    UnderConstruction.Visibility = System.Windows.Visibility.Collapsed;
                }

                if (GTGlobals.AppStatus.Contains(GTAppStates.Borrow)) {
                    RetBorSep.Visibility = System.Windows.Visibility.Visible;
                    RetBorrowedLics.Visibility = System.Windows.Visibility.Visible;
                } else {
                    RetBorSep.Visibility = System.Windows.Visibility.Collapsed;
                    RetBorrowedLics.Visibility = System.Windows.Visibility.Collapsed;
                }

                // Local mode stops here, so the rights-based visibility below cannot override the
                // settings above.
                if (GTGlobals.AppStatus.Contains(GTAppStates.Local)) return;

                if (GTGlobals.AppStatus.Contains(GTAppStates.Network)) CheckAdminOptions();

                List<GTSyncServerDto> syncServers = GTGlobals.GetSyncServer;
                GTSyncServerDto mainServer;
                // Picks the main server, else the first server, else an empty placeholder. For
                // example, with [A, B(main)] it picks B, and with [A, C] where neither is main it
                // picks A. A null or empty list throws in both First calls and ends with the
                // placeholder.
                try {
                    mainServer = syncServers.First(x => x.IsMain);
                } catch {
                    try {
                        mainServer = syncServers.First();
                    } catch {
                        mainServer = new GTSyncServerDto();
                    }
                }
                // Admin options are also offered when the main server's path is not local, even
                // outside network mode. An empty list skips this, so the placeholder's path is
                // never tested.
                if (!syncServers.IsNullOrEmpty() && !GTRunModeHelper.CheckIsLocal(mainServer.TxtPath)) CheckAdminOptions();
            });
        }

        private void AfterConfigChanged(GTConfigChangeMessage obj) {
            // Any key other than "lang" is treated as a theme change.
            if (obj.Key == "lang") SetLangStates(obj.NewValue);
            else SetThemeStates(obj.NewValue);
            // Synchronization can be started only when sync is enabled and not already running.
            if (!GTGlobals.AppStatus.Contains(GTAppStates.SyncEnabled) || GTGlobals.AppStatus.Contains(GTAppStates.SyncRunning)) StartSynchronization.IsEnabled = false;
            else StartSynchronization.IsEnabled = true;
        }

        private void ChangeLang(object sender, System.Windows.RoutedEventArgs e) {
            var mntItm = e.OriginalSource as System.Windows.Controls.MenuItem;
            // The clicked item's Name is used directly as the language or theme value, so the XAML
            // names must match what the view model expects.
            if (mntItm != null) GTAbstractMainViewModel.ChangeLang(mntItm.Name);
            Messenger.Default.Send(new GTLangChangeMessage());
        }

        private void ChangeTheme(object sender, System.Windows.RoutedEventArgs e) {
            var mntItm = e.OriginalSource as System.Windows.Controls.MenuItem;
            if (mntItm != null) GTAbstractMainViewModel.ChangeTheme(mntItm.Name);
        }

        /// <summary>
        /// Both the project-configurator pair and the construction pair (separator and item) follow
        /// one user right each.
        /// </summary>
        private void CheckAdminOptions() {
            ProjectConfig.Visibility = GTGlobals.UserRights.CanEnterProjectConfigurator ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            ProjectConfigSep.Visibility = GTGlobals.UserRights.CanEnterProjectConfigurator ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

            Uc1.Visibility = GTGlobals.UserRights.CanPauseSync ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            UnderConstruction.Visibility = GTGlobals.UserRights.CanPauseSync ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

        private void CreoDebugMode(object sender, System.Windows.RoutedEventArgs e) {
            if (CreoDebugModeEntry.IsChecked) Messenger.Default.Send(new GTAddAppStatus(GTAppStates.CreoDebug));
            else Messenger.Default.Send(new GTRemoveAppStatus(GTAppStates.CreoDebug));
        }

        private void ForceStartSynchronization(object sender, System.Windows.RoutedEventArgs e) {
            Messenger.Default.Send(new GTForceSynchronizationMessage());
        }

        private void LeaveConstructionMode() {
            (DataContext as GTAbstractMainViewModel)?.LeaveConstructionModeAsync(UnderConstruction);
        }

        private void OpenAdmin(object sender, System.Windows.RoutedEventArgs e) {
            Logger.Info("Starting with command {0} and args {1}", GTAppUtil.GetExecutable(GTAppUtil.GetRootDir()
            ), GTGlobals.CmdArgs.CommandArgsToString(false, 0) + " -gardenor:admin");
            // A paused sync carries over to the admin process as -gardenor:noSync.
            string noSyncString = GTGlobals.AppStatus.Contains(GTAppStates.SyncPaused) ? "-gardenor:noSync" : string.Empty;
            // Starts the same executable with the current arguments plus -gardenor:admin.
            var startInfo = new ProcessStartInfo(GTAppUtil.GetExecutable(GTAppUtil.GetRootDir())) {
                Arguments = GTGlobals.CmdArgs.CommandArgsToString(false, -1) + " -gardenor:admin " + noSyncString
            };
            // Starts a second process; this process keeps running.
            Process.Start(startInfo);
        }

        private void OpenHelp(object sender, System.Windows.RoutedEventArgs e) {
            string helpFile = GTAppUtil.GetHelpFile("GARDENOR_Referencecard_StarterApp.pdf");
            try {
                // The help PDF is opened with the shell's default handler; failure is only logged.
                Process.Start(helpFile);
            } catch (Exception ex) {
                Logger.Info("Help not found {0}", helpFile);
                Logger.Debug(ex);
            }
        }

        private void OpenLogFileCmd(object sender, System.Windows.RoutedEventArgs e) {
            Process.Start(Path.Combine(GTAppUtil.GetUserHome(), GTAbstractGlobals.LogfileName));
        }

        private void OpenSupport(object sender, System.Windows.RoutedEventArgs e) {
            GTGenericMainViewModel.OpenHelpSystemCmd.Execute(null);
        }

        private void OpenSyncLogFileCmd(object sender, System.Windows.RoutedEventArgs e) {
            Process.Start(Path.Combine(GTAppUtil.GetUserHome(), GTGlobals.SyncLogfileName));
        }

        private void OpenUserHome(object sender, System.Windows.RoutedEventArgs e) {
            Process.Start(Path.Combine(GTAppUtil.GetUserHome()));
        }

        private void ResetWindowSize(object sender, System.Windows.RoutedEventArgs e) {
            // Restores the window to the size given by the HeightStarter and WidthStarter
            // resources, which must be doubles or the cast throws.
            App.Wnd.Height = (double) FindResource("HeightStarter");
            App.Wnd.Width = (double) FindResource("WidthStarter");
        }

        private void ReturnBorrowedLics(object sender, System.Windows.RoutedEventArgs e) {
            Messenger.Default.Send(new GTReturnBorrowedLicenses());
        }

        private void SetLangStates(string value) {
            En.IsChecked = false;
            De.IsChecked = false;
            Fr.IsChecked = false;
            It.IsChecked = false;

            // Every language item is cleared first, so exactly one ends up checked; any unknown or
            // null value selects De.
            switch (value) {
                case "En":
                    En.IsChecked = true;
                    break;
                case "Fr":
                    Fr.IsChecked = true;
                    break;
                case "It":
                    It.IsChecked = true;
                    break;
                case "De":
                    De.IsChecked = true;
                    break;
                default:
                    De.IsChecked = true;
                    break;
            }
        }

        private void SetThemeStates(string value) {
            // Values other than these two leave both theme items unchanged.
            switch (value) {
                case "DarkTheme":
                    LightThemeEntry.IsChecked = false;
                    DarkThemeEntry.IsChecked = true;
                    break;
                case "LightTheme":
                    DarkThemeEntry.IsChecked = false;
                    LightThemeEntry.IsChecked = true;
                    break;
            }
        }

        private void ShowSupport(GTShowSupport obj) {
            // Runs on the UI dispatcher because the support message may come from another thread.
            DispatcherHelper.CheckBeginInvokeOnUI(() => { Support.Visibility = obj.Show ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed; });
        }

        private void SwitchToUnderConstruction(object sender, System.Windows.RoutedEventArgs e) {
            // Without the pause right the click does nothing, and the checkbox keeps whatever
            // state the click gave it.
            if (!GTGlobals.UserRights.CanPauseSync) return;

            if (UnderConstruction.IsChecked) EnterConstructionMode();
            else LeaveConstructionMode();
        }
    }
}
