/*
 * Backs up and restores a user UI file whose path is model.UserUi; the backup is the same path
 * with ".old" added. Backup and Restore call static methods on GTCreoInfoViewModel and pass
 * SetButtonVisibility as the callback, so the buttons follow the files on disk afterwards. Opening
 * the folder starts UserUiDestination through the shell and shows a message if that throws.
 */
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
            // For example, "user.ui" gives "user.ui.old"; here it is only used to decide whether
            // Restore is shown.
            _userCuiBak = model.UserUi + ".old";
            SetButtonVisibility();
        }

        private void DoBackup(object sender, RoutedEventArgs e)
        {
            GTCreoInfoViewModel.BackupUserUi(_userCui, SetButtonVisibility);
        }

        private void DoRestore(object sender, RoutedEventArgs e)
        {
            GTCreoInfoViewModel.RestoreUserUi(_userCui, SetButtonVisibility);
        }

        private void OpenFolder(object sender, RoutedEventArgs e)
        {
            // Passes nulls because the handler reads neither argument.
            UIElement_OnMouseDown(null, null);
        }

        private void SetButtonVisibility()
        {
            // Re-checks the disk on every call: Restore shows only when the backup exists, and
            // Backup only when the config file exists.
            Restore.Visibility = File.Exists(_userCuiBak) ? Visibility.Visible : Visibility.Collapsed;
            RestoreTxt.Visibility = File.Exists(_userCuiBak) ? Visibility.Visible : Visibility.Collapsed;
            Backup.Visibility = File.Exists(_userCui) ? Visibility.Visible : Visibility.Collapsed;
            BackupTxt.Visibility = File.Exists(_userCui) ? Visibility.Visible : Visibility.Collapsed;
        }

        private void UIElement_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Any exception from opening the destination is caught, and the user gets a
                // message naming the path.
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
