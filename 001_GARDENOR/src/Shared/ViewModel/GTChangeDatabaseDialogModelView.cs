/*
 * View model for the database selection dialog. FetchData fills the folder and the list of found
 * databases. SetMessage must store the message that opened the dialog before the close command
 * runs. Both commands report their result through the default messenger.
 */
using System.Collections.Generic;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Shared.Messages;
using Shared.Util;

namespace Shared.ViewModel
{
    public class GTChangeDatabaseDialogModelView : GTBindableBaseNoValidation
    {
        public string DbDir;
        public List<string> Dbs;
        private GTChangeDatabaseMessage _openMessage;
        private string _selectedDb;
        private RelayCommand _sendChangeDbCommand;
        private RelayCommand _sendCloseCommand;

        public string SelectedDb
        {
            get => _selectedDb;
            set => SetProperty(ref _selectedDb, value);
        }

        /// <summary>
        /// Created on first access, then the same instance is reused.
        /// </summary>
        public RelayCommand SendChangeDbCommand => _sendChangeDbCommand ?? (_sendChangeDbCommand = new RelayCommand(SendDbChangedMessage));

        public RelayCommand SendCloseCommand => _sendCloseCommand ?? (_sendCloseCommand = new RelayCommand(SendCloseMessage));

        internal void FetchData()
        {
            // Reads the folder into a public field, which raises no change notification, unlike
            // SelectedDb.
            DbDir = GTAppUtil.GetDatabaseFolder(null, false);
            Dbs = GTDataBaseUtil.SearchForDBs();
        }

        internal void SetMessage(GTChangeDatabaseMessage message)
        {
            _openMessage = message;
        }

        private void SendCloseMessage()
        {
            // Throws if SetMessage was never called, because `_openMessage` is still null here.
            if (_openMessage.ShutdownOnCancel)
            {
                Messenger.Default.Send(new GTShutdownMessage());
            }
            else
            {
                Messenger.Default.Send(new GTChangeDatabaseMessage(false, true));
            }
        }

        private void SendDbChangedMessage()
        {
            // This message is sent first, and the chosen folder and database name follow in a
            // second message; SelectedDb may still be null if nothing was picked.
            Messenger.Default.Send(new GTChangeDatabaseMessage(false, true));
            Messenger.Default.Send(new GTDbSelectedMessage(DbDir, SelectedDb));
        }
    }
}
