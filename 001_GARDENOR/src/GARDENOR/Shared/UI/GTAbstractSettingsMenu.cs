/*
 * Offers settings-page handlers that derived controls can wire to buttons: one copies the app's
 * folder on the sync destination into a sibling folder with a "_local" suffix, one enters
 * construction mode and one asks the app to shut down. The copy reads the sync destination from
 * GetSystemEnv(1) and the current database file name from GTDataBase. It then either warns that
 * the copy already exists, or opens a progress dialog whose action copies directories, then files,
 * then adjusts the copied database. Warnings, progress and shutdown all go out through the
 * MvvmLight default messenger.
 */
using System;
using System.IO;
using System.Windows;
using MahApps.Metro.Controls.Dialogs;
using Shared.AppStatus;
using Shared.Const;
using Shared.i18n;
using Shared.Messages;
using Shared.Util;
using Shared.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.GARDENORMig;
using GARDENOR.Shared.Messages;
using Shared;

namespace GARDENOR.Shared.UI
{
   public abstract class GTAbstractSettingsMenu : System.Windows.Controls.UserControl
   {
      /// <summary>
      /// Has the RoutedEventHandler signature so markup can bind it; sender and e are not read.
      /// </summary>
      protected void CreateLocalCopy(object sender, RoutedEventArgs e)
      {
         // CheckBeginInvokeOnUI runs the lambda at once when already on the UI thread and
         // otherwise queues it there, so the method can return before any path is computed.
         DispatcherHelper.CheckBeginInvokeOnUI(new Action(() =>
         {
            string sharedDrive = GTDataBase.GetInstance().GetSystemEnv(1).SyncDestinationResolved;
            string currentSolution = GTAppUtil.GetAppSystem();
            string sourceFolder = Path.Combine(sharedDrive, currentSolution);
            // For example, a sync destination of S:\Sync and app system Plant give source
            // S:\Sync\Plant and destination S:\Sync\Plant_local.
            string destinationFolder = Path.Combine(sharedDrive, currentSolution + "_local");
            // newDb is where the current database file lands inside the copy, under
            // configuration\database; a null DatabasePath makes GetFileName return null, and the
            // throw stops the handler before any folder is created.
            string newDb = Path.Combine(destinationFolder, "configuration", "database", Path.GetFileName(GTDataBase.GetInstance().DatabasePath) ?? throw new InvalidOperationException());

            // An existing destination is never merged into: the user only gets a translated hint
            // to rename or delete it, and nothing is copied.
            if (GTFileUtil.DirectoryExists(destinationFolder))
            {
               Messenger.Default.Send(new GTAskUserMessage("Local_Copy_already_exists",
                                                           "Please_rename_or_delete_local_copy",
                                                           MessageDialogStyle.Affirmative,
                                                           GTAskUserMessage.OkCancelDialogSettings));
            }

            else
            {
               // The copy is passed to the progress dialog as its action; the CreateLocalCopy key
               // ties the later progress and close messages to this dialog.
               Messenger.Default.Send(
                                      new GTOpenProgressDialogMessage(GTShowMessageConst.CreateLocalCopy, GTLangUtil.GetTranslation("Creating_local_copy"), GTLangUtil.GetTranslation("Starting_creating_local_copy"), () =>
                                      {
                                                                                                                                                                                                                                      // Creating the root first covers a source without
                                                                                                                                                                                                                                      // subfolders.
                                                                                                                                                                                                                                      Directory.CreateDirectory(destinationFolder);

                                                                                                                                                                                                                      // All subfolders are created before any file is
                                                                                                                                                                                                                      // copied, so each File.Copy below finds its target
                                                                                                                                                                                                                      // folder; target paths come from swapping the source
                                                                                                                                                                                                                      // prefix for the destination prefix.
                                                                                                                                                                                                                      foreach (string dirPath in Directory.GetDirectories(sourceFolder, "*", SearchOption.AllDirectories))
                                                                                                                                                                                                                      {
                                                                                                                                                                                                                         Messenger.Default.Send(new GTShowProgressDialogMessage(GTShowMessageConst.CreateLocalCopy,
                                                                                                                                                                                                            GTLangUtil.GetTranslation("Creating_directory", destinationFolder)));

                                                                                                                                                                                                                         Directory.CreateDirectory(dirPath.Replace(sourceFolder, destinationFolder));
                                                                                                                                                                                                                      }

                                                                                                                                                                                                                      foreach (string newPath in Directory.GetFiles(sourceFolder, "*.*", SearchOption.AllDirectories))
                                                                                                                                                                                                                      {
                                                                                                                                                                                                                         Messenger.Default.Send(new GTShowProgressDialogMessage(GTShowMessageConst.CreateLocalCopy,
                                                                                                                                                                                                            GTLangUtil.GetTranslation("Copy_file", newPath)));

                                                                                                                                                                                                                         // Overwrite is true, so a file already at the target
                                                                                                                                                                                                                         // is replaced instead of causing an exception.
                                                                                                                                                                                                                         File.Copy(newPath, newPath.Replace(sourceFolder, destinationFolder), true);
                                                                                                                                                                                                                      }

                                                                                                                                                                                                                      // Runs only after all files are copied, so the
                                                                                                                                                                                                                      // database file at newDb exists; it is the copy that
                                                                                                                                                                                                                      // is changed, not the source database.
                                                                                                                                                                                                                      GTToLocalMigrator.RemoveSyncServer(newDb);

                                                                                                                                                                                                                      Messenger.Default.Send(new GTCloseProgressDialogMessage(GTShowMessageConst.CreateLocalCopy));
                                                                                                                                                                                                                   }));
            }
         }));
      }

      /// <summary>
      /// Static pass-through, so derived menus can trigger construction mode without holding a
      /// view-model reference.
      /// </summary>
      protected static void EnterConstructionMode()
      {
         GTAbstractMainViewModel.EnterConstructionMode();
      }

      /// <summary>
      /// Only posts GTShutdownMessage; the receiver of that message performs the shutdown, and this
      /// returns right after sending.
      /// </summary>
      protected void ReallyClose(object sender, RoutedEventArgs e)
      {
         Messenger.Default.Send(new GTShutdownMessage());
      }
   }
}
