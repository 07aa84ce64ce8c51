/*
 * Receives the named-pipe calls on the host side and turns each into an MvvmLight message for the
 * rest of the app, logging each command. Project names are sanitized before being forwarded, and
 * the validate command also republishes the current database selection before minimizing the
 * window.
 */
using System;
using System.Threading;
using System.Windows;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.Messages;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Shared.Util;
using NLog;
using Shared.AppStatus;
using Path = System.IO.Path;
using Shared;
using Shared.Messages;

namespace GARDENOR.Comm
{
    public class GTServiceContract : IGTService
    {
        public void StartProject(string name)
        {
            // Replaces each invalid filename character with '_', e.g. "a/b:c" becomes "a_b_c" on
            // Windows; a null name throws here at the first Replace.
            name = Secure(name);
            Logger.Info("Received command: Start project {0}", name);
            Messenger.Default.Send(new GTStartProjectMessage(name));
        }

        public void BringToForeGround()
        {
            Logger.Info("Received command: Show Window");
            Messenger.Default.Send(new GTWindowStateMessage());
        }

        public void InvokeStartValidateProjects()
        {
            Logger.Info("Received command: Validate Projects");
            // Runs on the calling thread and sleeps at least 300 ms before the minimize message is
            // posted to the UI thread.
            SendDatabaseSelected();
            DispatcherHelper.CheckBeginInvokeOnUI(() => Messenger.Default.Send(new GTWindowStateMessage(WindowState.Minimized)));
        }

        public bool AreYouThere()
        {
            // Reaching this method at all is the answer; the caller maps any failure to false.
            return true;
        }

        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Fetched once per type rather than per call.
        /// </summary>
        private static readonly char[] InvalidFileNameChars = Path.GetInvalidFileNameChars();

        private static string Secure(string name)
        {
            var n = name;
            foreach (var c in InvalidFileNameChars)
            {
                n = n.Replace(c, '_');
            }

            return n;
        }

        private static void SendDatabaseSelected()
        {
            try
            {
                Thread.Sleep(300);
                // Splits the database path into directory and file name, e.g. "C:\db\a.gdb" gives
                // "C:\db" and "a.gdb"; any exception falls through to the single retry below.
                Messenger.Default.Send(new GTDbSelectedMessage(System.IO.Path.GetDirectoryName(GTDataBase.GetInstance().DatabasePath),
                    System.IO.Path.GetFileName(GTDataBase.GetInstance().DatabasePath), 0));
            }
            catch
            {
                // Retry try it in 300ms
                try
                {
                    // A single retry after 300 ms; if it also fails, give up.
                    Thread.Sleep(300);
                    Messenger.Default.Send(new GTDbSelectedMessage(System.IO.Path.GetDirectoryName(GTDataBase.GetInstance().DatabasePath),
                        System.IO.Path.GetFileName(GTDataBase.GetInstance().DatabasePath), 0));
                }
                catch
                {
                    // Give up
                }
            }
        }
    }
}
