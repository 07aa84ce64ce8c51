/*
 * Code-behind of a WPF status bar that mirrors application state in the visibility of its
 * elements. It shows or hides elements named after app states and switches the error, warning and
 * success indicators from the view model's sync result lists. It drives a progress bar from
 * progress messages and a shared background worker, and toggles subscription and license markers.
 * Messages and collection events can arrive on any thread, so each handler moves its changes onto
 * the UI dispatcher. Dispose unhooks the worker and collection handlers and then disposes the
 * worker.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Shared.ViewModel.StatusBar;
using NLog;
using Shared;
using Shared.AppStatus;
using Shared.DB.Enums;
using Shared.Enums;
using Shared.Messages;
using Brushes = System.Windows.Media.Brushes;

namespace GARDENOR.Shared.UI
{
    /// <summary>
    ///     Interaction logic for GTStatusBar.xaml
    /// </summary>
    public partial class GTStatusBar: IDisposable
    {
        /// <summary>
        /// Both fields hold the DataContext cast to the status bar view model, or null when the
        /// DataContext is of another type.
        /// </summary>
        private readonly GTAbstractClientStatusBarViewModel _model;
        private readonly GTAbstractClientStatusBarViewModel _statusBarModelView;
        /// <summary>
        /// Taken from GTProgressBarHandler.GetInstance(); its DoWork and completion events show and
        /// hide the progress bar.
        /// </summary>
        private readonly BackgroundWorker _worker;

        public GTStatusBar()
        {
            InitializeComponent();

            Messenger.Default.Register<GTAppStatusChangedMessage>(this, OnChangedAppStatus);
            // Reads the DataContext after InitializeComponent has loaded the XAML. When it is not
            // the expected view model, the traffic lights are never hooked.
            _model = DataContext as GTAbstractClientStatusBarViewModel;
            _statusBarModelView = _model;
            if (_statusBarModelView != null)
            {
                _statusBarModelView.SyncResultHolder.ErrorList.CollectionChanged += SetTrafficLights;
                _statusBarModelView.SyncResultHolder.WarningList.CollectionChanged += SetTrafficLights;
                _statusBarModelView.SyncResultHolder.SuccessList.CollectionChanged += SetTrafficLights;
            }

            // Messages only report changes, so states that were already active before this control
            // existed are shown here once.
            foreach (var state in GTGlobals.AppStatus.GetAppStati())
            {
                ShowElement(state);
            }

            UpdateError.Visibility = GTGlobals.AppStatus.Contains(GTAppStates.UpdateFailed) ? Visibility.Visible : Visibility.Collapsed;
            _worker = GTProgressBarHandler.GetInstance().GetWorker();
            _worker.DoWork += Worker_DoWork;
            _worker.RunWorkerCompleted += Worker_RunWorkerCompleted;


            Messenger.Default.Register<GTProgressMessage>(this, SetProgress);
            Messenger.Default.Register<GTSyncFinishedMessage>(this, SyncFinished);
            Messenger.Default.Register<GTSubscriptionStatusChangedMessage>(this, SubscriptionStatusMightChanged);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing) return;
            _worker.DoWork -= Worker_DoWork;
            _worker.RunWorkerCompleted -= Worker_RunWorkerCompleted;
            if (_statusBarModelView != null)
            {
                _statusBarModelView.SyncResultHolder.ErrorList.CollectionChanged -= SetTrafficLights;
                _statusBarModelView.SyncResultHolder.WarningList.CollectionChanged -= SetTrafficLights;
                _statusBarModelView.SyncResultHolder.SuccessList.CollectionChanged -= SetTrafficLights;
            }
            _worker.Dispose();
        }

        /// <summary>
        /// Shows Perpetual unless the AdvancedExt status or the Education state is present, in
        /// which case Subscription is shown instead. CheckBeginInvokeOnUI runs the change at once
        /// on the UI thread and queues it otherwise.
        /// </summary>
        private void CheckSubscription()
        {
            DispatcherHelper.CheckBeginInvokeOnUI(
                () =>
                {
                    if (!GTGlobals.GardeNorStati.Contains(GTGardenorStatus.AdvancedExt) && !GTGlobals.AppStatus.Contains(GTAppStates.Education))
                    {
                        Perpetual.Visibility = Visibility.Visible;
                        Subscription.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        Subscription.Visibility = Visibility.Visible;
                        Perpetual.Visibility = Visibility.Collapsed;
                    }
                });
        }

        private void HideElement(GTAppStates state)
        {
            var obj = SearchForElement(state);
            if (obj != null) obj.Visibility = Visibility.Collapsed;
        }

        private void OnChangedAppStatus(GTAppStatusChangedMessage msg)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(()=> SetStati(msg));
        }

        /// <summary>
        /// The state's string attribute is the XAML element name. An unknown name gives null from
        /// FindName, and an element that is not a ContentControl makes the cast throw, which also
        /// returns null, so callers simply skip it.
        /// </summary>
        private ContentControl SearchForElement(GTAppStates state)
        {
            try
            {
                string elementSought = state.GetStringAttribute();
                object o = StatusBar.FindName(elementSought);
                return (ContentControl)o;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// A progress of -1 means the length is unknown and switches the bar to indeterminate;
        /// other values set the bar's value directly. Invoke with Send priority blocks the sender
        /// until the bar is updated.
        /// </summary>
        private void SetProgress(GTProgressMessage obj)
        {
            if(obj.Progress == -1)
                PgBar.Dispatcher?.Invoke(
                    new Action(
                        () =>
                        {
                            PgBar.IsIndeterminate = true;
                            PgBar.Visibility = Visibility.Visible;
                        }),
                    DispatcherPriority.Send);
            else
            PgBar.Dispatcher?.Invoke(
                new Action(
                    () =>
                    {
                        PgBar.IsIndeterminate = false;
                        PgBar.Visibility = Visibility.Visible;
                        PgBar.Value = obj.Progress;
                    }),
                DispatcherPriority.Send);
        }

        /// <summary>
        /// UpdateError is refreshed before the null check, so it follows the global status even for
        /// a message without AppStatus.
        /// </summary>
        private void SetStati(GTAppStatusChangedMessage msg)
        {
            UpdateError.Visibility = GTGlobals.AppStatus.Contains(GTAppStates.UpdateFailed) ? Visibility.Visible : Visibility.Collapsed;
            try
            {
                var appStatus = msg.AppStatus;
                if(appStatus == null) return;
                // The property name carries the state's numeric value, so "5" selects
                // (GTAppStates)5; a non-numeric name throws and is logged below.
                var state = int.Parse(msg.PropertyChangedEventArgs.PropertyName);
                var appState = (GTAppStates) state;

                // While a server-update alert is active it takes precedence, so the plain sync
                // alert stays hidden.
                if (appState == GTAppStates.Syncalert && appStatus.Contains(GTAppStates.SyncAlertServerUpdate))
                {
                    HideElement(appState);
                    return;
                }
                // When the server-update alert clears but the plain sync alert is still set, the
                // plain alert is shown again in its place.
                if (appState == GTAppStates.SyncAlertServerUpdate && !appStatus.Contains(appState) && appStatus.Contains(GTAppStates.Syncalert))
                {
                    HideElement(appState);
                    ShowElement(GTAppStates.Syncalert);
                    return;
                }

                if (appStatus.Contains(appState)) ShowElement(appState);
                else HideElement(appState);

                SubscriptionStatusMightChanged();
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }

        /// <summary>
        /// Recomputes every indicator from the current counts on each change to any of the three
        /// lists. No errors and no warnings show SyncOk and InfoMessage, and errors show SyncError
        /// and ErrorBlock. Warnings show SyncWarn, and WarnBlock appears only when there are no
        /// errors. With 0 errors and 2 warnings, SyncWarn and WarnBlock are visible.
        /// </summary>
        private void SetTrafficLights(object sender, NotifyCollectionChangedEventArgs e)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                if ((_model.SyncResultHolder.ErrorList.Count == 0) && (_model.SyncResultHolder.WarningList.Count == 0))
                {
                    SyncOk.Visibility = Visibility.Visible;
                    InfoMessage.Visibility = Visibility.Visible;
                }
                else
                {
                    InfoMessage.Visibility = Visibility.Collapsed;
                    SyncOk.Visibility = Visibility.Collapsed;
                }
                // Every error and warning element is hidden first, so elements from an earlier
                // result do not stay visible.
                SyncError.Visibility    = Visibility.Collapsed;
                ErrorBlock.Visibility   = Visibility.Collapsed;
                SyncWarn.Visibility     = Visibility.Collapsed;
                WarnBlock.Visibility    = Visibility.Collapsed;

                if (_model.SyncResultHolder.ErrorList.Count != 0)
                {
                    SyncError.Visibility    = Visibility.Visible;
                    ErrorBlock.Visibility   = Visibility.Visible;
                }
                if (_model.SyncResultHolder.WarningList.Count != 0)
                    SyncWarn.Visibility = Visibility.Visible;
                if ((_model.SyncResultHolder.ErrorList.Count == 0)   &&
                    (_model.SyncResultHolder.WarningList.Count != 0))
                    WarnBlock.Visibility = Visibility.Visible;
            });
        }

        /// <summary>
        /// Each show also refreshes the subscription markers; hiding does not.
        /// </summary>
        private void ShowElement(GTAppStates state)
        {
            var obj = SearchForElement(state);
            if (obj != null) obj.Visibility = Visibility.Visible;
            CheckSubscription();
        }

        private void SubscriptionStatusMightChanged(GTSubscriptionStatusChangedMessage obj)
        {
            SubscriptionStatusMightChanged();
            CheckSubscription();
        }

        /// <summary>
        /// FullVersion and FullVersionFailed are switched only when the AdvancedExt status and the
        /// FullVersion state are both present, and HasAdvExtLic then picks which one shows. In
        /// every other case both keep their current visibility.
        /// </summary>
        private void SubscriptionStatusMightChanged()
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                if(!GTGlobals.HasAdvExtLic && GTGlobals.GardeNorStati.Contains(GTGardenorStatus.AdvancedExt) && GTGlobals.AppStatus.Contains(GTAppStates.FullVersion))
                {
                    FullVersion.Visibility = Visibility.Collapsed;
                    FullVersionFailed.Visibility = Visibility.Visible;
                }
                else if(GTGlobals.HasAdvExtLic && GTGlobals.GardeNorStati.Contains(GTGardenorStatus.AdvancedExt) && GTGlobals.AppStatus.Contains(GTAppStates.FullVersion))
                {
                    FullVersionFailed.Visibility = Visibility.Collapsed;
                    FullVersion.Visibility = Visibility.Visible;
                }
            });
        }

        /// <summary>
        /// Reuses the completion handler to hide and reset the bar; the handler reads neither
        /// argument, so passing nulls works.
        /// </summary>
        private void SyncFinished(GTSyncFinishedMessage obj)
        {
            Worker_RunWorkerCompleted(null, null);
        }

        /// <summary>
        /// Runs on the worker's thread, so the bar is changed through its dispatcher, and Invoke
        /// holds the worker until the bar is visible.
        /// </summary>
        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            PgBar.Dispatcher?.Invoke(
                new Action(
                    () =>
                    {
                        PgBar.IsIndeterminate = true;
                        PgBar.Visibility = Visibility.Visible;
                    }),
                DispatcherPriority.Send);
        }

        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                PgBar.Dispatcher?.Invoke(
                new Action(
                    () =>
                    {
                        PgBar.IsIndeterminate = false;
                        // Hidden rather than Collapsed keeps the bar's space in the layout, so the
                        // rest of the status bar does not shift.
                        PgBar.Visibility = Visibility.Hidden;
                        PgBar.Value = 0;
                    }),
                DispatcherPriority.Send);
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
            }

        }
    }
}
