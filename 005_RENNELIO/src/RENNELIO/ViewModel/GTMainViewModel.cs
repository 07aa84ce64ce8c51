/*
 * Concrete main view model. It builds the main menu with a path flyout and an environment-variable
 * flyout, and the options menu with help, log and support entries. The text and tooltip of each
 * item are translation keys that GTMenuItem resolves on read. It also sets the window title from
 * the assembly version. The flyout commands broadcast GTShowFlyout with a new view at the top
 * position, leaving the display to the message's receiver.
 */
using System.Diagnostics;
using System.Reflection;
using GalaSoft.MvvmLight.Messaging;
using cyrevo;
using cyrevo.UI;
using cyrevo.Util;
using RENNELIO.Messages;
using MahApps.Metro.Controls.Dialogs;
using MahApps.Metro.IconPacks;
using System.Windows;

namespace RENNELIO.ViewModel
{
    internal class GTMainViewModel : GTAbstractMainViewModel
    {
        public GTMainViewModel(IDialogCoordinator dialogCoordinator)
            : base(dialogCoordinator)
        {
            // The command variable is reused, but each item took its own command object before the
            // variable was reassigned.
            var command = new GTDelegateCommand(OpenPath);
            Menu.Add(new GTMenuItem
            {
                Icon = new PackIconMaterial
                {
                    Kind = PackIconMaterialKind.FileTree
                },
                Text = "Menu_OpenPath_Folder",
                Tooltip = "Menu_OpenPath_Folder_Tooltip",
                Command = command
            });
            command = new GTDelegateCommand(OpenEnv);
            Menu.Add(new GTMenuItem
            {
                Icon = new PackIconMaterial
                {
                    Kind = PackIconMaterialKind.Percent
                },
                Text = "Menu_OpenEnv_Var",
                Tooltip = "Menu_OpenEnv_Var_Tooltip",
                Command = command
            });

            command = new GTDelegateCommand(OpenHelp);
            OptionsMenu.Add(new GTMenuItem
            {
                Icon = new PackIconMaterial
                {
                    Kind = PackIconMaterialKind.HelpCircle
                },
                Text = "Menu_OpenHelp",
                Tooltip = "Menu_OpenHelp_Tooltip",
                Command = command
            });

            command = new GTDelegateCommand(OpenLog);
            OptionsMenu.Add(new GTMenuItem
            {
                Icon = new PackIconMaterial
                {
                    Kind = PackIconMaterialKind.File
                },
                Text = "Menu_OpenLog",
                Tooltip = "Menu_OpenLog_Tooltip",
                Command = command
            });

            command = new GTDelegateCommand(OpenSupport);
            OptionsMenu.Add(new GTMenuItem
            {
                Icon = new PackIconMaterial
                {
                    Kind = PackIconMaterialKind.Lifebuoy
                },
                Text = "Menu_OpenSupport",
                Tooltip = "Menu_OpenSupport_Tooltip",
                Command = command
            });

            // Version.ToString appends all four version parts, e.g. 1.2.0.0.
            WindowTitle = $"GENIUS TOOLS Configuration Utility {Assembly.GetExecutingAssembly().GetName().Version}";
        }

        static void OpenSupport()
        {
            Process.Start(@"https://support.example/services/technical-support/overview.html");
        }

        private static void OpenPath()
        {
            // A fresh GTPathView is built on every call, so no view instance is carried over
            // between openings.
            Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top,
                true,
                new GTPathView()));
        }

        private static void OpenEnv()
        {
            Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top,
                true,
                new GTEnvVarView()));
        }

        private static void OpenHelp()
        {
            GTHelpUtil.OpenHelp();
        }

        private static void OpenLog()
        {
            try
            {
                // Any exception from Process.Start, not only a missing file, leads to the same
                // message box.
                Process.Start(GTLog.LogPath);
            }
            catch
            {
                MessageBox.Show("ERROR: Log file does not exist at its designated position");
            }
        }
    }
}
