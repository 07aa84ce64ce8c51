/*
 * Shows a progress bar fed from two sources: the BackgroundWorker obtained from
 * GTProgressBarHandler and GTProgressMessage broadcasts. A worker start or a progress of -1 makes
 * the bar visible and indeterminate, any other progress shows that value, and worker completion
 * hides the bar and resets it to 0. Every update goes through the bar's Dispatcher at Send
 * priority, since DoWork runs on a background thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using System.ComponentModel;
using System.Windows.Threading;
using RENNELIO.Messages;

namespace RENNELIO.UI
{
    /// <summary>
    /// Interaktionslogik für GTStatusBar.xaml
    /// </summary>
    public partial class GTStatusBar : UserControl, IDisposable
    {
        readonly BackgroundWorker _worker;
        public GTStatusBar()
        {
            InitializeComponent();
            _worker = GTProgressBarHandler.GetInstance().GetWorker();
            _worker.DoWork += Worker_DoWork;
            _worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
            Messenger.Default.Register<GTProgressMessage>(this, SetProgress);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing the control also disposes the worker obtained from
                // GTProgressBarHandler.
                _worker.Dispose();
            }
        }

        private void SetProgress(GTProgressMessage obj)
        {
            // A progress of -1 switches the bar to indeterminate mode instead of showing a value.
            if (obj.Progress == -1)
                PgBar.Dispatcher.Invoke(new Action(() =>
                {
                    PgBar.IsIndeterminate = true;
                    PgBar.Visibility = Visibility.Visible;
                }), DispatcherPriority.Send);
            else
                PgBar.Dispatcher.Invoke(new Action(() =>
                {
                    PgBar.IsIndeterminate = false;
                    PgBar.Visibility = Visibility.Visible;
                    PgBar.Value = obj.Progress;
                }), DispatcherPriority.Send);
        }

        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            PgBar.Dispatcher.Invoke(new Action(() =>
            {
                PgBar.IsIndeterminate = true;
                PgBar.Visibility = Visibility.Visible;
            }), DispatcherPriority.Send);
        }

        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            PgBar.Dispatcher.Invoke(new Action(() =>
            {
                PgBar.IsIndeterminate = false;
                PgBar.Visibility = Visibility.Collapsed;
                PgBar.Value = 0;
            }), DispatcherPriority.Send);
        }
    }
}
