/*
 * Builds the starter app's main window logic, its two status bars and a bindable sync-info panel,
 * all driven by MvvmLight Messenger messages rather than direct calls. The main view model adds a
 * refresh item and a user-messages item to the options menu. Commands either send messages (force
 * sync, show alerts, reselect the database) or start external processes (help, logs, the
 * configurator). A refresh sets `_projectLoadSend` and passes `ThrottleReload` inside the message
 * it sends, so nothing else goes out until that callback clears the flag. The status bar and
 * `GTSyncInfo` classes mirror incoming sync and database messages into properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Shared.DB;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using MahApps.Metro.IconPacks;
using Shared;
using Shared.AppStatus;
using Shared.Messages;
using Shared.ViewModel;
using Shared.ViewModel.MenuItem;
using Shared.UI;
using Shared.Util;
using Shared.i18n;
using GARDENOR.Shared.ViewModel;
using GARDENOR.Shared.ViewModel.StatusBar;
using Shared.Enums.SUT;

namespace GARDENOR.ViewModel
{
    /// <summary>
    /// Starter App Business Logic
    /// </summary>
    class GTStarterMainViewModel : GTGenericMainViewModel
    {
        /// <summary>
        /// Translation for User messages
        /// </summary>
        private const string MenuUserMessages = "Menu_UserMessages";

        /// <summary>
        /// Translation for User messages tooltip
        /// </summary>
        private const string MenuUserMessagesTooltip = "Menu_UserMessages_Tooltip";

        /// <summary>
        /// Command to open the new user messages.
        /// </summary>
        private readonly GTDelegateCommand _openMessage;

        /// <summary>
        /// To not process MapService.GetProject() and Event.PROJECT_LOAD messages in a short time -> GTD-1813
        /// </summary>
        private bool _projectLoadSend;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dialogCoordinator"></param>
        public GTStarterMainViewModel(IDialogCoordinator dialogCoordinator) :
            base(dialogCoordinator, Visibility.Collapsed)
        {
            SelectedPage = 0;
            // Each time the app definition is built again, the messages menu item is rebuilt, so
            // its badge follows the current counts.
            Messenger.Default.Register<GTAppDefinitionBuildedMessage>(this, SetMessageMenuItem, false);
            var dcRefresh = new GTDelegateCommand(RefreshCmd);
            var refreshMenu = new GTStandardMenuItem
            {
                Icon = new PackIconMaterial { Kind = PackIconMaterialKind.Refresh },
                Label = GTLangUtil.GetTranslation("Menu_RefreshProjects"),
                ToolTip = GTLangUtil.GetTranslation("Menu_RefreshProjects_Tooltip"),

                LabelLangKey = "Menu_RefreshProjects",
                ToolTipLangKey = "Menu_RefreshProjects_Tooltip",

                Command = dcRefresh
            };
            // The same item object goes into both `OptionsMenu` and `MenuItemList`; the message
            // item logic below removes items from both lists in step.
            OptionsMenu.Add(refreshMenu);
            MenuItemList.Add(refreshMenu);


            //place the new userMessages command
            _openMessage = new GTDelegateCommand(ShowUserAlertMsg);


            SetMessageMenuItem();


            // `Process.Start` on a file path opens the PDF with its associated program; a missing
            // file or missing viewer is only logged, so the command never throws.
            OpenHelpCommand = new GTDelegateCommand(() =>
            {
                var path = GTAppUtil.GetHelpFile(
                "GARDENOR_Referencecard_StarterApp.pdf");
                try
                {
                    Process.Start(path);
                }
                catch (Exception e)
                {
                    Logger.Info("Help not found {0}", path);
                    Logger.Debug(e);
                }
            });

            AddGlobalOptions();
            WindowTitle =
                string.Format("{0} GENIUS TOOLS Starter App {1}",
                    GTAppUtil.GetAppSystemCapitalized(), typeof(App).Assembly.GetName().Version);

        }

        /// <summary>
        /// Opens the about box
        /// </summary>
        protected override void OpenAboutCmd()
        {
            // The about view is shown as a top flyout by whoever handles `GTShowFlyout`; its
            // `ShowBrowser` member is passed along with it.
            var fileFlyout = new GTAbout();
            Messenger.Default.Send(
                new GTShowFlyout(
                    GTShowFlyout.GTFlyoutPosition.Top, true, fileFlyout,
                    fileFlyout.ShowBrowser));
        }


        /// <summary>
        /// Open user admin messages
        /// </summary>
        protected override void OpenAdminMessagesCmd()
        {
            ShowUserAlertMsg();
        }

        /// <summary>
        /// Open Log File
        /// </summary>
        protected override void OpenOpenLogFileCmd()
        {
            OpenLogFile();
        }

        /// <summary>
        /// Open Sync Log File
        /// </summary>
        protected override void OpenSyncLogFileCmd()
        {
            // Opens the sync log file from the user's home directory with the program associated
            // with its type.
            Process.Start(Path.Combine(GTAppUtil.GetUserHome(), GTGlobals.SyncLogfileName));
        }

        /// <summary>
        /// Opens The Configurator
        /// </summary>
        protected override void OpenTheOther()
        {
            // Without configurator rights the command does nothing and gives no feedback.
            if (!GTGlobals.UserRights.CanEnterProjectConfigurator)
                return;
            Logger.Info("Starting with command {0} and args {1}",
                GTAppUtil.GetExecutable(GTAppUtil.GetRootDir()),
                GTAbstractGlobals.CmdArgs.CommandArgsToString(false, 0) + " -gardenor:admin");
            // A paused sync is handed on to the configurator as "-gardenor:noSync", so the started
            // process also stays unsynchronised.
            var noSyncArg = GTGlobals.AppStatus.Contains(GTAppStates.SyncPaused) ? "-gardenor:noSync" : string.Empty;
            var procStart = new ProcessStartInfo(GTAppUtil.GetExecutable(GTAppUtil.GetRootDir()))
            {
                // Forwards the current command line plus the admin switch, e.g. "<args>
                // -gardenor:admin -gardenor:noSync" while sync is paused, or "<args>
                // -gardenor:admin " otherwise.
                Arguments = GTAbstractGlobals.CmdArgs.CommandArgsToString(false, -1) + " -gardenor:admin " + noSyncArg
            };
            Process.Start(procStart);
        }

        /// <summary>
        /// Pause or resume synchronization mode
        /// </summary>
        protected override void PauseResumeSyncCmd()
        {
            // Toggles: a paused sync is resumed by leaving construction mode, otherwise
            // construction mode is entered, which pauses it.
            if (GTGlobals.AppStatus.Contains(GTAppStates.SyncPaused))
                LeaveConstructionModeAsync();
            else
                EnterConstructionMode();
        }

        /// <summary>
        /// Refresh Project List
        /// </summary>
        protected override void RefreshCmd()
        {
            // `SendDatabaseSelected` is run through the UI dispatcher, so its 300 ms pauses also
            // happen on that thread.
            DispatcherHelper.CheckBeginInvokeOnUI(SendDatabaseSelected);

        }

        /// <summary>
        /// Saves all edited fields and Uploads it to Server
        /// Not possible on Starter
        /// </summary>
        protected override void SaveCmd()
        {
        }

        /// <summary>
        /// Start synchronisation On Starter
        /// </summary>
        protected override void StartSyncCmd()
        {
            // Only requests a sync; whoever handles `GTForceSynchronizationMessage` performs it.
            Messenger.Default.Send(new GTForceSynchronizationMessage());
        }


        /// <summary>
        /// Passed as the callback in each `GTDbSelectedMessage`; until the receiver calls it, every
        /// further refresh is ignored.
        /// </summary>
        public void ThrottleReload()
        {
            _projectLoadSend = false;
        }
        internal void AddUserImage(HamburgerMenuItem item)
        {
            // Keeps one user item at index 0: an existing icon or image item there is replaced,
            // anything else is pushed down one place. `First()` throws on an empty list, which
            // cannot happen once the constructor has added the refresh item.
            var f = OptionsMenu.First();
            if (f is GTMenuIconItemDropDown || f is GTMenuImageItem
                                            || f is GTMenuIconItem)
                OptionsMenu[0] = item;
            else
                OptionsMenu.Insert(0, item);
        }

        /// <summary>
        /// Starts the GTDbSelect-Message again to load the Genius Version, with some delay to not process Event.PROJECT_LOAD messages in a short time -> GTD-1813
        /// </summary>
        private void SendDatabaseSelected()
        {
            // A reload is still pending, so this refresh is dropped rather than queued.
            if (_projectLoadSend)
                return;
            try
            {
                // Set before the pause, so a refresh that comes in during the wait returns at the
                // guard above.
                _projectLoadSend = true;
                Thread.Sleep(300);

                // Splits the open database path into folder and file name, e.g. "C:\data\p.db"
                // becomes "C:\data" and "p.db".
                var foundMessage = new GTDbSelectedMessage(Path.GetDirectoryName(GTDataBase.GetInstance().DatabasePath), Path.GetFileName(GTDataBase.GetInstance().DatabasePath), ThrottleReload);
                Messenger.Default.Send(foundMessage);
            }
            catch (Exception e)
            {
                // A failed send is retried once after the same pause; if that fails too, the flag
                // is cleared and the error logged, so a later refresh can try again.
                Logger.Debug(e);
                try
                {
                    Thread.Sleep(300);
                    Messenger.Default.Send(new GTDbSelectedMessage(Path.GetDirectoryName(GTDataBase.GetInstance().DatabasePath), Path.GetFileName(GTDataBase.GetInstance().DatabasePath), ThrottleReload));
                }
                catch (Exception retryEx)
                {
                    // Only when the retry also fails is the flag cleared here; after a successful
                    // send it stays set until `ThrottleReload` is called.
                    _projectLoadSend = false;
                    Logger.Debug(retryEx);
                }
            }
        }

        /// <summary>
        /// Adapts the parameterless rebuild to the signature the Messenger registration needs; the
        /// message content is unused.
        /// </summary>
        private void SetMessageMenuItem(GTAppDefinitionBuildedMessage obj)
        {
            SetMessageMenuItem();
        }

        /// <summary>
        /// Adds the menu item for user messages
        /// </summary>
        private void SetMessageMenuItem()
        {
            // The menu collections are changed here, so the work runs on the UI thread.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                var mCount = new GTRequestAlertMessageCount();
                // MvvmLight `Send` delivers to its handlers synchronously, so the handler has
                // filled `Count` and `UnreadCount` by the time they are read below.
                Messenger.Default.Send(mCount);
                //remove old command
                var last = OptionsMenu.Last();
                // Only a last item tagged "Message" is taken as the old messages entry. The last
                // entry of `MenuItemList` is removed with it, on the assumption that both lists
                // end with that same item.
                if (string.Equals(last?.Tag?.ToString() ?? string.Empty, "Message"))
                {
                    OptionsMenu.Remove(last);
                    var alertItemMenu = MenuItemList.Last();
                    MenuItemList.Remove(alertItemMenu);
                }

                //not existing messages
                if (mCount.Count == 0 && mCount.UnreadCount == 0)
                {
                    // Both counts are zero, so a plain item with no badge is added.
                    var messages = new GTStandardMenuItem
                    {
                        Icon = new PackIconFontAwesome { Kind = PackIconFontAwesomeKind.EnvelopeRegular },
                        Label = GTLangUtil.GetTranslation(MenuUserMessages),
                        ToolTip = GTLangUtil.GetTranslation(MenuUserMessagesTooltip),

                        LabelLangKey = MenuUserMessages,
                        ToolTipLangKey = MenuUserMessagesTooltip,

                        Command = _openMessage,
                        Tag = "Message"
                    };
                    OptionsMenu.Add(messages);
                    MenuItemList.Add(messages);
                    return;
                }

                //at least one new message
                if (mCount.UnreadCount > 0)
                {
                    // With unread messages the badge shows the total `Count`, not the unread
                    // number, in a fixed colour. For example, Count 5 and UnreadCount 2 shows "5".
                    // Count 0 with UnreadCount 1 also takes this branch and shows "0".
                    var messages = new GTBadgedStandardMenuItem
                    {
                        Icon = new PackIconFontAwesome { Kind = PackIconFontAwesomeKind.EnvelopeRegular },
                        Label = GTLangUtil.GetTranslation(MenuUserMessages),
                        ToolTip = GTLangUtil.GetTranslation(MenuUserMessagesTooltip),

                        LabelLangKey = MenuUserMessages,
                        ToolTipLangKey = MenuUserMessagesTooltip,

                        Command = _openMessage,
                        Tag = "Message",
                        BadgeValue = mCount.Count.ToString(),
                        BadgeColor = new SolidColorBrush(Color.FromArgb(255, 255, 0, 26))
                    };
                    OptionsMenu.Add(messages);
                    MenuItemList.Add(messages);

                    return;
                }

                //no new messages
                var messagesRead = new GTBadgedStandardMenuItem
                {
                    Icon = new PackIconFontAwesome { Kind = PackIconFontAwesomeKind.EnvelopeRegular },
                    Label = GTLangUtil.GetTranslation(MenuUserMessages),
                    ToolTip = GTLangUtil.GetTranslation(MenuUserMessagesTooltip),

                    LabelLangKey = MenuUserMessages,
                    ToolTipLangKey = MenuUserMessagesTooltip,

                    Command = _openMessage,
                    Tag = "Message",
                    BadgeValue = mCount.Count.ToString(),
                    BadgeColor = (SolidColorBrush)Application.Current.FindResource("MahApps.Brushes.Gray6")
                };
                // Reached when there are messages and none are unread, e.g. Count 3 and
                // UnreadCount 0 gives a "3" badge in the theme's gray brush.
                OptionsMenu.Add(messagesRead);
                MenuItemList.Add(messagesRead);
            });
        }

        /// <summary>
        /// Show user admin messages
        /// </summary>
        private void ShowUserAlertMsg()
        {
            var message = new GTShowUserAlertMessage();
            Messenger.Default.Send(message);
            // Rebuilt after showing the messages, so the badge reflects any messages just marked
            // as read.
            SetMessageMenuItem();
        }


    }

    /// <summary>
    /// ViewModel of the status bar
    /// </summary>
    public class GTStatusBarStarterModelView : GTAbstractClientStatusBarViewModel
    {
        /// <summary>
        /// c'tor
        /// </summary>
        public GTStatusBarStarterModelView()
        {
            InfoMessage = "";

            // Every successful sync from then on updates the status text.
            Messenger.Default.Register<GTSuccessSyncMessage>(this, LastSuccessSyncMessage, false);

            try
            {
                var last = GTGlobals.GardenorConfig.GetLastSync();
                // The stored last-sync time is shown only when the app is not in the Local state.
                // Any error reading the config is swallowed, so the status bar is still created.
                if (last != null && !GTGlobals.AppStatus.Contains(GTAppStates.Local))
                    SetLastSync(last.Value);
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Stub for changing setting 
        /// </summary>
        /// <typeparam name="O"></typeparam>
        /// <param name="propertyName"></param>
        /// <param name="oldValue"></param>
        protected override void ChangeSetting<O>(string propertyName, O oldValue)
        {
        }



        /// <summary>
        /// Handling successful sync messages. Which are send by the synchronization
        /// </summary>
        /// <param name="obj"></param>
        private void LastSuccessSyncMessage(GTSuccessSyncMessage obj)
        {
            SetLastSync(obj.SyncTime);
        }

        /// <summary>
        /// Sets last sync
        /// </summary>
        /// <param name="time"></param>
        private void SetLastSync(string time)
        {
            // The translation key receives the time as a format argument; the time arrives as text
            // and is shown as it is.
            InfoMessage = GTLangUtil.GetTranslation("LAST_SUCCESS_SYNC", time);
        }

    }

    /// <summary>
    /// The admin status bar shows the path of each database as it is loaded, replacing the previous
    /// one.
    /// </summary>
    class GTStatusBarAdminModelView : GTAbstractClientStatusBarViewModel
    {
        public GTStatusBarAdminModelView()
        {
            Messenger.Default.Register<GTDatabaseLoaded>(this, DbLoaded, false);
        }

        private void DbLoaded(GTDatabaseLoaded obj)
        {
            InfoMessage = obj.DbPath;
        }
    }


    /// <summary>
    /// Holds the sync server details reported by `GTSyncServerInfo` messages as bindable properties
    /// for display.
    /// </summary>
    public class GTSyncInfo : GTBindableBaseNoValidation
    {
        private string _hour;
        private string _interval;
        private string _local;
        private string _minute;
        /// <summary>
        /// "n/a" marks that no ping value has arrived yet; the `Ping` getter formats it differently
        /// from a real value.
        /// </summary>
        private string _ping = "n/a";
        private string _server;
        private string _syncMethod;
        private GTSyncCronType _syncType;
        private string _timeZone;

        public GTSyncInfo()
        {
            Messenger.Default.Register<GTSyncServerInfo>(this, UpdateInformation, false);
        }

        public string Hour
        {
            get { return _hour; }
            set
            {
                SetProperty(ref _hour, value);
            }
        }

        public string Interval
        {
            // The getter returns display text rather than the stored interval: Daily with Hour
            // "06" and Minute "05" gives "At: 06:05", any other type with interval "15" gives
            // "Interval: 15 min".
            get =>
                SyncType == GTSyncCronType.Daily
                    ? "At: " + _hour + ":" + _minute
                    : "Interval: " + _interval + " min";
            set { SetProperty(ref _interval, value); }
        }


        public string Local
        {
            get { return _local; }
            set
            {
                SetProperty(ref _local, value);
            }
        }

        public string Minute
        {
            get { return _minute; }
            set
            {
                SetProperty(ref _minute, value);
            }
        }

        public string Ping
        {
            // Wraps the value for display: "n/a" gives "( n/a )" and "42" gives "( 42 ms )".
            get => _ping == "n/a" ? "( " + _ping + " )" : "( " + _ping + " ms )";
            set { SetProperty(ref _ping, value); }
        }

        public string Server
        {
            get { return _server; }
            set
            {
                SetProperty(ref _server, value);
            }
        }

        public string SyncMethod
        {
            get { return _syncMethod; }
            set
            {
                SetProperty(ref _syncMethod, value);
            }
        }

        public GTSyncCronType SyncType
        {
            get { return _syncType; }
            set { SetProperty(ref _syncType, value); }
        }

        public string TimeZone
        {
            get { return _timeZone; }
            set
            {
                SetProperty(ref _timeZone, value);
            }
        }

        /// <summary>
        /// A field that is null in the message leaves the previous value in place, so partial
        /// updates keep older data.
        /// </summary>
        private void UpdateInformation(GTSyncServerInfo obj)
        {
            if (obj.Hour != null)
                Hour = obj.Hour;
            if (obj.Minute != null)
                Minute = obj.Minute;
            // `SyncType` is copied on every update because it is not checked for null. Its value
            // decides which format `Interval` displays.
            SyncType = obj.SyncType;
            if (obj.Server != null)
                Server = obj.Server;
            if (obj.Local != null)
                Local = obj.Local;
            if (obj.Ping != null)
                Ping = obj.Ping;
            if (obj.Interval != null)
                Interval = obj.Interval;
            if (obj.TimeZone != null)
                TimeZone = obj.TimeZone;
            if (obj.SyncMethod != null)
                SyncMethod = obj.SyncMethod;
        }
    }
}
