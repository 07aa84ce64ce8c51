using MahApps.Metro.Controls.Dialogs;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using GalaSoft.MvvmLight.Messaging;
using Shared.Messages;

namespace GARDENOR.Shared.DApp.Creo.UI.Starter
{
    /// <summary>
    /// Interaction logic for GTSaveRestoreUserConfig.xaml
    /// </summary>
    public partial class GTSaveRestoreUserConfig : UserControl
    {
        private readonly GTCreoInfoViewModel _model;
        private readonly string _userCui;
        private readonly string _userCuiBak;

        public GTSaveRestoreUserConfig(GTCreoInfoViewModel model) : base()
        {
            InitializeComponent();
            _model = model;
            DataContext = model;
            _userCui = model.UserUi;
            // The backup sits next to the configuration with ".old" appended, for example "x.ui"
            // becomes "x.ui.old".
            _userCuiBak = model.UserUi + ".old";
            SetButtonVisibility();
        }

        /// <summary>
        /// After a backup, offers to delete the original. Button visibility is refreshed whatever
        /// the answer.
        /// </summary>
        private void DoAskDelete()
        {
            Messenger.Default.Send(new GTAskUserMessage("Dialog_Delete_User_Ui", "Dialog_Delete_User_Ui_Ask",
                null, _userCui, MessageDialogStyle.AffirmativeAndNegative,
                ret =>
                {
                    if (ret == MessageDialogResult.Affirmative)
                        File.Delete(_userCui);
                    SetButtonVisibility();
                }, GTAskUserMessage.YesNoDialogSettings));
        }

        private void DoAskDeleteBackup()
        {
            Messenger.Default.Send(new GTAskUserMessage("Dialog_Delete_User_Ui_Bak", "Dialog_Delete_User_Ui_Bak_Ask",
                null, _userCui, MessageDialogStyle.AffirmativeAndNegative,
                ret =>
                {
                    if (ret == MessageDialogResult.Affirmative)
                        File.Delete(_userCuiBak);
                    SetButtonVisibility();
                }, GTAskUserMessage.YesNoDialogSettings));
        }

        /// <summary>
        /// An existing backup is overwritten only after the user agrees, and only then is deletion
        /// offered. Without a backup, it copies straight away.
        /// </summary>
        private void DoBackup(object sender, RoutedEventArgs e)
        {
            if (File.Exists(_userCuiBak))
            {
                Messenger.Default.Send(new GTAskUserMessage("Dialog_Ui_Backup_Exists", "Dialog_Overwrite_Ui_Backup",
                        MessageDialogStyle.AffirmativeAndNegative,
                        ret =>
                        {
                            if (ret != MessageDialogResult.Affirmative)
                                return;
                            File.Copy(_userCui, _userCuiBak, true);
                            DoAskDelete();
                        }, GTAskUserMessage.YesNoDialogSettings));
                return;
            }

            File.Copy(_userCui, _userCuiBak, true);
            DoAskDelete();
        }

        /// <summary>
        /// Asks before replacing an existing configuration with the backup. If there is none, it
        /// copies directly.
        /// </summary>
        private void DoRestore(object sender, RoutedEventArgs e)
        {
            if (File.Exists(_userCui))
                Messenger.Default.Send(new GTAskUserMessage("Dialog_User_Ui_Exsists", "Dialog_User_Ui_Overwrite_With_Backup",
                    MessageDialogStyle.AffirmativeAndNegative,
                    ret =>
                    {
                        if (ret == MessageDialogResult.Affirmative)
                           File.Copy(_userCuiBak, _userCui, true);
                    }, GTAskUserMessage.YesNoDialogSettings));
            else
                File.Copy(_userCuiBak, _userCui, true);
            DoAskDeleteBackup();
            SetButtonVisibility();
        }

        /// <summary>
        /// The handler ignores its arguments, so passing nulls is fine.
        /// </summary>
        private void OpenFolder(object sender, RoutedEventArgs e)
        {
            UIElement_OnMouseDown(null, null);
        }

        /// <summary>
        /// Reads the file system on each call, so it must follow every copy or delete. Backup shows
        /// only when the configuration exists, and Restore only when the backup exists.
        /// </summary>
        private void SetButtonVisibility()
        {
            Restore.Visibility = File.Exists(_userCuiBak) ? Visibility.Visible : Visibility.Collapsed;
            RestoreTxt.Visibility = File.Exists(_userCuiBak) ? Visibility.Visible : Visibility.Collapsed;
            Backup.Visibility = File.Exists(_userCui) ? Visibility.Visible : Visibility.Collapsed;
            BackupTxt.Visibility = File.Exists(_userCui) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Any failure to open the folder, such as a missing path, shows a message instead.
        /// </summary>
        private void UIElement_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Process.Start(_model.UserUiDestination);
            }
            catch
            {
                Messenger.Default.Send(new GTAskUserMessage("Folder_not_found", "Can_not_find_folder",
                    null, _model.UserUiDestination, MessageDialogStyle.Affirmative));
            }
        }
    }
}
