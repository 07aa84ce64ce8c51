/*
 * Dialog helpers shared by project admin view models. OpenFileDialog and OpenFolderDialog wrap the
 * Windows API Code Pack dialog and return null on cancel. OpenFileDialogForImg lets the user pick
 * an image, makes sure a copy ends up in the project image folder and returns its name relative to
 * that folder, or an empty string on cancel or failure.
 */
using Microsoft.WindowsAPICodePack.Dialogs;
using GalaSoft.MvvmLight.Command;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using Shared.Enums.SUT;
using MahApps.Metro.Controls.Dialogs;
using Shared.AppStatus;
using Shared.DB.DTO;
using Shared.Messages;
using Shared.Util;
using System;
using System.IO;
using System.Windows;
using Shared.i18n;
using Shared.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Input;

namespace GARDENOR.Shared.ViewModel
{
  public abstract class GTGenericProjectAdminViewModel : GTBindableBase
  {
    protected ICommand TxTBoxButtonCmdWithParameter;
    #region Helper Functions

    protected static string OpenFileDialog(string rootDir)
    {
      var fileDialog = new CommonOpenFileDialog { InitialDirectory = rootDir, IsFolderPicker = false, Multiselect = false };
      return fileDialog.ShowDialog() == CommonFileDialogResult.Ok ? fileDialog.FileName : null;
    }

    protected static string OpenFileDialogForImg()
    {
      // The sync-server record with id 1 decides which image folder is used.
      GTSyncServerDto dto = GTDataBase.GetInstance().GetSyncServer(1);

      string rootDir = GTAppUtil.GetProjectsImageFolder();
      // The sync-server path is used when the record exists, has a path, is active and AppStatus
      // does not contain both Local and Network.
      if (dto != null && dto.TxtPath != null && dto.Active == GTYesNo.Yes && (!GTGlobals.AppStatus.Contains(GTAppStates.Local) || !GTGlobals.AppStatus.Contains(GTAppStates.Network)))
      {
        rootDir = GTAppUtil.GetProjectsImageFolder(dto.TxtPath, true);
      }

      // A missing folder is created; if that fails the user is told and an empty string is
      // returned, the same result as a cancelled dialog.
      if (!GTFileUtil.DirectoryExists(rootDir))
      {
        try
        {
          Directory.CreateDirectory(rootDir);
        }
        catch
        {
          MessageBox.Show("Can not create folder " + rootDir + ". Please check permissions.");
          return string.Empty;
        }
      }

      var initFileDialog = new Microsoft.Win32.OpenFileDialog { InitialDirectory = rootDir, Filter = "Image files (*.jpg, *.png) | *.jpg; *.png" };
      if (initFileDialog.ShowDialog() != true)
        return string.Empty;

      string chosenFile = initFileDialog.FileName;
      string chosenDir = Path.GetFullPath(Directory.GetParent(chosenFile).FullName);
      string targetDir = Path.GetFullPath(rootDir);
      // A file picked directly from rootDir is not copied: for rootDir "C:\img" and "C:\img\a.png"
      // the result is "a.png". Files in subfolders do not match, because only the parent folder is
      // compared.
      if (string.Equals(chosenDir, targetDir, StringComparison.OrdinalIgnoreCase))
        return chosenFile.Substring(rootDir.Length + 1);

      string destFileName = Path.Combine(rootDir, Path.GetFileName(chosenFile));
      // The overwrite question is sent through Messenger, and the copy happens only in its
      // callback on an affirmative answer; this method does not wait and returns the file name
      // either way.
      if (File.Exists(destFileName))
      {
        Messenger.Default.Send(new GTAskUserMessage("Dialog_File_Already_Exists", "Dialog_File_Already_Exists_Overwrite",
          MessageDialogStyle.AffirmativeAndNegative, ret =>
          {
            if (ret != MessageDialogResult.Affirmative)
              return;
            File.Copy(chosenFile, destFileName, true);
          }, GTAskUserMessage.YesNoDialogSettings));
      }
      else
      {
        File.Copy(chosenFile, destFileName, true);
      }

      // In sync mode the file is also written into the local image folder, overwriting any
      // existing copy other than the chosen file itself.
      if (GTGlobals.AppStatus.Contains(GTAppStates.SyncMode))
      {
        string localFile = Path.Combine(GTAppUtil.GetProjectsImageFolder(), Path.GetFileName(chosenFile));
        if (!string.Equals(Path.GetFullPath(localFile), Path.GetFullPath(chosenFile), StringComparison.OrdinalIgnoreCase))
          File.Copy(chosenFile, localFile, true);
      }

      // Only the file name is returned, which is its path relative to rootDir after the copy.
      return Path.GetFileName(chosenFile);
    }

    protected static string OpenFolderDialog(string rootDir, bool folderNameOnly = true)
    {
      var folderDialog = new CommonOpenFileDialog { InitialDirectory = rootDir, IsFolderPicker = true, Multiselect = false };
      // With folderNameOnly true, the default, only the last path segment is returned: "C:\proj\A"
      // gives "A"; false returns the full path.
      return folderDialog.ShowDialog() == CommonFileDialogResult.Ok ?
        folderNameOnly ? Path.GetFileName(folderDialog.FileName) : folderDialog.FileName : null;
    }
    #endregion
  }
}
