/*
 * Shows four configuration paths (app, unit, project and user) in a flyout. Each path gets its
 * resolved text, the source of its latest history entry and a tooltip, and can be opened in
 * Windows Explorer. The constructor fills each group with the same steps, using two lookups keyed
 * by one config name. The four opener handlers differ only in the text box they read. A path
 * without invalid path characters is passed to explorer.exe. Otherwise, or when starting the
 * process throws, a translated dialog message showing the path is sent.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using RENNELIO.Messages;
using MahApps.Metro.Controls.Dialogs;
using RENNELIO.i18n;
using System.Diagnostics;

namespace cyrevo.UI
{
    /// <summary>
    ///     Interaction logic for GTPathView.xaml
    /// </summary>
    public partial class GTPathView : UserControl
    {
        #region i18n keys

        /// <summary>
        /// Translation keys for the dialog: the invalid text is appended below the path, and the
        /// envvar text is passed as the second argument.
        /// </summary>
        private const string invalid = "PathView_Invalid";
        private const string envvar = "PathView_EnvVar";

        #endregion i18n keys

        public GTPathView()
        {
            InitializeComponent();

            // AppendText adds the resolved path to whatever the box already holds.
            appPath.AppendText(GTPathBuilder.PathChecker("gt_conf_app"));
            var configoptionhistory = GTConfigHandler.CfgHistReader("gt_conf_app");
            // Reads the third item of the last history entry, so the history must hold at least
            // one entry or the index becomes -1.
            appSource.Content = configoptionhistory[configoptionhistory.Count - 1].Item3;
            // The tooltip copies the full text after the append.
            appFolder.ToolTip = appPath.Text;
            
            configoptionhistory = GTConfigHandler.CfgHistReader("gt_conf_unit");
            unitPath.AppendText(GTPathBuilder.PathChecker("gt_conf_unit"));
            unitSource.Content = configoptionhistory[configoptionhistory.Count - 1].Item3;
            unitFolder.ToolTip = unitPath.Text;

            configoptionhistory = GTConfigHandler.CfgHistReader("gt_conf_project");
            projectPath.AppendText(GTPathBuilder.PathChecker("gt_conf_project"));
            projectSource.Content = configoptionhistory[configoptionhistory.Count - 1].Item3;
            projectFolder.ToolTip = projectPath.Text;

            configoptionhistory = GTConfigHandler.CfgHistReader("gt_conf_user");
            userPath.AppendText(GTPathBuilder.PathChecker("gt_conf_user"));
            userSource.Content = configoptionhistory[configoptionhistory.Count - 1].Item3;
            userFolder.ToolTip = userPath.Text;
        }

        private void Close(object sender, RoutedEventArgs e)
        {
            // Hides the top flyout; nothing on this view needs to be reset first.
            Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, false));
        }

        private void appFile_Opener(object sender, RoutedEventArgs e)
        {
            try
            {
                // IndexOfAny returns -1 when no invalid character occurs. A path still holding
                // %name% passes, because '%' is not an invalid path character.
                if (appPath.Text.IndexOfAny(System.IO.Path.GetInvalidPathChars()) == -1)
                {
                    // The path text is passed to Explorer as its argument string.
                    Process.Start("explorer.exe", appPath.Text);
                }
                else
                {
                    Messenger.Default.Send(new GTAskUserMessage(appPath.Text + "\r\n" + GTLangUtil.GetTranslation(invalid),
                        GTLangUtil.GetTranslation(envvar), MessageDialogStyle.Affirmative));
                }
            }
            catch
            {
                // Any exception from the check or from starting Explorer leads to the same message
                // as an invalid path.
                Messenger.Default.Send(new GTAskUserMessage(appPath.Text + "\r\n" + GTLangUtil.GetTranslation(invalid),
                    GTLangUtil.GetTranslation(envvar), MessageDialogStyle.Affirmative));
            }
        }

        /// <summary>
        /// Same steps as appFile_Opener, applied to the unit path text.
        /// </summary>
        private void unitFile_Opener(object sender, RoutedEventArgs e)
        {
            try
            {
                if (unitPath.Text.IndexOfAny(System.IO.Path.GetInvalidPathChars()) == -1)
                {
                    Process.Start("explorer.exe", unitPath.Text);
                }
                else
                {
                    Messenger.Default.Send(new GTAskUserMessage(unitPath.Text + "\r\n" + GTLangUtil.GetTranslation(invalid),
                        GTLangUtil.GetTranslation(envvar), MessageDialogStyle.Affirmative));
                }
            }
            catch
            {
                Messenger.Default.Send(new GTAskUserMessage(unitPath.Text + "\r\n" + GTLangUtil.GetTranslation(invalid),
                    GTLangUtil.GetTranslation(envvar), MessageDialogStyle.Affirmative));
            }
        }

        /// <summary>
        /// Same steps as appFile_Opener, applied to the project path text.
        /// </summary>
        private void projectFile_Opener(object sender, RoutedEventArgs e)
        {
            try
            {
                if (projectPath.Text.IndexOfAny(System.IO.Path.GetInvalidPathChars()) == -1)
                {
                    Process.Start("explorer.exe", projectPath.Text);
                }
                else
                {
                    Messenger.Default.Send(new GTAskUserMessage(projectPath.Text + "\r\n" + GTLangUtil.GetTranslation(invalid),
                        GTLangUtil.GetTranslation(envvar), MessageDialogStyle.Affirmative));
                }
            }
            catch
            {
                Messenger.Default.Send(new GTAskUserMessage(projectPath.Text + "\r\n" + GTLangUtil.GetTranslation(invalid),
                    GTLangUtil.GetTranslation(envvar), MessageDialogStyle.Affirmative));
            }
        }

        /// <summary>
        /// Same steps as appFile_Opener, applied to the user path text.
        /// </summary>
        private void userFile_Opener(object sender, RoutedEventArgs e)
        {
            try
            {
                if (userPath.Text.IndexOfAny(System.IO.Path.GetInvalidPathChars()) == -1)
                {
                    Process.Start("explorer.exe", userPath.Text);
                }
                else
                {
                    Messenger.Default.Send(new GTAskUserMessage(userPath.Text + "\r\n" + GTLangUtil.GetTranslation(invalid),
                        GTLangUtil.GetTranslation(envvar), MessageDialogStyle.Affirmative));
                }
            }
            catch
            {
                // A failure to start Explorer for the user path shows the same dialog as an
                // invalid path.
                Messenger.Default.Send(new GTAskUserMessage(userPath.Text + "\r\n" + GTLangUtil.GetTranslation(invalid),
                    GTLangUtil.GetTranslation(envvar), MessageDialogStyle.Affirmative));
            }
        }
    }
}
