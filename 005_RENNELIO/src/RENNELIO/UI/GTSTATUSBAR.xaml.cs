/*
 * Shows work progress in a status bar progress control. It listens both to the shared
 * BackgroundWorker from GTProgressBarHandler and to GTProgressMessage broadcasts. Every update is
 * marshalled onto the control's dispatcher, because worker events and messages can arrive on other
 * threads.
 */
using System;
using System.ComponentModel;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using RENNELIO.Messages;

namespace RENNELIO.UI
{
    public partial class GTStatusBar : IDisposable
    {
        private readonly BackgroundWorker _worker;

        public GTStatusBar()
        {
            InitializeComponent();

            // The worker is shared through GTProgressBarHandler, so Dispose below also disposes it
            // for every other user of that instance.
            _worker = GTProgressBarHandler.GetInstance().GetWorker();
            _worker.DoWork += Worker_DoWork;
            _worker.RunWorkerCompleted += Worker_RunWorkerCompleted;

            Messenger.Default.Register<GTProgressMessage>(this, SetProgress);
        }

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
                return;
            _worker.Dispose();
        }

        #endregion //IDisposable

        private void SetProgress(GTProgressMessage obj)
        {
            // A progress of -1 means the amount of work is unknown: the bar spins without showing
            // a value. Any other number is written directly to Value.
            if (obj.Progress == -1)
                PgBar.Dispatcher.Invoke(() =>
                {
                    PgBar.IsIndeterminate = true;
                    PgBar.Visibility = Visibility.Visible;
                });
            else
                PgBar.Dispatcher.Invoke(() =>
                {
                    PgBar.IsIndeterminate = false;
                    PgBar.Visibility = Visibility.Visible;
                    // Invoke blocks the sender until the UI has applied the update.
                    PgBar.Value = obj.Progress;
                });
        }

        /// <summary>
        /// DoWork runs on a pool thread, so the control can only be touched through its dispatcher.
        /// </summary>
        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            PgBar.Dispatcher.Invoke(() =>
            {
                PgBar.IsIndeterminate = true;
                PgBar.Visibility = Visibility.Visible;
            });
        }

        /// <summary>
        /// Resetting Value to 0 while hiding the bar keeps the next run from starting with a stale
        /// fill.
        /// </summary>
        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            PgBar.Dispatcher.Invoke(() =>
            {
                PgBar.IsIndeterminate = false;
                PgBar.Visibility = Visibility.Hidden;
                PgBar.Value = 0;
            });
        }
    }
}
