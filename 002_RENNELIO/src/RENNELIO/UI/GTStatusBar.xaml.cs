/*
 * Shows background activity in a progress bar driven from two sources. The BackgroundWorker from
 * GTProgressBarHandler makes the bar indeterminate while it runs, then hides and resets it when
 * done. GTProgressMessage broadcasts either set a value or switch the bar to indeterminate. All
 * bar updates go through the bar's Dispatcher, because DoWork runs on a worker thread and messages
 * may be sent from one.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using RENNELIO.Messages;

namespace RENNELIO.UI
{
    /// <summary>
    /// Interaktionslogik für GTStatusBar.xaml
    /// </summary>
    public partial class GTStatusBar : UserControl, IDisposable
    {
        public GTStatusBar()
        {
            InitializeComponent();

            // The worker is obtained from GTProgressBarHandler rather than created here; these
            // handlers only hook into its events.
            _worker = GTProgressBarHandler.GetInstance().GetWorker();
            _worker.DoWork += Worker_DoWork;
            _worker.RunWorkerCompleted += Worker_RunWorkerCompleted;

            Messenger.Default.Register<GTProgressMessage>(this, SetProgress);
        }

        private readonly BackgroundWorker _worker;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _worker.Dispose();
            }
        }

        private void SetProgress(GTProgressMessage obj)
        {
            // -1 means the progress is unknown; any other number goes straight into Value, e.g. 40
            // puts the bar at 40 on its scale.
            if (obj.Progress == -1)
            {
                PgBar.Dispatcher.Invoke(delegate
                {
                    PgBar.IsIndeterminate = true;
                    PgBar.Visibility = Visibility.Visible;
                });
            }
            else
            {
                PgBar.Dispatcher.Invoke(delegate
                {
                    PgBar.IsIndeterminate = false;
                    PgBar.Visibility = Visibility.Visible;
                    PgBar.Value = obj.Progress;
                });
            }
        }

        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            PgBar.Dispatcher.Invoke(delegate
            {
                PgBar.IsIndeterminate = true;
                PgBar.Visibility = Visibility.Visible;
            });
        }

        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            PgBar.Dispatcher.Invoke(delegate
            {
                PgBar.IsIndeterminate = false;
                // Hidden keeps the bar's layout space while it is not shown.
                PgBar.Visibility = Visibility.Hidden;
                PgBar.Value = 0.0;
            });
        }
    }
}
