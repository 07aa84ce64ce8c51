/*
 * Code-behind for a license panel. The constructor sets which controls are visible from user
 * rights, model.LicCalc and the system's used-by setting, then filters the server list to the
 * current project's servers and asks the license view model to refresh server status. The buttons
 * open the borrow flyout or run a license analysis inside a progress dialog; the analysis calls
 * back once per server to update the panels and the response time. The project is held through a
 * weak reference, so the filter and the analysis do nothing once the project is gone.
 */
using MahApps.Metro.Controls.Dialogs;
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Core.DApp.Creo;
using GARDENOR.Shared.DApp.Creo.License;
using GARDENOR.Shared.DApp.Creo.UI;
using GARDENOR.Shared.Messages;
using GARDENOR.ViewModel;
using Shared;
using Shared.Const;
using Shared.Enums.SUT;
using Shared.Extensions;
using Shared.i18n;
using Shared.Messages;

namespace GARDENOR.Shared.DApp.Creo.UI.Starter
{
    /// <summary>
    /// Interaction logic for GTLicenseContent.xaml
    /// </summary>
    public partial class GTLicenseContent : UserControl
    {
        /// <summary>
        /// Read by the filter, the borrow flyout and the analysis; its Prj is a weak reference to
        /// the project.
        /// </summary>
        private readonly GTCreoInfoViewModel _model;

        public GTLicenseContent(GTCreoInfoViewModel model) : base()
        {
            this.InitializeComponent();
            this.DataContext = model.LicenseViewModel;
            BorrowButtton.Visibility = GTGlobals.UserRights.CanBorrowLicenses ? Visibility.Visible : Visibility.Collapsed;
            ServerPanel.Visibility = GTGlobals.UserRights.CanSeeLicenses ? Visibility.Visible : Visibility.Collapsed;
            LicPanel.Visibility = GTGlobals.UserRights.CanSeeLicenses ? Visibility.Visible : Visibility.Collapsed;

            if (model.LicCalc)
            {
                FreeLicText.Visibility = Visibility.Visible;
                LicAnalyzeButtton.Visibility = Visibility.Visible;
            }
            else
            {
                FreeLicText.Visibility = Visibility.Collapsed;
                LicAnalyzeButtton.Visibility = Visibility.Collapsed;
                LastAnalyse.Text = string.Empty;
            }

            // Applied after the LicCalc branch, so FreeLicText and the analyze button show only
            // when LicCalc is true and the user may see licenses.
            if (!GTGlobals.UserRights.CanSeeLicenses)
            {
                FreeLicText.Visibility = Visibility.Collapsed;
                LicAnalyzeButtton.Visibility = Visibility.Collapsed;
            }

            // Overrides the rights-based LicPanel value set above, whatever the rights: exactly
            // one of LicPanel and LicPanelWithoutTooltip ends up visible.
            if (GTGlobals.SystemEnv.GetUsedBy == GTYesNo.Yes)
            {
                LicPanel.Visibility = Visibility.Visible;
                LicPanelWithoutTooltip.Visibility = Visibility.Collapsed;
            }
            else
            {
                LicPanel.Visibility = Visibility.Collapsed;
                LicPanelWithoutTooltip.Visibility = Visibility.Visible;
            }
            // Must be set before the filter is assigned, because setting Filter refreshes the view
            // and that calls FilterServer, which reads _model.
            _model = model;
            // The default view is the one WPF shares for this source collection, so the filter
            // applies wherever that view is used.
            var view = (CollectionView)CollectionViewSource.GetDefaultView(SrvView.ItemsSource);
            view.Filter = FilterServer;
            FetchData();
        }

