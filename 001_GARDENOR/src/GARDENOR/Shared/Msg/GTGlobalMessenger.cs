/*
 * Shows alert files from the root information directory to non-admin users, and counts them. A
 * file counts as an alert when its name starts with "alert" in any letter case.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NLog;
using Shared;
using Shared.AppStatus;
using Shared.Messages;
using Shared.Util;

namespace GARDENOR.Shared.Msg
{
    /// <summary>
    /// Shows alert files from the root information directory: the unread ones after a sync, all of
    /// them when forced.
    /// </summary>
    public class GTGlobalMessenger : GTAbstractUserMessenger
    {
        // ReSharper disable once InconsistentNaming
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public GTGlobalMessenger() : base("Global", true, true)
        {
        }

        protected override void DoCheckNewMessages()
        {
            DoShowMsgs(false);
        }

        protected override void ForceShowMsg()
        {
            DoShowMsgs(true);
        }

        /// <summary>
        /// Adds to the totals already in the request, so several messengers can sum into one
        /// message. With 3 alert files of which 1 is read, Count grows by 3 and UnreadCount by 2.
        /// If a read check throws, Count has already been added and UnreadCount stays as it was.
        /// </summary>
        public override void CountUnreadMessages(GTRequestAlertMessageCount msg)
        {
            var files = GetFiles();
            msg.Count += files.Count;
            try
            {
                msg.UnreadCount += files.Count(file => !GetReadStatus(file));
            }
            catch
            {
                // Most probably access denied
            }
        }

        private void DoShowMsgs(bool force)
        {
            try
            {
                // Admins get no alerts here, whether the show is forced or not.
                if (GTGlobals.AppStatus.Contains(GTAppStates.Admin))
                    return;
                var files = GetFiles();
                // Only a forced show tells the user there is nothing; an unforced check with no
                // files ends silently.
                if (force && files.Count == 0)
                {
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new GTAskUserMessage("Msg_NoMessageFromAdminTitle", "Msg_NoMessageFromAdmin",
                        MahApps.Metro.Controls.Dialogs.MessageDialogStyle.Affirmative,
                        GTAskUserMessage.OkCancelDialogSettings));
                    return;
                }
                foreach (var file in files.Where(file => force || !GetReadStatus(file)))
                {
                    Logger.Info("Showing Message {0}", file);
                    ShowMessage(file);
                }
            }
            catch
            {
                // Any failure ends the loop. A forced show then reports no messages, even if some
                // files were already opened, and an unforced one stays silent.
                if (force)
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new GTAskUserMessage("Msg_NoMessageFromAdminTitle", "Msg_NoMessageFromAdmin",
                        MahApps.Metro.Controls.Dialogs.MessageDialogStyle.Affirmative,
                        GTAskUserMessage.OkCancelDialogSettings));

            }
        }

        private static List<string> GetFiles()
        {
            List<string> filesList;
            try
            {
                filesList = Directory.GetFiles(GTAppUtil.GetRootInformationDir()).Where(x => Path.GetFileName(x).StartsWith("alert", System.StringComparison.OrdinalIgnoreCase)).ToList();
            }
            catch
            {
                // A missing or unreadable directory yields an empty list, which a forced show
                // reports as no messages.
                filesList = new List<string>(0);
            }

            return filesList;
        }
    }
}
