/*
 * Runs the administrator's main window of the project configurator: it builds the navigation menu
 * of configuration pages and an options-menu save entry, and answers the base class's command
 * hooks, mostly by sending messenger messages. The save entry's IsEnabled is the state that the
 * save command, its CanExecute and several message handlers share. It turns on when a
 * GTDbAfterSaveMessage arrives or a GTChangeSaveButtonStatusMessage says so, and it turns off
 * after a successful save. The message handlers set it through DispatcherHelper so that the change
 * lands on the UI thread. The same class also opens and closes the change-database flyout when
 * asked by message.
 */
using GARDENOR.Comm;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Shared.UI;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using MahApps.Metro.IconPacks;
using NLog;
using Shared;
using Shared.AppStatus;
using Shared.DB.Enums;
using Shared.Extensions;
using Shared.i18n;
using Shared.Messages;
using Shared.UI;
using Shared.Util;
using Shared.ViewModel;
using Shared.ViewModel.MenuItem;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using Shared.Enums.SUT;

namespace GARDENOR.ViewModel {
    class GTAdminMainViewModel : GTGenericMainViewModel {
        /// <summary>
        /// Options-menu entry whose IsEnabled is the one value that decides whether saving is
        /// allowed; the save command's CanExecute reads it.
        /// </summary>
        private readonly GTMenuItem _saveItem;