        public void FetchData()
        {
            // Posted to the UI thread; does nothing if DataContext is not a
            // GTLicenseContextViewModel.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                (DataContext as GTLicenseContextViewModel)?.SetServerStatus();
            });

        }

        private void Borrow(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, true, new GTBorrowLicenses(_model)));
        }

        private bool FilterServer(object obj)
        {
            // Hides any item that is not a server, and hides every server while the project is
            // unavailable.
            if (!(obj is GTPtcLicServer server)) return false;
            _model.Prj.TryGetTarget(out GTCreoProject proj);
            if (proj == null) return false;
            string lics = proj.App.LicServers;
            // Case-insensitive match against the semicolon list: for LicServers "SrvA;srvB", a
            // server named "SRVB" gives "srvb", which is in ["srva","srvb"], so it is shown. A
            // null or empty list hides every server.
            return lics != null && !lics.IsEmpty() && proj.App.LicServers.ToLower().Split(';').Contains(server.Name.ToLower());
        }

        /// <summary>
        /// Checks every project license server in turn inside a progress dialog (the view model's
        /// Analyze); after each server's count the panels and its response time are set here.
        /// </summary>
        private void LicAnalyze(object sender, RoutedEventArgs e)
        {
            _model.Prj.TryGetTarget(out GTCreoProject prj);
            if (prj == null) return;
            // Leaves without opening a dialog when there is nothing to analyze.
            if (prj.App.LicServers.IsEmpty()) return;
            var licenses = DataContext as GTLicenseContextViewModel;

            Messenger.Default.Send(new GTOpenProgressDialogMessage(GTShowMessageConst.CreoLicAnalyze,
                GTLangUtil.GetTranslation("PTC_Lic_Analyze_Title"),
                GTLangUtil.GetTranslation("PTC_Lic_Analyze_Detail"),
                () => licenses?.Analyze(prj, _model, (svr, srvWatch) =>
                {
                    // The tooltip panel is shown only when used-by is Yes and at least one user
                    // was found; otherwise the panel without the tooltip is shown.
                    if (GTGlobals.SystemEnv.GetUsedBy == GTYesNo.Yes && _model.LicenseViewModel.HasAnyUsers())
                    {
                        LicPanel.Visibility = Visibility.Visible;
                        LicPanelWithoutTooltip.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        LicPanel.Visibility = Visibility.Collapsed;
                        LicPanelWithoutTooltip.Visibility = Visibility.Visible;
                    }

                    // The stopwatch arrives per server from Analyze and is stopped only after the
                    // panels are set, so the recorded time includes that step.
                    srvWatch.Stop();
                    // Response times are filled only when started with the
                    // gardenor:debug argument, and cleared otherwise.
                    bool arg = GTAbstractGlobals.CmdArgs.ContainsKey("gardenor:debug");
                    svr.ResponseTime = arg ? OptimalTimeFormat(srvWatch.Elapsed) : string.Empty;
                })));
        }

        /// <summary>
        /// Clears the selection on every change, so no grid cell stays selected.
        /// </summary>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (sender as DataGrid)?.UnselectAllCells();
        }

        /// <summary>
        /// Uses the Minutes component, not total minutes: 75.042 s gives "1 min 15.042 sec", 3.5 s
        /// gives "3.500 sec", and for 1 h 2 min only "2 min …" appears.
        /// </summary>
        private string OptimalTimeFormat(TimeSpan srvWatchElapsed)
        {
            return srvWatchElapsed.Minutes != 0 ? 
                $"{srvWatchElapsed.Minutes} min {srvWatchElapsed.Seconds}.{srvWatchElapsed.Milliseconds:D3} sec" 
                : $"{srvWatchElapsed.Seconds}.{srvWatchElapsed.Milliseconds:D3} sec";
        }

        /// <summary>
        /// Marks the preview event handled and raises a copy as a MouseWheel event on Scrolii, so
        /// the wheel scrolls that element rather than being used by the control under the pointer.
        /// </summary>
        private void SearchModeConfig_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = MouseWheelEvent,
                Source = e.Source
            };
            e.Handled = true;
            Scrolii?.RaiseEvent(eventArg);
        }
    }
}
