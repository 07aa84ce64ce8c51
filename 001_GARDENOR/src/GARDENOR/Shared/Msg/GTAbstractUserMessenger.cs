/*
 * Base for sources of admin messages that are shown to the user as files. Subclasses find the
 * files and call ShowMessage. The base opens each file with the shell and shows a one-time intro
 * dialog per round. It records read status in the configuration under the messenger's name, the
 * file path, the file's length and its last write time. CheckNewMessages and ShowAlertMessages
 * start a round by clearing the intro flag.
 */
using System.IO;
using NLog;
using Shared;
using Shared.AppStatus;
using Shared.Messages;
using Shared.Util;

namespace GARDENOR.Shared.Msg
{
    public abstract class GTAbstractUserMessenger
    {
        private readonly bool _isAlert;
        private readonly bool _isGlobal;
        private readonly string _name;
        private bool _infoWasShown;
        
        // ReSharper disable once InconsistentNaming
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        protected GTAbstractUserMessenger(string name, bool isGlobal, bool isAlert)
        {
            _isGlobal = isGlobal;
            _isAlert = isAlert;
            // The prefix depends on whether Admin is set when the messenger is built; a later
            // change of mode does not rename it.
            _name = GTGlobals.AppStatus.Contains(GTAppStates.Admin) ? "Admin" + name : "User" + name;
        }

        public abstract void CountUnreadMessages(GTRequestAlertMessageCount msg);

        protected abstract void DoCheckNewMessages();

        protected abstract void ForceShowMsg();

        protected bool GetReadStatus(string messagePath)
        {
            // FileInfo.Length throws when the file is gone, so this method throws as well, and its
            // callers wrap it in try/catch.
            var file = new FileInfo(messagePath);
            return GTGlobals.GardenorConfig.WasMessageRead(_name, messagePath, file.Length, file.LastWriteTimeUtc);
        }

        protected void SetReadStatus(string messagePath)
        {
            var file = new FileInfo(messagePath);
            GTGlobals.GardenorConfig.MessageRead(_name, messagePath, file.Length, file.LastWriteTimeUtc);
        }

        protected void ShowMessage(string file)
        {
            if (!_infoWasShown)
            {
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new GTAskUserMessage("Msg_MessagesFromAdminTitle", "Msg_MessagesFromAdmin",
                    MahApps.Metro.Controls.Dialogs.MessageDialogStyle.Affirmative,
                    GTAskUserMessage.OkCancelDialogSettings));
                _infoWasShown = true;
            }

            try
            {
                System.Diagnostics.Process.Start(file);
                // The file is marked read only after the launch succeeded; a failed launch is
                // logged and the file stays unread.
                SetReadStatus(file);
            }
            catch (System.Exception ex)
            {
                Logger.Info("Help not found {0}", file);
                Logger.Debug(ex);
            }
        }

        public void CheckNewMessages()
        {
            _infoWasShown = false;
            DoCheckNewMessages();
        }

        public void ShowAlertMessages(bool globalOnly)
        {
            _infoWasShown = false;
            // Only messengers built as both alert and global force their messages here; the
            // argument does not change that.
            if (_isAlert && _isGlobal)
                ForceShowMsg();
        }
    }
}