        public GTAdminMainViewModel(IDialogCoordinator dialogCoordinator) : base(dialogCoordinator, Visibility.Visible) {
            // Lets other view models switch the save entry on or off by sending
            // GTChangeSaveButtonStatusMessage.
            Messenger.Default.Register<GTChangeSaveButtonStatusMessage>(this, ChangeSaveButtonStatus);
            GTMenuItem item4 = new GTMenuItem {
                Icon = new PackIconOcticons { Kind = PackIconOcticonsKind.Globe },
                Label = GTLangUtil.GetTranslation("Menu_Global"),
                ToolTip = GTLangUtil.GetTranslation("Menu_Global_Tooltip"),
                LabelLangKey = "Menu_Global",
                ToolTipLangKey = "Menu_Global_Tooltip",
                NavigationDestination = new Uri(@"Configurator/UI/GTConfigGlobal.xaml", UriKind.RelativeOrAbsolute)
            };
            // Each page entry is added both to Menu and to MenuItemList, in the same order as the
            // Add calls.
            Menu.Add(item4);
            MenuItemList.Add(item4);
            // Index 0 at this point is the global page, the only entry added so far.
            SelectedPage = 0;
            GTMenuItem item1 = new GTMenuItem {
                Icon = new PackIconOcticons { Kind = PackIconOcticonsKind.Project },
                Label = GTLangUtil.GetTranslation("Menu_Projects"),
                ToolTip = GTLangUtil.GetTranslation("Menu_Projects_Tooltip"),
                LabelLangKey = "Menu_Projects",
                ToolTipLangKey = "Menu_Projects_Tooltip",
                NavigationDestination = new Uri(@"Configurator/UI/GTProjectUi.xaml", UriKind.RelativeOrAbsolute)
            };
            Menu.Add(item1);
            MenuItemList.Add(item1);
            GTMenuItem item4b = new GTMenuItem {
                Icon = new PackIconMaterialLight { Kind = PackIconMaterialLightKind.Group },
                Label = GTLangUtil.GetTranslation("Menu_Grouping"),
                ToolTip = GTLangUtil.GetTranslation("Menu_Grouping_Tooltip"),
                LabelLangKey = "Menu_Grouping",
                ToolTipLangKey = "Menu_Grouping_Tooltip",
                NavigationDestination = new Uri(@"Configurator/UI/GTGroupingUi.xaml", UriKind.RelativeOrAbsolute)
            };
            Menu.Add(item4b);
            MenuItemList.Add(item4b);
            GTMenuItem item2 = new GTMenuItem {
                Icon = new PackIconModern { Kind = PackIconModernKind.Group },
                Label = GTLangUtil.GetTranslation("Menu_Groups"),
                ToolTip = GTLangUtil.GetTranslation("Menu_Groups_Tooltip"),
                LabelLangKey = "Menu_Groups",
                ToolTipLangKey = "Menu_Groups_Tooltip",
                NavigationDestination = new Uri(@"Configurator/UI/GTConfigGroups.xaml", UriKind.RelativeOrAbsolute)
            };
            Menu.Add(item2);
            MenuItemList.Add(item2);
            GTMenuItem item3 = new GTMenuItem {
                Icon = new PackIconFontAwesome { Kind = PackIconFontAwesomeKind.BalanceScaleSolid },
                Label = GTLangUtil.GetTranslation("Menu_Rights"),
                ToolTip = GTLangUtil.GetTranslation("Menu_Rights_Tooltip"),
                LabelLangKey = "Menu_Rights",
                ToolTipLangKey = "Menu_Rights_Tooltip",
                NavigationDestination = new Uri(@"Configurator/UI/GTRightsManagement.xaml", UriKind.RelativeOrAbsolute)
            };
            Menu.Add(item3);
            MenuItemList.Add(item3);
            // The command is created before the item so that it can be set as the item's Command;
            // its CanExecute is wired only after the item exists.
            GTDelegateCommand cmd = new GTDelegateCommand(SaveCmd);
            _saveItem = new GTMenuItem {
                Icon = new PackIconFontAwesome { Kind = PackIconFontAwesomeKind.SaveRegular },
                Label = GTLangUtil.GetTranslation("Menu_DataBaseRelaod"),
                ToolTip = GTLangUtil.GetTranslation("Menu_DataBaseRelaod_Tooltip"),
                LabelLangKey = "Menu_DataBaseRelaod",
                ToolTipLangKey = "Menu_DataBaseRelaod_Tooltip",
                Command = cmd,
                IsEnabled = false
            };
            // The lambda reads _saveItem on each query, so CanExecute always matches the item's
            // current IsEnabled.
            cmd.SetCanExecute(() => _saveItem.IsEnabled);
            // The menu's button follows the command, so each change of the item's state is passed on.
            DependencyPropertyDescriptor.FromProperty(HamburgerMenuItem.IsEnabledProperty, typeof(GTMenuItem))
                                        .AddValueChanged(_saveItem, (s, e) => cmd.RaiseCanExecuteChanged());
            // The save entry goes into OptionsMenu rather than the page Menu.
            OptionsMenu.Add(_saveItem);
            MenuItemList.Add(_saveItem);

            OpenHelpCommand = new GTDelegateCommand(() => {
                // Path.Combine with a single argument returns that path unchanged.
                string helpFile = Path.Combine(GTAppUtil.GetGlobalHelpFile("GENIUS TOOLS Starter.pdf"));
                // Process.Start opens the PDF with its associated program; a missing file or
                // viewer throws, which is only logged and not shown to the user.
                try {
                    Process.Start(helpFile);
                }
                catch (Exception e) {
                    Logger.Info($@"Help not found {helpFile}");
                    Logger.Debug(e);
                }
            });
            AddGlobalOptions();
            WindowTitle =
                $@"{GTAppUtil.GetAppSystemCapitalized()} GENIUS TOOLS Project Configurator {typeof(App).Assembly.GetName().Version}";
            Messenger.Default.Register<GTDbAfterSaveMessage>(this, ActivateSaveItem);
            Messenger.Default.Register<GTChangeDatabaseMessage>(this, ChangeDatabase);
            // SaveCommand exposes the same instance as the menu entry's command, so both share one
            // enabled state.
            SaveCommand = cmd;
            RefreshProjects = new GTDelegateCommand(RefreshCmd);
        }

