/*
 * Runs the admin settings menu of a WPF configurator window. Menu clicks become MVVM Light
 * messages, database calls or started processes, while incoming app-status and config-change
 * messages decide which items are visible, enabled or checked. The constructor registers for those
 * messages, then syncs the language, theme and status items from the current config and status, so
 * the menu is right before any message arrives. Exports serialize database lists to indented XML
 * and save them through a file dialog. Import reads one XML file as both list kinds, keeps the
 * kind with more named entries, and writes to the database only after a chain of confirmation
 * dialogs.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.Import;
using GARDENOR.Shared.Util;
using GARDENOR.Shared.UI;
using GARDENOR.ViewModel;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Win32;
using NLog;
using Shared;
using Shared.AppStatus;
using Shared.Extensions;
using Shared.Messages;
using Shared.UI;
using Shared.Util;
using Shared.ViewModel;
using TextBlock = System.Windows.Controls.TextBlock;

#endregion

namespace GARDENOR.Configurator.UI
{
   /// <summary>
   /// Interaction logic for GTAdminSettingsMenu.xaml
   /// </summary>
   public partial class GTAdminSettingsMenu
   {
      // Neuer Logger, wir sind hier nicht mehr in der Basisklasse.
      private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

      #region ctor

      /// <summary>
      /// Initializes a new instance of the <see
      /// cref="T:System.Windows.Controls.UserControl"/> class.
      /// </summary>
      public GTAdminSettingsMenu()
      {
         // InitializeComponent must run first because it creates the named elements (En, De, the
         // theme entries, UnderConstruction, StartSynchronization) that the calls below set.
         InitializeComponent();
         // With keepTargetAlive set to false the messenger holds this control only weakly, so the
         // registration alone does not keep it alive; each message type is routed to its own
         // handler.
         Messenger.Default.Register<GTAppStatusChangedMessage>(this, AfterAppStatusChanged, false);
         Messenger.Default.Register<GTConfigChangeMessage>(this, AfterConfigChanged, false);

         // Initial check states come straight from the stored config values; later changes reach
         // AfterConfigChanged through GTConfigChangeMessage.
         SetLangStates(GTAbstractGlobals.Config.Get("lang"));
         SetThemeStates(GTAbstractGlobals.Config.Get("theme"));
         // Passing null works because the handler never reads its argument and only checks
         // GTGlobals.AppStatus; this sets visibility before the first status message arrives.
         AfterAppStatusChanged(null);
      }

      #endregion

      #region private helper methods

      private void About(object sender, RoutedEventArgs e)
      {
         // A new about view is built on every click, and the lambda sent with the flyout calls
         // ShowBrowser on that same instance.
         var about = new GTAbout();
         Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, true, about,
                                                 () => about.ShowBrowser()));
      }

      /// <summary>Shows or hides the context menu for custom command sets</summary>
      /// <param name="sender">The event sender.</param>
      /// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
      private void AddPresetButton_Click(object sender, RoutedEventArgs e)
      {
         // if there is no sender, we can skip this
         var src = sender as FrameworkElement;
         if (null == src) return;

         // if there is no context menu nothing happens
         if (null == src.ContextMenu) return;

         // otherwise we shoe the context menu
         src.ContextMenu.IsOpen = true;
         // Anchors the opened menu under the clicked element, shifted 2 units down and not
         // sideways.
         src.ContextMenu.PlacementTarget = src;
         src.ContextMenu.Placement = PlacementMode.Bottom;
         src.ContextMenu.HorizontalOffset = 0;
         src.ContextMenu.VerticalOffset = 2;
      }

      /// <summary>
      /// Status messages may come from any thread. CheckBeginInvokeOnUI runs the body at once when
      /// already on the UI thread and queues it on the dispatcher otherwise, so the controls are
      /// only touched on their own thread.
      /// </summary>
      private void AfterAppStatusChanged(GTAppStatusChangedMessage msg)
      {
         DispatcherHelper.CheckBeginInvokeOnUI
            (() =>
             {
                // In Network or Local state the construction checkbox and the sync button are both
                // hidden. In any other state both are shown, the checkbox mirrors
                // UnderConstruction and the sync button is disabled while that state is set.
                // Example: a status holding only UnderConstruction gives visible, checked and sync
                // disabled.
                if (GTGlobals.AppStatus.Contains(global::Shared.AppStatus.GTAppStates.Network) || GTGlobals.AppStatus.Contains(global::Shared.AppStatus.GTAppStates.Local))
                {
                   UnderConstruction.Visibility = Visibility.Collapsed;
                   StartSynchronization.Visibility = Visibility.Collapsed;
                }
                else
                {
                   UnderConstruction.Visibility = Visibility.Visible;
                   StartSynchronization.Visibility = Visibility.Visible;
                   UnderConstruction.IsChecked = GTGlobals.AppStatus.Contains(global::Shared.AppStatus.GTAppStates.UnderConstruction);
                   StartSynchronization.IsEnabled = !GTGlobals.AppStatus.Contains(global::Shared.AppStatus.GTAppStates.UnderConstruction);
                }
             });
      }

      /// <summary>
      /// Hanbling messgae of changeing config. In this case only
      /// if config "lang" is changed.
      /// </summary>
      /// <param name="obj">GTConfigChangeMessage with the new configured value.</param>
      private void AfterConfigChanged(GTConfigChangeMessage obj)
      {
         // Every key other than "lang" is passed to SetThemeStates, which changes nothing for
         // values other than "DarkTheme" and "LightTheme".
         if (obj.Key == "lang") SetLangStates(obj.NewValue);
         else SetThemeStates(obj.NewValue);
      }

      /// <summary>
      /// Opens the change-database dialog; cancelling it leaves the current database open.
      /// </summary>
      private void ChangeDatabase(object sender, RoutedEventArgs e)
      {
         Messenger.Default.Send(new GTChangeDatabaseMessage(true, false));
      }

      /// <summary>
      /// Change the language selection in the ui as well.
      /// </summary>
      /// <param name="sender">Sender <see cref="MenuItem"/>.</param>
      /// <param name="e">Event args.</param>
      private void ChangeLang(object sender, RoutedEventArgs e)
      {
         // OriginalSource is the item actually clicked, even when the handler sits on a parent
         // menu, and its Name is passed as the language code, so renaming menu items in XAML
         // changes the value passed on.
         var senderItem = e.OriginalSource as MenuItem;
         if (senderItem != null)
            GTAbstractMainViewModel.ChangeLang(senderItem.Name);
         // The language message is sent even when the source was not a MenuItem and no language
         // was changed.
         Messenger.Default.Send(default(GTLangChangeMessage));
      }

      /// <summary>
      /// Chaning the theme applied to the application.
      /// </summary>
      /// <param name="sender">Sender of the event</param>
      /// <param name="e">Eventargs.</param>
      private void ChangeTheme(object sender, RoutedEventArgs e)
      {
         // The item's Name is passed as the theme name. No check state changes here, because
         // SetThemeStates only runs from the constructor and AfterConfigChanged.
         var senderItem = e.OriginalSource as MenuItem;
         if (senderItem != null)
            GTAbstractMainViewModel.ChangeTheme(senderItem.Name);
      }

      /// <summary>
      /// Reads every computer from the database singleton, converts them with GTExportUtil,
      /// serializes and indents the result, and offers "computerExport.xml" in a save dialog;
      /// nothing is written if that dialog is cancelled.
      /// </summary>
      private void DoComputerExport(object sender, RoutedEventArgs e)
      {
         var list = GTExportUtil.AsImportCmp(GTDataBase.GetInstance().GetAllComputer());
         var strxml = SerializeObject(list);
         WriteXml(strxml, "computerExport.xml", "Export Computer List");
      }

      /// <summary>
      /// Deserializes the whole file as a list of GTImportUsr under the given root element name. A
      /// root name that does not match, malformed XML or an unreadable file makes this throw, and
      /// GetImportUsrs relies on that to try another root name.
      /// </summary>
      private static List<GTImportUsr> DoGetImoprtUsrs(string filename, string rootAttribute)
      {
         XmlSerializer serializer =
            new XmlSerializer(typeof(List<GTImportUsr>), new XmlRootAttribute(rootAttribute));

         TextReader reader = new StringReader(File.ReadAllText(filename));
         var ret = (List<GTImportUsr>)serializer.Deserialize(reader);

         return ret;
      }

      /// <summary>
      /// Same as DoGetImoprtUsrs but for GTImportCmp records; the whole file text is loaded into
      /// memory before parsing.
      /// </summary>
      private static List<GTImportCmp> DoGetImportCmps(string filename, string rootAttribute)
      {
         XmlSerializer serializer =
            new XmlSerializer(typeof(List<GTImportCmp>), new XmlRootAttribute(rootAttribute));

         TextReader reader = new StringReader(File.ReadAllText(filename));
         var ret = (List<GTImportCmp>)serializer.Deserialize(reader);

         return ret;
      }

      /// <summary>
      /// Same path as DoComputerExport for all users, with "userExport.xml" as the suggested file
      /// name.
      /// </summary>
      private void DoUserExport(object sender, RoutedEventArgs e)
      {
         var list = GTExportUtil.AsImportUser(GTDataBase.GetInstance().GetAllUser());
         var strxml = SerializeObject(list);
         WriteXml(strxml, "userExport.xml", "Export User List");
      }

      /// <summary>
      /// Doing the Xml-import for the user management. Both files can be imported
      /// with this ui element.
      /// </summary>
      /// <param name="sender">Sender causing this</param>
      /// <param name="e">Parameter</param>
      private void DoXmlImport(object sender, RoutedEventArgs e)
      {
         var openFileDialog = new OpenFileDialog { Filter = "XML files (*.xml)|*.xml" };

         // A cancelled or closed dialog returns null or false, and either one ends the import
         // before any file is read.
         if (!openFileDialog.ShowDialog().GetValueOrDefault(false))
            return;

         var filename = openFileDialog.FileName;

         var cmpList = new List<GTImportCmp>();
         var usrLis = new List<GTImportUsr>();

         // The same file is parsed once as a computer list and once as a user list. A failure in
         // either only leaves that list empty, so a file that fits just one kind still imports.
         try
         {
            cmpList = GetImportCmps(filename);
         }
         catch
         {
            // ignored
         }

         try
         {
            usrLis = GetImportUsrs(filename);
         }
         catch
         {
            // ignored
         }

         // Only entries with a non-empty name field count, so records lacking the key name do not
         // count toward either kind.
         int countCmpList = cmpList.Count(x => !x.COMPUTERNAME.IsEmpty());
         int countUsrList = usrLis.Count(x => !x.USERNAME.IsEmpty());
         // When neither kind has a single named entry, a failure dialog is shown and the database
         // stays untouched.
         if (countCmpList == 0 && countUsrList == 0)
         {
            Messenger.Default.Send(new GTAskUserMessage("Dialog_Import_Failed", "Dialog_Import_Failed_Cause",
                                                        MessageDialogStyle.Affirmative, GTAskUserMessage.OkCancelDialogSettings));
            return;
         }

         // The larger count wins, and a tie goes to users. Example: 12 named computers and 0 users
         // gives ImportComputer, while 3 and 3 gives ImportUsers. The full list is passed on,
         // including entries with empty names.
         if (countCmpList > countUsrList)
            ImportComputer(cmpList);
         else
            ImportUsers(usrLis);
      }

      /// <summary>
      /// Only sends the force-synchronization message; this handler does no work of its own.
      /// </summary>
      private void ForceStartSynchronization(object sender, RoutedEventArgs e)
      {
         Messenger.Default.Send(new GTForceSynchronizationMessage());
      }

      /// <summary>
      /// Tries the root element "ROOT" first, then "ArrayOfRECORD". If the second attempt also
      /// throws, the exception reaches the caller, where DoXmlImport catches it.
      /// </summary>
      private static List<GTImportCmp> GetImportCmps(string filename)
      {
         try
         {
            return DoGetImportCmps(filename, "ROOT");
         }
         catch
         {
            return DoGetImportCmps(filename, "ArrayOfRECORD");
         }
      }

      /// <summary>
      /// Same two-root fallback as GetImportCmps, for user records.
      /// </summary>
      private static List<GTImportUsr> GetImportUsrs(string filename)
      {
         try
         {
            return DoGetImoprtUsrs(filename, "ROOT");
         }
         catch
         {
            return DoGetImoprtUsrs(filename, "ArrayOfRECORD");
         }
      }

      /// <summary>
      /// Two dialogs run in order. The first only decides whether existing computers and computer
      /// groups are cleared; either answer opens the second, which shows cmpList.Count and must be
      /// confirmed. Clearing runs just before ImportCmps, so declining the second dialog leaves the
      /// database unchanged even if deletion was chosen. Closing the final success dialog sends
      /// GTXmlImportedMsg.
      /// </summary>
      private static void ImportComputer(IReadOnlyCollection<GTImportCmp> cmpList)
      {
         Messenger.Default.Send(new GTAskUserMessage("Dialog_Delete_Old_Computer",
                                                     "Dialog_Delete_Old_Computer", MessageDialogStyle.AffirmativeAndNegative, (ret) =>
                                                         {
                                                            var deleteBeforImport = ret == MessageDialogResult.Affirmative;

                                                            Messenger.Default.Send(new GTAskUserMessage("Dialog_Import_Computer", "Dialog_Import_Computer_Succ", null,
                                                                                                        cmpList.Count, MessageDialogStyle.AffirmativeAndNegative, (ret2) =>
                                                                                                                                                                     {
                                                                                                                                                                        if (ret2 == MessageDialogResult.Affirmative)
                                                                                                                                                                        {
                                                                                                                                                                           var db = GTDataBase.GetInstance();
                                                                                                                                                                           if (deleteBeforImport)
                                                                                                                                                                           {
                                                                                                                                                                              db.ClearComputers();
                                                                                                                                                                              db.ClearComputerGroups();
                                                                                                                                                                           }
                                                                                                                                                                           db.ImportCmps(cmpList);
                                                                                                                                                                           Messenger.Default.Send(new GTAskUserMessage("Dialog_Import_Succ",
                                                                                                                                                                                                                       "Dialog_Import_Computer_Succ_Info", MessageDialogStyle.Affirmative, r => Messenger.Default.Send(default(GTXmlImportedMsg)),
                                                                                                                                                                                                                       GTAskUserMessage.OkCancelDialogSettings));
                                                                                                                                                                        }
                                                                                                                                                                     }, GTAskUserMessage.YesNoDialogSettings));
                                                         }, GTAskUserMessage.YesNoDialogSettings));
      }

      /// <summary>
      /// Same dialog chain as ImportComputer, but clears users and user groups and then calls
      /// ImportUsers with the full list.
      /// </summary>
      private static void ImportUsers(IReadOnlyCollection<GTImportUsr> usrList)
      {
         Messenger.Default.Send(new GTAskUserMessage("Dialog_Delete_Old_Users",
                                                     "Dialog_Delete_Old_Users", MessageDialogStyle.AffirmativeAndNegative, (ret) =>
                                                         {
                                                            var deleteBeforImport = ret == MessageDialogResult.Affirmative;

                                                            Messenger.Default.Send(new GTAskUserMessage("Dialog_Import_Users", "Dialog_Import_Users_Succ", null,
                                                                                                        usrList.Count, MessageDialogStyle.AffirmativeAndNegative, (ret2) =>
                                                                                                                                                                     {
                                                                                                                                                                        if (ret2 == MessageDialogResult.Affirmative)
                                                                                                                                                                        {
                                                                                                                                                                           var db = GTDataBase.GetInstance();
                                                                                                                                                                           if (deleteBeforImport)
                                                                                                                                                                           {
                                                                                                                                                                              db.ClearUsers();
                                                                                                                                                                              db.ClearUserGroups();
                                                                                                                                                                           }
                                                                                                                                                                           db.ImportUsers(usrList);
                                                                                                                                                                           Messenger.Default.Send(new GTAskUserMessage("Dialog_Import_Succ",
                                                                                                                                                                                                                       "Dialog_Import_Users_Succ_Info", MessageDialogStyle.Affirmative, r => Messenger.Default.Send(default(GTXmlImportedMsg)),
                                                                                                                                                                                                                       GTAskUserMessage.OkCancelDialogSettings));
                                                                                                                                                                        }
                                                                                                                                                                     }, GTAskUserMessage.YesNoDialogSettings));
                                                         }, GTAskUserMessage.YesNoDialogSettings));
      }

      /// <summary>Leaving the construction mode.</summary>
      private void LeaveConstructionMode()
      {
         (this.DataContext as GTAbstractMainViewModel)?.LeaveConstructionModeAsync(UnderConstruction);
      }

      /// <summary>
      /// Path.Combine with a single part returns that part unchanged, and the resulting path goes
      /// straight to Process.Start. Any failure, such as a missing file, is only logged, the name
      /// at Info and the exception at Debug, with no message to the user.
      /// </summary>
      private void OpenHelp(object sender, RoutedEventArgs e)
      {
         var file = Path.Combine(GTAppUtil.GetGlobalHelpFile("GENIUS TOOLS Starter.pdf"));
         try
         {
            Process.Start(file);
         }
         catch (Exception ex)
         {
            Logger.Info("Help not found {0}", file);
            Logger.Debug(ex);
         }
      }

      /// <summary>
      /// Same open-and-log pattern as OpenHelp, but the path comes from GetHelpFile instead of
      /// GetGlobalHelpFile.
      /// </summary>
      private void OpenParameterVar(object sender, RoutedEventArgs e)
      {
         var file = Path.Combine(GTAppUtil.GetHelpFile("GARDENOR_Referencecard_parameter_variables.pdf"));
         try
         {
            Process.Start(file);
         }
         catch (Exception ex)
         {
            Logger.Info("Help not found {0}", file);
            Logger.Debug(ex);
         }
      }

      /// <summary>
      /// Same open-and-log pattern as OpenParameterVar, for the configurator reference card.
      /// </summary>
      private void OpenReferenceCard(object sender, RoutedEventArgs e)
      {
         var file = Path.Combine(GTAppUtil.GetHelpFile("GARDENOR_Referencecard_ProjectConfigurator.pdf"));
         try
         {
            Process.Start(file);
         }
         catch (Exception ex)
         {
            Logger.Info("Help not found {0}", file);
            Logger.Debug(ex);
         }
      }

      /// <summary>
      /// Starts the executable found under the root directory and passes on this process's command
      /// arguments.
      /// </summary>
      private void OpenStarter(object sender, RoutedEventArgs e)
      {
         Logger.Info("Starting with command {0} and args {1}",
                     GTAppUtil.GetExecutable(GTAppUtil.GetRootDir()), GTAbstractGlobals.CmdArgs.CommandArgsToString());

         // A paused synchronization is carried over to the started starter as the extra
         // "-gardenor:noSync" argument. Otherwise only a trailing space is appended.
         var noSync = GTGlobals.AppStatus.Contains(global::Shared.AppStatus.GTAppStates.SyncPaused) ? "-gardenor:noSync" : string.Empty;

         var processStartInfo = new ProcessStartInfo(GTAppUtil.GetExecutable(GTAppUtil.GetRootDir()))
                                {
                                   // Example: arguments "-x" with a paused sync give "-x
                                   // -gardenor:noSync", and without a pause they give "-x ".
                                   Arguments = GTAbstractGlobals.CmdArgs.CommandArgsToString() + " " + noSync,
                                };

         Process.Start(processStartInfo);
      }

      /// <summary>
      /// Runs the shared help-system command with a null parameter.
      /// </summary>
      private void OpenSupport(object sender, RoutedEventArgs e)
      {
         GTGenericMainViewModel.OpenHelpSystemCmd.Execute(null);
      }

      /// <summary>
      /// Formating the given xml element with indentation etc. 
      /// </summary>
      /// <param name="xml">Xml element to proccess.</param>
      /// <returns>Formated xml element</returns>
      private static string PrettyXml(string xml)
      {
         // Twice the input length is only a starting capacity; the builder grows further if
         // needed.
         var stringBuilder = new StringBuilder(xml.Length * 2);
         // XElement.Parse throws on malformed input, and SerializeObject passes that exception on
         // to its caller.
         var xElement = XElement.Parse(xml);
         // With OmitXmlDeclaration the text starts at the root element, and NewLineOnAttributes
         // puts each attribute on its own indented line.
         var xmlWriterSettings = new XmlWriterSettings
                                 {
                                    OmitXmlDeclaration = true,
                                    Indent = true,
                                    NewLineOnAttributes = true,
                                    Encoding = Encoding.UTF8
                                 };

         using (var xmlWriter = XmlWriter.Create(stringBuilder, xmlWriterSettings))
         {
            xElement.Save(xmlWriter);
            // Close flushes the writer into the builder, so ToString sees the complete output;
            // read before that, the text could be cut short.
            xmlWriter.Close();
            return stringBuilder.ToString();
         }
      }

      private void ResetProjectSort(object sender, RoutedEventArgs e)
      {
         // GTResetProjectSort is sent only on a yes; any other answer does nothing.
         Messenger.Default.Send(new GTAskUserMessage("Ask_Sorting_Projects_Title", "Ask_Sorting_Projects_Msg", MessageDialogStyle.AffirmativeAndNegative,
                                                     (result) =>
                                                     {
                                                        if (result == MessageDialogResult.Affirmative)
                                                           Messenger.Default.Send(default(GTResetProjectSort));
                                                     }, GTAskUserMessage.YesNoDialogSettings));
      }

      private void ResetWindowSize(object sender, RoutedEventArgs e)
      {
         // FindResource throws if the key is not found, and the cast needs both resources to hold
         // double values.
         App.Wnd.Height = (double)FindResource("HeightConfig");
         App.Wnd.Width = (double)FindResource("WidthConfig");
      }

      private void Revert(object sender, RoutedEventArgs e)
      {
         // Asks before reloading; only an affirmative answer copies and reloads the database.
         Messenger.Default.Send(new GTAskUserMessage("Dialog_ReloadDatabase",
                                                     "Dialog_ReloadDatabase_DeleteChanges", MessageDialogStyle.AffirmativeAndNegative,
                                                     (ret) =>
                                                     {
                                                        if (ret != MessageDialogResult.Affirmative) return;
                                                        // The database is copied from the main server again and
                                                        // reloaded, which drops the changes not saved there. The
                                                        // save button is then disabled because nothing is
                                                        // pending.
                                                        GTDataBase.GetInstance().CopyDbFromMain();
                                                        Messenger.Default.Send(new GTChangeSaveButtonStatusMessage(false));
                                                     }, GTAskUserMessage.YesNoDialogSettings));
      }

      private static string SerializeObject<T>(T toSerialize)
      {
         // The serializer is built from the runtime type, so a null argument throws a
         // NullReferenceException here.
         XmlSerializer xmlSerializer = new XmlSerializer(toSerialize.GetType());

         using (MemoryStream memoryStream = new MemoryStream())
         using (XmlWriter xmlWriter =
            XmlWriter.Create(memoryStream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
         {
            xmlSerializer.Serialize(xmlWriter, toSerialize);
            // The UTF-8 encoding without a byte order mark keeps the decoded string from starting
            // with a BOM character ahead of the XML. PrettyXml then drops the declaration the
            // writer added.
            return PrettyXml(Encoding.UTF8.GetString(memoryStream.ToArray()));
         }
      }

      /// <summary>
      /// Any value other than exactly "En", including null, checks De, so one language item is
      /// always checked.
      /// </summary>
      private void SetLangStates(string value)
      {
         if (value == "En")
         {
            De.IsChecked = false;
            En.IsChecked = true;
         }
         else
         {
            En.IsChecked = false;
            De.IsChecked = true;
         }
      }

      private void SetThemeStates(string value)
      {
         // Only these two names change anything; every other value leaves both theme items as they
         // were.
         switch (value)
         {
            case "DarkTheme":
               LightThemeEntry.IsChecked = false;
               DarkThemeEntry.IsChecked = true;
               break;
            case "LightTheme":
               DarkThemeEntry.IsChecked = false;
               LightThemeEntry.IsChecked = true;
               break;
         }
      }

      /// <summary>
      /// The checkbox state after the click decides: checked enters construction mode, unchecked
      /// leaves it.
      /// </summary>
      private void SwitchToUnderConstruction(object sender, RoutedEventArgs e)
      {
         if (UnderConstruction.IsChecked) EnterConstructionMode();
         else LeaveConstructionMode();
      }

      private static void WriteXml(string xml, string xmlFileName, string exportTitle)
      {
         // Suggests the given file name in the user's Desktop folder and offers only .xml files.
         var saveFileDialog = new SaveFileDialog
                              {
                                 Filter = "XML files (*.xml)|*.xml",
                                 Title = exportTitle,
                                 FileName = xmlFileName,
                                 InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop)
                              };
         var res = saveFileDialog.ShowDialog();

         // A null result, as from a closed dialog, counts as a cancel and writes nothing.
         if (!res.GetValueOrDefault(false))
            return;

         // Write errors such as denied access or a locked file are caught here; the exception is
         // logged at Debug, and a dialog shows its message after the fixed English text "Export
         // failed".
         try
         {
            File.WriteAllText(saveFileDialog.FileName, xml);
            Messenger.Default.Send(new GTAskUserMessage("Global_Empty", "Global_Empty", "Export successfully",
                                                        "Export finished",
                                                        MessageDialogStyle.Affirmative, GTAskUserMessage.OkCancelDialogSettings));
         }
         catch (Exception error)
         {
            Logger.Debug(error);
            Messenger.Default.Send(new GTAskUserMessage("Global_Empty", "Global_Empty", "Export failed",
                                                        "Error was " + error.Message, MessageDialogStyle.Affirmative, GTAskUserMessage.OkCancelDialogSettings));
         }
      }
      #endregion
   }
}