        protected override void OpenAboutCmd() {
            GTAbout about = new GTAbout();
            // The callback handed to the flyout calls ShowBrowser on the same GTAbout instance
            // that is shown.
            Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top,
                true, about, () => about.ShowBrowser()));
        }

        protected override void OpenAdminMessagesCmd() {
            // Sends the message type's default value; the message itself carries no data.
            Messenger.Default.Send(default(GTShowUserAlertMessage));
        }

        protected override void OpenOpenLogFileCmd() {
            OpenLogFile();
        }

        protected override void OpenSyncLogFileCmd() {
            // Opens the sync log in the user's home folder with its associated program; no
            // exception is caught here.
            Process.Start(Path.Combine(GTAppUtil.GetUserHome(), GTGlobals.SyncLogfileName));
        }

        protected override void OpenTheOther() {
            Logger.Info($"Starting with command {GTAppUtil.GetExecutable(GTAppUtil.GetRootDir())} " +
                            $"and args {GTGlobals.CmdArgs.CommandArgsToString(false, 0)}");
            // When synchronization is paused, the restarted application is passed -gardenor:noSync so
            // that it stays paused too.
            string syncArg = GTGlobals.AppStatus.Contains(GTAppStates.SyncPaused) ? "-gardenor:noSync" : string.Empty;
            // Launches a new process of the executable in the root directory; this method does not
            // end the current one.
            ProcessStartInfo info = new ProcessStartInfo(
                GTAppUtil.GetExecutable(GTAppUtil.GetRootDir())) {
                    // The arguments are built with -1 as the second argument, while the log line
                    // above uses 0. When syncArg is empty, the string only ends in a space.
                    Arguments = GTGlobals.CmdArgs.CommandArgsToString(false, -1) +
                                " " + syncArg
                };

            Process.Start(info);
        }

        protected override void PauseResumeSyncCmd() {
            // Users without the pause right get no feedback; the command simply does nothing.
            if (!GTGlobals.UserRights.CanPauseSync) {
                return;
            }

            // Toggles the pause: a paused sync is resumed and a running one is paused, based on
            // the current application state.
            if (GTGlobals.AppStatus.Contains(GTAppStates.SyncPaused)) {
                // The returned task is not awaited, so the command returns before construction
                // mode has been left.
                LeaveConstructionModeAsync().ConfigureAwait(false);
            }
            else {
                EnterConstructionMode();
            }
        }

        /// <summary>
        /// Builds the application definitions and the projects again, from the edited database.
        /// </summary>
        protected override void RefreshCmd() {
            Messenger.Default.Send(new GTForceAppDefReloadMessage());
        }

        /// <summary>
        /// Saving is done by whoever handles GTSaveDatabaseMessage; that handler reports back
        /// through this callback with a success flag and an error text.
        /// </summary>
        protected override void SaveCmd() {
            Messenger.Default.Send(
                new GTSaveDatabaseMessage((result, error) => {
                    if (result) {
                        // A successful save disables the entry until the next message enables it
                        // again.
                        _saveItem.IsEnabled = false;
                        Messenger.Default.Send(new GTAskUserMessage("Dialog_SavingDataBase",
                            "Dialog_SavingDataBaseSucc", MessageDialogStyle.Affirmative,
                            ret => new Thread(GTCommSender.SendValidateProjectsStarter).Start(),
                            GTAskUserMessage.OkCancelDialogSettings));
                    }
                    else {
                        // On failure the error text is shown, and the save entry stays enabled so
                        // the save can be tried again.
                        Messenger.Default.Send(new GTAskUserMessage("Dialog_SavingDataBaseError", "Global_Empty", null,
                            error, MessageDialogStyle.Affirmative, GTAskUserMessage.OkCancelDialogSettings));
                    }
                }));
        }

        protected override void StartSyncCmd() {
            Messenger.Default.Send(new GTForceSynchronizationMessage());
        }

        private void ActivateSaveItem(GTDbAfterSaveMessage obj) {
            // IsEnabled is a dependency property, so it must be set on the UI thread;
            // CheckBeginInvokeOnUI runs the setter at once on that thread or queues it to the
            // dispatcher otherwise.
            DispatcherHelper.CheckBeginInvokeOnUI(() => _saveItem.IsEnabled = true);
        }

        /// <summary>
        /// Opens the change-database dialog in the top flyout, its model holding the databases of
        /// the environment and the message that opened it, or closes it.
        /// </summary>
        private void ChangeDatabase(GTChangeDatabaseMessage obj) {
            // The dialog model is a container singleton, so it is filled with data before the
            // flyout shows the dialog that binds to it.
            if (obj.Show) {
                GTChangeDatabaseDialogModelView model = SimpleIoc.Default.GetInstance<GTChangeDatabaseDialogModelView>();
                model.FetchData();
                model.SetMessage(obj);
            }
            // With Show false the model is left untouched, and null content is sent to close the
            // top flyout.
            Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, obj.Show, obj.Show ? new GTChangeDatabaseDialog() : null));
        }

        private void ChangeSaveButtonStatus(GTChangeSaveButtonStatusMessage obj) {
            // The sender decides the state: IsActive is copied as is, so this handler can both
            // enable and disable saving.
            DispatcherHelper.CheckBeginInvokeOnUI(() => _saveItem.IsEnabled = obj.IsActive);
        }
    }
}
