/*
 * Drives the start of the desktop application. OnStartup sets globals and themes and extracts the
 * SQLite interop library on a background task. It also configures logging, handing off to an
 * already running instance when one answers, and then opens the database with backup fallbacks.
 * Init, which has the signature of a Startup handler, chooses the admin or starter configuration,
 * starts the process watcher and either shows MainWindow or runs headless. GTWindowRenderedMessage
 * then triggers AfterGuiLoaded, which sets SyncServer and runs the admin, synchronization,
 * permission and local-restart checks, several of which can end the process with their own exit
 * codes. Modes are sent as GTAddAppStatus messages through the MVVM Light messenger and read back
 * from GTGlobals.AppStatus, so later checks depend on flags that earlier steps sent.
 */
using Castle.Core.Internal;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Shared;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.Messages;
using GARDENOR.Shared.ProcessWatcher;
using GARDENOR.Shared.Quartz;
using GARDENOR.Shared.Util;
using GARDENOR.ViewModel;
using GARDENOR.Shared.ViewModel.StatusBar;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Win32;
using NLog;
using NLog.Config;
using NLog.Layouts;
using NLog.Targets;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using GARDENOR.Core.DApp;
using Shared.AppStatus;
using Shared.DB.DTO;
using Shared.Enums;
using Shared.Extensions;
using Shared.Messages;
using Shared.i18n;
using Shared.Util;


namespace GARDENOR
{
	/// <summary>
	///     Interaction logic for App.xaml
	/// </summary>
	public partial class App
	{
		/// <summary>
		/// Pack URIs of the light and dark theme dictionaries, handed to GTGlobals.Init at the
		/// start of OnStartup.
		/// </summary>
		private const string LightThemeXml = "pack://application:,,,/GARDENOR;component/Shared/Themes/LightThemeXml.xaml";
		private const string DarkThemeXml = "pack://application:,,,/GARDENOR;component/Shared/Themes/DarkThemeXml.xaml";

        /// <summary>
        /// Used by PrintLogHeader: {0} is a centred text line beginning with "* ", and {1} is the
        /// padding that brings it to 66 characters before the closing " *".
        /// </summary>
        private const string HeaderFormat = "{0}{1} *";

        /// <summary>
        /// Translation key whose text takes the remaining seconds as {0}, shared by the countdowns
        /// in DoRestartToLocal and RestartApplication.
        /// </summary>
        private const string DialogRestartIn = "Dialog_RestartingIn";

        private const string Software = "software";

        /// <summary>
        /// Together with Software this forms &lt;sync destination&gt;\&lt;app
        /// system&gt;\software\GARDENOR.exe, the local copy that CheckDestroyLocalEnvironment and
        /// CheckRestartLocal look for; it is also the image name matched and killed by the batch
        /// files.
        /// </summary>
        private const string GardenorExe = "GARDENOR.exe";

        /// <summary>
        /// Shared database instance; its DatabasePath is the file that the recovery steps overwrite
        /// and whose file name Restart passes on as the db argument.
        /// </summary>
        private static readonly IGTDataBase DataBase = GTDataBase.GetInstance();

		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
		public static MainWindow Wnd { get; private set; }

		/// <summary>
		/// Set by CheckIsAdmin after the window renders and null when no sync server is configured;
		/// CheckSynchronization, CheckIsAllowedToStart and CheckAdminWritePermissions read it
		/// afterwards, so they must run after CheckIsAdmin.
		/// </summary>
		private static GTSyncServerDto SyncServer;

		/// <summary>
		/// Created in AfterGuiLoaded once the main window reports that it has rendered.
		/// </summary>
		private GARDENOR.Core.DApp.GTProjectBuilder _prjBuilder;

		protected override void OnStartup(StartupEventArgs e)
		{
			// Unhandled exceptions go to gardenor_error.log and end the process with -100.
			AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

			GTGlobals.CurrentWindowsLang = System.Globalization.CultureInfo.CurrentUICulture.ThreeLetterISOLanguageName;
			GTGlobals.Configure();
			GTGlobals.Init(LightThemeXml, DarkThemeXml);

			// Extraction runs in parallel with logger setup, the header and the theme work; the
			// extractTask.Wait calls below make sure the interop library is on disk before the
			// configuration and the database are opened.
			var extractTask = Task<bool>.Factory.StartNew(ExtractSqliteDll);

			// Prepare can end the process: when another instance answers, the request is passed to
			// it and this process exits before its own logging is configured.
			Prepare();

			PrintLogHeader();

            Logger.Info("Setting language to language {0}", GTLangUtil.GetCurrentCultureName());
            GTLangUtil.SetDefaultLanguage();
            Logger.Info("Setting theme to {0}", GTGlobals.ThemeManager.GetCurrentTheme());
            GTGlobals.ThemeManager.SetDefaultTheme();
            Task.Factory.StartNew(GTAppUtil.CheckNewUserOrEnvImages);

            // GardenorConfigInit runs only after extraction has finished, and before the messenger
            // registrations and any database access.
            extractTask.Wait();
            GTGlobals.GardenorConfigInit();

            // AfterGuiLoaded runs on GTWindowRenderedMessage, which Init also sends by hand in
            // headless mode, and Restart runs on GTDoRestartMessage.
            Messenger.Default.Register<GTWindowRenderedMessage>(this, AfterGuiLoaded);
            Messenger.Default.Register<GTDoRestartMessage>(this, Restart);
            // The working directory is corrected before the database is opened, so relative paths
            // used from here on resolve against the corrected directory.
            CheckWorkingDir();

            // Any non-empty gardenor:admin value marks Admin this early so that StartingDatabase,
            // called just below, also copies the database from the main server.
            if (!GTGlobals.CmdArgs.GetCmdArg("gardenor:admin").IsEmpty())
                Messenger.Default.Send(new GTAddAppStatus(GTAppStates.Admin));

            extractTask.Wait();
            // Ends the process with -1 when no database can be opened or recovered.
            DoStartingDatabase();
            Logger.Info("Searching for applications");
			// base.OnStartup raises the Startup event, so handlers attached to it run only after
			// the database is open.
			base.OnStartup(e);
		}

		/// <summary>
		/// Exit is not called directly but passed as the callback of the pre-shutdown message, so
		/// in admin mode the process ends when a receiver of that message invokes the callback.
		/// </summary>
		private static void AdminCloseApplication(GTShutdownMessage obj)
		{
			Messenger.Default.Send(new GTPreShutdownMessage(() => Environment.Exit(0)));
		}

		private void AfterGuiLoaded(GTWindowRenderedMessage oj)
		{
			// CheckIsAdmin comes first because it sets SyncServer and the Admin or SyncDisabled
			// state that the later checks read; CheckIsAllowedToStart and CheckSynchronization may
			// end the process before the project builder is created.
			CheckIsAdmin();
			CheckSynchronization();
			CheckIsAllowedToStart();
			CheckRestartLocal();
            CheckDestroyLocalEnvironment();

			_prjBuilder = new GARDENOR.Core.DApp.GTProjectBuilder();

			Messenger.Default.Send(new GTAddAppStatus(GTAppStates.Init));
            // In admin mode, write access is checked once, after the first project validation has
            // finished.
            if (GTGlobals.AppStatus.Contains(GTAppStates.Admin))
                Messenger.Default.Register<GTProjectValidationFinished>(this, CheckAdminWritePermissions);
        }

        /// <summary>
        /// With a project argument (p outside worker and admin mode, gardenor:p always), the project
        /// goes to the running instance and this process exits. Otherwise the running window is
        /// brought to the front and this process exits.
        /// </summary>
        private void ApplicationFound()
		{
			Logger.Info("Application already started");

			if ((!GTGlobals.AppStatus.Contains(GTAppStates.Worker) &&
				 !GTGlobals.AppStatus.Contains(GTAppStates.Admin) &&
				 GTGlobals.CmdArgs.ContainsKey("p")) || GTGlobals.CmdArgs.ContainsKey("gardenor:p"))
			{

				// When both are given, p takes precedence over gardenor:p.
				var prjName = GTGlobals.CmdArgs.GetCmdArg("p").IsEmpty()
					? GTGlobals.CmdArgs.GetCmdArg("gardenor:p")
					: GTGlobals.CmdArgs.GetCmdArg("p");
				GTGlobals.StarterAppSender?.InvokeStartProject(prjName);
				Thread.Sleep(250);
				Environment.Exit(0);
				return;
			}

			SearchWindowAndCloseCurrent();
		}

        /// <summary>
        /// Unregisters at once so the check runs for the first GTProjectValidationFinished only.
        /// </summary>
        private void CheckAdminWritePermissions(GTProjectValidationFinished msg)
        {
            Messenger.Default.Unregister<GTProjectValidationFinished>(this, CheckAdminWritePermissions);
            Task.Run(() =>
            {
                // Runs on the thread pool after half a second and only warns the user: it fires in
                // sync mode with an active server whose remote database folder is not writable,
                // and the process keeps running.
                Thread.Sleep(500);
                if ((GTGlobals.AppStatus.Contains(GTAppStates.SyncMode) &&
                     SyncServer?.Active == global::Shared.Enums.SUT.GTYesNo.Yes &&
                     !GTFileUtil.HasWriteAccessToFolder(
                         GTAppUtil.GetDatabaseFolder(SyncServer.TxtPath, true))))
                {
                    Messenger.Default.Send(new GTAskUserMessage("Dialog_No_Write_Access",
                        "Dialog_No_Write_Access_Info",
                        MahApps.Metro.Controls.Dialogs.MessageDialogStyle.Affirmative,
                        GTAskUserMessage.OkCancelDialogSettings));
                }
            });
        }

        /// <summary>
        /// Points the autostart entry at the executable in the local sync copy when sync is active,
        /// otherwise at the running executable; GTGlobals.SystemEnv.Autostart decides whether it is
        /// set. Failures are logged only at debug level.
        /// </summary>
        private static void CheckAutoStart()
		{
			try
			{
			    GTShortcutUtil.SetStartup(GTAppUtil.AppName,
			        GTGlobals.SystemEnv.SyncActive == global::Shared.Enums.SUT.GTYesNo.Yes
			            ? GTAppUtil.GetExecutable(Path.Combine(GTGlobals.SystemEnv.SyncDestinationResolved,
			                GTAppUtil.GetAppSystem()))
			            : GTAppUtil.GetExecutable(),
			        GTGlobals.SystemEnv.Autostart);
			}
			catch (Exception ex)
			{
				Logger.Debug(ex);
			}
		}

		/// <summary>
		/// Offered only in sync mode when deletion from the client is configured and a local
		/// GARDENOR.exe exists. Once the user agrees, this machine's sync log on the main server is
		/// moved to _Deleted, or an empty file is created there. Errors in that step are ignored,
		/// and the deletion goes ahead.
		/// </summary>
		private static void CheckDestroyLocalEnvironment()
		{
		    if (GTGlobals.AppStatus.Contains(GTAppStates.SyncMode) &&
		        GTGlobals.SystemEnv.DeleteFromClient &&
		        File.Exists(Path.Combine(GTGlobals.SystemEnv.SyncDestinationResolved, GTAppUtil.GetAppSystem(), Software, GardenorExe)))
		    {
                Messenger.Default.Send(new GTAskUserMessage("Global_Warning_Title", "Client_Settings_User_Warning_Delete_Client",
                    MessageDialogStyle.AffirmativeAndNegative, ret =>
                    {
                        // Any answer other than Affirmative leaves the local copy untouched.
                        if (ret != MessageDialogResult.Affirmative)
                            return;

                        try
                        {
                            var logPath = Path.Combine( GTGlobals.GetSyncServer.First(x => x.IsMain).TxtPath, GTAppUtil.GetAppSystem(), "serveronly", "_SyncResults");
                            var folder = Path.Combine(logPath, "_Deleted");
                            Directory.CreateDirectory(folder);
                            // The sync log is named after this machine, for example PC01.log, both
                            // in _SyncResults and in its _Deleted subfolder.
                            var fileName = Path.Combine(logPath, Environment.MachineName + ".log");
                            var targetFileName = Path.Combine(folder, Environment.MachineName + ".log");
                            if (File.Exists(fileName))
                                File.Move(fileName, targetFileName);
                            else
                                File.Create(targetFileName);
                        }
                        catch
                        {

                        }

                        Logger.Info("Destroying myself");
                        // SelfDestruction runs on its own thread because it writes and starts a
                        // batch file and then exits the process through the UI dispatcher.
                        new Thread(SelfDestruction).Start();
                    }));
            }
        }

		/// <summary>
		/// Besides setting SyncServer, this is the step that turns a missing sync configuration
		/// into the SyncDisabled state, which CheckSynchronization's run-mode detection then sees.
		/// </summary>
		private static void CheckIsAdmin()
		{
			try
			{
				// First throws when no sync server is configured, and the catch then marks sync as
				// disabled. With gardenor:admin the server with IntId 1 is required, and its absence
				// also disables sync.
				SyncServer = GTGlobals.GetSyncServer.First();
				// Not elevated
				if (!GTGlobals.CmdArgs.ContainsKey("gardenor:admin"))
					return;

				SyncServer = GTGlobals.GetSyncServer.First(x => x.IntId == 1);
				// Elevated with Primary Access
				Messenger.Default.Send(
					new GTAddAppStatus(GTAppStates.Admin));
			}
			catch
			{
				Messenger.Default.Send(new GTAddAppStatus(GTAppStates.SyncDisabled));
			}
		}

		/// <summary>
		/// Applies only to admins not in local mode; ShowAccessDenied exits with code 0, so the
		/// second test is reached only when the first one passes.
		/// </summary>
		private static void CheckIsAllowedToStart()
		{
			// correct credentials
			if (GTGlobals.AppStatus.Contains(GTAppStates.Admin) &&
				!GTGlobals.AppStatus.Contains(GTAppStates.Local))
			{
				// In the Server and Can not configure projects
				if (GTGlobals.AppStatus.Contains(GTAppStates.Network) &&
					!GTGlobals.UserRights.CanEnterProjectConfigurator)
					ShowAccessDenied();

				// Also denies access when the sync server path is not local and the user may not
				// enter the project configurator.
				if (SyncServer != null &&
					!GTRunModeHelper.CheckIsLocal(SyncServer.TxtPath) &&
					!GTGlobals.UserRights.CanEnterProjectConfigurator)
					ShowAccessDenied();
			}
		}

		/// <summary>
		/// Runs when the user may not work on the server and gardenor:inneose509 is not "true". After 15
		/// seconds a background thread decides whether to restart from the local sync copy. It
		/// gives up for admins, after a pending restart, without sync, or when the program does not
		/// run from a network drive. It first waits out a running sync, polling each second.
		/// </summary>
		private static void CheckRestartLocal()
		{
			if (GTGlobals.CmdArgs.GetCmdArg("gardenor:inneose509") != "true" && !GTGlobals.UserRights.CanWorkOnServer)
			{
				new Thread(() =>
				{
					Thread.Sleep(15000);

					if (GTGlobals.AppStatus.Contains(GTAppStates.Admin))
						return;

					while (GTGlobals.AppStatus.Contains(GTAppStates.SyncRunning))
					{
						Thread.Sleep(1000);
					}

					if (GTGlobals.AppStatus.Contains(GTAppStates.NeedsRestart))
						return;

					if (!GTGlobals.AppStatus.Contains(GTAppStates.SyncEnabled))
						return;

					// Two levels above the assembly file, so Z:\env\software\GARDENOR.exe gives Z:\env.
					if (GTDriveUtil.GetPathDriveType(
							Path.GetDirectoryName(Path.GetDirectoryName(
								new Uri(typeof(App).Assembly.CodeBase).LocalPath))) !=
						DriveType.Network)
						return;

					// The restart to the local copy needs all three files of that copy to exist:
					// the executable, its .config and the default language file.
					var gardenorExe = Path.Combine(GTGlobals.SystemEnv.SyncDestinationResolved, GTAppUtil.GetAppSystem(),
						Software, GardenorExe);
					var gardenorExeConfig = Path.Combine(GTGlobals.SystemEnv.SyncDestinationResolved,
						GTAppUtil.GetAppSystem(), Software, $"{GardenorExe}.config");
					var defaultLangFile = Path.Combine(GTGlobals.SystemEnv.SyncDestinationResolved, GTAppUtil.GetAppSystem(),
						Software, "i18n", "lang.default.xaml");
					// DoRestartToLocal blocks on its countdown, so it gets its own thread instead
					// of holding up this watcher thread.
					if (File.Exists(gardenorExe) && File.Exists(gardenorExeConfig) && File.Exists(defaultLangFile))
						new Thread(DoRestartToLocal).Start();
				}).Start();
			}
		}

		private static void CheckSynchronization()
		{
			// User is allowed to work on server
			if (GTGlobals.UserRights.CanWorkOnServer &&
				GTDriveUtil.GetPathDriveType(Path.GetDirectoryName(Path.GetDirectoryName(
					new Uri(typeof(App).Assembly.CodeBase).LocalPath))) ==
				DriveType.Network)
			{
				Logger.Info("User is allowed to work on server");
				Logger.Info("Switch to Network");
				// In network mode the user works directly on the server copy, so run-mode
				// detection and all sync setup below are skipped.
				Messenger.Default.Send(new GTAddAppStatus(GTAppStates.Network));
			}
			else
			{
				// Detect runmode
				var syncServerPath = SyncServer == null ? "" : SyncServer.TxtPath;
				// Without a sync server, run-mode detection gets an empty path and No as the
				// active flag.
				var syncServerActive = SyncServer == null ? global::Shared.Enums.SUT.GTYesNo.No : SyncServer.Active;

                // CheckRunMode decides whether SyncEnabled is set; everything below depends on
                // that flag.
                GTRunModeHelper.CheckRunMode(syncServerPath, syncServerActive);

                // Begin SyncMode active
                if (!GTGlobals.AppStatus.Contains(GTAppStates.SyncEnabled))
				{
					Logger.Info("Synchronization is disabled");
					return;
				}

				// Check Sync Configured
				if (SyncServer?.Active != global::Shared.Enums.SUT.GTYesNo.Yes ||
					SyncServer.TxtPath.IsEmpty() ||
					GTGlobals.SystemEnv.SyncDestinationResolved.IsEmpty())
				{
					// Sync also stays off when the server is inactive, its path is empty or the
					// local destination cannot be resolved.
					Logger.Info("Synchronization is disabled");
					return;
				}

				// A leftover GARDENOR_Update.exe in the software folder is taken as an update that
				// could not replace the running executable. The user is told and the file is
				// removed.
				if (File.Exists(Path.Combine(GTAppUtil.GetRootDir(), Software, $"{GardenorExe.Replace(".exe","")}_Update.exe")))
				{
					// The update failure is marked in the status but does not stop startup; the
					// old version keeps running.
					Messenger.Default.Send(new GTAddAppStatus(GTAppStates.UpdateFailed));
					MessageBox.Show("GARDENOR.exe is currently in use by other user. \nPlease end all GARDENOR.exe process or restart computer to continue update.\nYou can still work with the old version.", "Update failed.", MessageBoxButton.OK);
					File.Delete(Path.Combine(GTAppUtil.GetRootDir(), Software, $"{GardenorExe.Replace(".exe", "")}_Update.exe"));
				}

				// Check manual pause
				if (GTGlobals.UserRights.CanPauseSync)
				{
                    // Only users who may pause sync are affected; a gardenor:noSync argument, a
                    // sync flag kept in the config from the last session and hotline mode are
                    // independent tests, and each one that holds sends UnderConstruction.
                    if (!GTGlobals.CmdArgs.GetCmdArg("gardenor:noSync").IsEmpty())
					{
                        Logger.Info("Synchronization is paused by command args");
                        Messenger.Default.Send(new GTAddAppStatus(GTAppStates.UnderConstruction));
					}

					if (GTGlobals.GardenorConfig.ContainsSynFlag())
					{
                        Logger.Info("Synchronization is paused from last session");
                        Messenger.Default.Send(new GTAddAppStatus(GTAppStates.UnderConstruction));
					}

					if (GTGlobals.IsHotlineMode)
					{
                        Logger.Info("Synchronization is paused during hotline mode");
                        Messenger.Default.Send(new GTAddAppStatus(GTAppStates.UnderConstruction));
					
					}
				}

			    // Only the side effect of resolving these two types matters; the returned
			    // instances are not kept.
			    ServiceLocator.Current.GetInstance<GTSyncInfo>();
                ServiceLocator.Current.GetInstance<GTAbstractClientStatusBarViewModel>();

                // Server and local paths both get the app system appended, giving <server
                // path>\<app system> and <sync destination>\<app system>.
                Messenger.Default.Send(
                    new GTSyncServerInfo()
						{
                            Server = Path.Combine(SyncServer.TxtPath, GTAppUtil.GetAppSystem()),
                            Local = Path.Combine(GTGlobals.SystemEnv.SyncDestinationResolved, GTAppUtil.GetAppSystem()),
                            Interval = GTGlobals.SystemEnv.SyncInterval,
                            SyncType = GTGlobals.SystemEnv.SyncCronType,
                            SyncMethod = SyncServer.SyncType.GetDisplayNameAttribute(),
                            Hour = GTGlobals.SystemEnv.SyncHour,
                            Minute = GTGlobals.SystemEnv.SyncMinute,
                            TimeZone = GTGlobals.SystemEnv.SyncTimeZone
                        });

				// Check available directories
				if (!GTFileUtil.DirectoryExists(SyncServer.TxtPath) &&
					!GTFileUtil.DirectoryExists(GTGlobals.SystemEnv.SyncDestinationResolved))
				{
					// This branch runs only when both the server path and the local destination
					// are missing; either one existing lets startup go on.
					Logger.Error("Synchronization has errors");
					Logger.Error("Server path {0} does not exits and local path {1} does not exits",
						SyncServer.TxtPath, GTGlobals.SystemEnv.SyncDestinationResolved);

					MessageBox.Show("Error Synchronization Settings",
						"Server path " + SyncServer.TxtPath + " does not exits." +
						"\nPlease contact your administrator");
					// Exit code -2 marks missing sync paths, distinct from -3 for a destination
					// that cannot be written.
					Environment.Exit(-2);
				}

				Logger.Info("Synchronization enabled.");
				Logger.Info("Source {0}{1} {2}", new string(' ', 5), '-', SyncServer.TxtPath);
				// FileListGenerator is logged as "Service", every other sync type as "Filesystem".
				Logger.Info("Type {0}{1} {2}", new string(' ', 5), '-', SyncServer.SyncType==global::Shared.Enums.SUT.GTSyncType.FileListGenerator ? "Service": "Filesystem");
				var dto = GTGlobals.SystemEnv;
				Logger.Info("Destination {0}{1} {2}", new string(' ', 5), '-',
					dto.SyncDestinationResolved);

				// check Destination
				var testdir = Path.Combine(dto.SyncDestinationResolved, GTAppUtil.GetAppSystem());

				// write test
				if (!GTFileUtil.HasWriteAccessToFolder(testdir))
				{
					// The write test runs on <sync destination>\<app system>, the folder that
					// synchronization fills.
					MessageBox.Show("You have no access to folder " + testdir + " or folder can not be created.",
						"No Access to folder",
						MessageBoxButton.OK, MessageBoxImage.Error);

					Environment.Exit(-3);
				}
			    // Synchronization starts only after every check above has passed without exiting.
			    GTGlobals.StartSynchronization();
            }
		}

		private static void CheckWorkingDir()
		{
			try
			{
                // An explicit gardenor:workingDir is applied first, but the two rules below can
                // still override it.
                if (GTGlobals.CmdArgs.ContainsKey("gardenor:workingDir"))
				{
					Logger.Info("Changing working dir -workingDir={0}", GTGlobals.CmdArgs.GetCmdArg("gardenor:workingDir"));
					Environment.CurrentDirectory = GTGlobals.CmdArgs.GetCmdArg("gardenor:workingDir");
				}

				// A working directory inside the program's root is replaced by the user profile
				// unless gardenor:inneose509 is given at all, whatever its value.
				if (Environment.CurrentDirectory.StartsWith(GTAppUtil.GetRootDir(), StringComparison.OrdinalIgnoreCase) &&
					!GTGlobals.CmdArgs.ContainsKey("gardenor:inneose509"))
				{
					Logger.Info("Working Dir below GARDENOR environment not allowed.");
					Logger.Info("Changing working dir {0}", Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));
					Environment.CurrentDirectory = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
				}

				// Also catches any directory containing the parent of the system directory, so
				// with C:\Windows\System32 as system directory every path containing C:\Windows is
				// moved to the user home.
				if (Environment.CurrentDirectory.Contains(@"system32") ||
					Environment.CurrentDirectory.Contains(@"System32") ||
					Environment.CurrentDirectory.Contains((Directory.GetParent(Environment.SystemDirectory)).FullName))
				{
					Logger.Info("Changing working dir {0}", GTAppUtil.GetUserHome());
					Environment.CurrentDirectory = GTAppUtil.GetUserHome();
				}
			}
			catch
			{
				// Any failure while changing the directory falls back to the user profile.
				Logger.Warn("Error while changing working directory. Using User Home {0}", Environment.SpecialFolder.UserProfile);
				Environment.CurrentDirectory = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
			}
		}

        private void ConfigureApplication()
        {
            // Order matters here: status flags from this method are read by Init right after it
            // returns, and UiStatus is sent last.
            GTGlobals.StartService();
            // Only the exact value "true" starts minimized; RestartApplication sets exactly that
            // value for the relaunch.
            if (GTGlobals.CmdArgs.GetCmdArg("gardenor:minimized") == "true")
            {
                Logger.Info("Start minimized");
                Messenger.Default.Send(new GTAddAppStatus(GTAppStates.StartMinimized));
            }
            Messenger.Default.Register<GTRestartMessage>(this, RestartApplication);

            Logger.Info("Setting language to {0}", GTLangUtil.GetCurrentCultureName());
            GTLangUtil.SetDefaultLanguage();
            Logger.Info("Setting theme to {0}", GTGlobals.ThemeManager.GetCurrentTheme());
            GTGlobals.ThemeManager.SetDefaultTheme();

            // Only the presence of gardenor:admin counts here, unlike OnStartup, which needs a
            // non-empty value.
            if (GTGlobals.CmdArgs.ContainsKey("gardenor:admin"))
            {
                Logger.Info("Start as admin");
                ConfigureAdmin();
            }
            else
            {
                Logger.Info("Start as client");
                ConfigureStarter();
            }

            Logger.Info("Start Process Watcher");
            var processWatcher = new GTProcessWatcherJobBuilder();
            // Blocks until the process-watcher job has been scheduled.
            GTQuartzScheduler.GetInstance().StartJobAsync(processWatcher.Job, processWatcher.Trigger, true).Wait();

            // Sends Gui or NoGui, which Init reads to decide between the window and the headless
            // path.
            Messenger.Default.Send(UiStatus());
        }

        /// <summary>
        /// Headless only when a project is given together with gardenor:worker or gardenor:noGui; every
        /// other start gets the GUI.
        /// </summary>
        private static GTAddAppStatus UiStatus()
        {
            return (GTGlobals.CmdArgs.ContainsKey("p") || GTGlobals.CmdArgs.ContainsKey("gardenor:p"))
                          && (GTGlobals.CmdArgs.ContainsKey("gardenor:worker")
                          || GTGlobals.CmdArgs.ContainsKey("gardenor:noGui"))
                ? new GTAddAppStatus(GTAppStates.NoGui)
                : new GTAddAppStatus(GTAppStates.Gui);
        }
        #region Configuration

        private void ConfigureAdmin()
        {
            Messenger.Default.Send(new GTAddAppStatus(GTAppStates.Admin));
            // Admin shutdown goes through AdminCloseApplication, which exits only through the
            // pre-shutdown callback.
            Messenger.Default.Register<GTShutdownMessage>(this, AdminCloseApplication);
        }

        private void ConfigureStarter()
        {
            Messenger.Default.Register<GTShutdownMessage>(this, StarterCloseApplication);
            // Worker is sent before Starter, so both flags are present for worker starts.
            if (GTGlobals.CmdArgs.ContainsKey("gardenor:worker"))
                Messenger.Default.Send(new GTAddAppStatus(GTAppStates.Worker));
            Messenger.Default.Send(new GTAddAppStatus(GTAppStates.Starter));

            Messenger.Default.Send(new GTAddAppStatus(GTAppStates.Starter));
            Logger.Info("Checking Application already started");
        }

        private static void ConnectStoolsLwTask()
		{
		    // Admins do not make these connections.
		    if (GTGlobals.AppStatus.Contains(GTAppStates.Admin))
		        return;

		    GTConnectStoolsLw.ConnectStoolsLw();
			GTConnectStoolsLw.ConnectUserLw();
        }

		/// <summary>
		/// Builds a file target with rolling numbering that keeps at most two archives, archives
		/// and deletes the old file on every start, and buffers 64 KB without autoflush. That
		/// target is wrapped in a retry wrapper (5 retries, 100 ms apart) and then in an async
		/// wrapper.
		/// </summary>
		private static NLog.Targets.Wrappers.AsyncTargetWrapper CreateAsyncLogger(string file, string name)
		{
			var fileTarget =
				new FileTarget(name + "FileLogger")
				{
					FileName = file,
					MaxArchiveFiles = 2,
					ArchiveNumbering = ArchiveNumberingMode.Rolling,
					Layout = new SimpleLayout(@"${date:format=yyyy-MM-dd HH\:mm\:ss.fff} ${level} ${message}"),
					ArchiveOldFileOnStartup = true,
					BufferSize = 65536,
					DeleteOldFileOnStartup = true,
					AutoFlush = false,
				};

			var retryWrapper = new NLog.Targets.Wrappers.RetryingTargetWrapper(name + "Retry", fileTarget, 5, 100);
			return new NLog.Targets.Wrappers.AsyncTargetWrapper(name + "AsyncWrapper", retryWrapper);
		}


        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			Logger.Error(e.ExceptionObject);
			// Writes the error file and, because the exit code is non-zero, shows a message and
			// ends the process with -100.
			PrintExceptionToFile((Exception)e.ExceptionObject, -100);
		}

        private string DecideMainServerRootDir()
		{
            try
			{
				// In sync mode this uses the first server marked main, or the one with IntId 1,
				// plus the app system; when none exists, First throws and the local root is used.
				return
                    GTGlobals.AppStatus.Contains(GTAppStates.SyncMode)
						? Path.Combine(GTGlobals.GetSyncServer.First(x => x.IsMain || x.IntId == 1).TxtPath,
							GTAppUtil.GetAppSystem())
                        : GTAppUtil.GetRootDir();
			}
			catch (Exception ex)
			{
				Logger.Debug(ex);
                return GTAppUtil.GetRootDir();
			}
        }

		private string DecideRootDir(string syncDestination)
		{
            // The local sync copy is the root only when sync is enabled and the destination is
            // non-empty, for example D:\gt with app system prod gives D:\gt\prod.
            return GTGlobals.AppStatus.Contains(GTAppStates.SyncEnabled) && !syncDestination.IsEmpty()
				? Path.Combine(syncDestination, GTAppUtil.GetAppSystem())
                : GTAppUtil.GetRootDir();
        }

		private string DecideServerRootDir()
		{
			try
			{
                // Unlike DecideMainServerRootDir, this takes the first configured server, whether
                // or not it is the main one.
                return
                    GTGlobals.AppStatus.Contains(GTAppStates.SyncMode)
						? Path.Combine(GTGlobals.GetSyncServer.First().TxtPath, GTAppUtil.GetAppSystem())
                        : GTAppUtil.GetRootDir();
			}
			catch (Exception ex)
			{
				Logger.Debug(ex);
                return GTAppUtil.GetRootDir();
			}
		}

        private static void DoRestartToLocal()
        {
            Messenger.Default.Send(new GTOpenProgressDialogMessage(global::Shared.Const.GTShowMessageConst.RestartLocal, GTLangUtil.GetTranslation("Dialog_SwitchToLocal")));
            for (var i = 5; i > 0; i--)
            {
                // Progress runs 1.0, 0.8, 0.6, 0.4, 0.2 for i = 5 down to 1, one step per second,
                // followed by a final 0.
                var progress = 0.2 * i;
                Messenger.Default.Send(new GTShowProgressDialogMessage(global::Shared.Const.GTShowMessageConst.RestartLocal,
                    string.Format(GTLangUtil.GetTranslation(DialogRestartIn), i), progress));
                Thread.Sleep(1000);
            }

            Messenger.Default.Send(new GTShowProgressDialogMessage(global::Shared.Const.GTShowMessageConst.RestartLocal,
                    string.Format(GTLangUtil.GetTranslation(DialogRestartIn), 0), 0d));

            // With false, Restart keeps the current working directory for the batch file; the
            // executable still comes from the local copy when sync is active.
            Restart(false);
        }

        /// <summary>
        /// Opens the database with up to three attempts: the current file, then a .bak from the
        /// user app folder copied into its place, then a copy from the last known sync server. With no
        /// recorded server or a failed copy, the user is told and the process ends with -1.
        /// </summary>
        private static void DoStartingDatabase()
		{
			try
			{
				StartingDatabase();
			}
			catch (Exception ex)
			{
				Logger.Debug(ex);
				Logger.Info("Looking for backup db");

				// Look for backup db
				try
				{
					var path = DataBase.DatabasePath;
					// The backup is looked for in the user app folder for the current stage, named
					// after the database file plus .bak, for example sut.db.bak.
					var bakPath = Path.Combine(GTStageUtil.GetUserAppFolderWithStage(true), Path.GetFileName(path) + ".bak");
					// The backup replaces the file that failed; without one this step throws and
					// falls through to the server copy.
					File.Copy(bakPath, path, true);
					StartingDatabase();
				}
				catch (Exception backupError)
				{
					Logger.Debug(backupError);
					Logger.Info("Looking for old sync server");
					// Look for old sync server
					var lastInfo = GTGlobals.GardenorConfig.GetLastSyncServer();
					if (lastInfo == null)
					{
						Logger.Error("Database corrupt and no sync server found");
						ShowDatabaseCorrupt();
						return;
					}

					Logger.Info("Get database from sync server {0}", lastInfo.ServerPath);
					// The database file of the same name is copied from the remote database folder
					// of that server over the local file.
					var dbFolder = GTAppUtil.GetDatabaseFolder(lastInfo.ServerPath, isRemote: true);

					// copy dbFromMain
					try
					{
						File.Copy(Path.Combine(dbFolder, Path.GetFileName(DataBase.DatabasePath) ?? ShowDatabaseCorrupt()),
							DataBase.DatabasePath, true);
					}
					catch (Exception serverCopyError)
					{
						Logger.Debug(serverCopyError);
						Logger.Error("Database corrupt and no sync server found");
						ShowDatabaseCorrupt();
						return;
					}

					// This third attempt is not wrapped in a try here.
					StartingDatabase();
				}
			}
		}

		/// <summary>
		/// Writes the embedded x64 interop bytes as x64\SQLite.Interop.dll next to the executable;
		/// it returns false when an exception occurs.
		/// </summary>
		private static bool ExtractSqliteDll()
		{
			Logger.Info("Extracting Sqlite.Interop.dll");
			bool ret = false;
			try
			{
				ret = GTResourceExtractor.Extract(GARDENOR.Properties.Resources.SQLite_Interop_x64,
						Path.Combine(Directory.GetParent(GTAppUtil.GetExecutable()).FullName, "x64"), "SQLite.Interop.dll", false);
			}
			catch (Exception ex)
			{
				Logger.Error("Can not wirte Sqlite.Interop.dll");
				Logger.Debug(ex);
			}
			Logger.Info("Extracted Sqlite.Interop.dll");
			return ret;
		}

		/// <summary>
		/// Collects ids of running GARDENOR.exe processes whose command line contains this executable's
		/// path, so copies started from other folders are left alone. Entries whose name or command
		/// line cannot be read throw and are skipped. An empty list makes callers kill by image
		/// name instead.
		/// </summary>
		private static IEnumerable<string> GetPidForCurrentExecutable()
		{
			var pids = new List<string>();

			// Enumerates every process through WMI's Win32_Process class and keeps only
			// GARDENOR.exe entries.
			var mgmtClass = new ManagementClass("Win32_Process");
			foreach (ManagementObject p in mgmtClass.GetInstances())
			{
				try
				{
					if (!p["Name"].Equals(GardenorExe))
					{
						continue;
					}
					var pid = p["ProcessId"].ToString();
					// Surrounding quotes are trimmed before the command line is searched for the
					// full executable path.
					var cmdLine = p["CommandLine"].ToString().Trim('"');
					if (!cmdLine.Contains(GTAppUtil.GetExecutable()))
					{
						continue;
					}
					pids.Add(pid);
				}
				catch
				{
				}
			}
			return pids;
		}

		private void Init(object sender, StartupEventArgs e)
		{
            // Order: configuration sets the status flags, connections and the autostart entry
            // follow, then the UI decision reads Gui or Admin.
            ConfigureApplication();
            ConnectStoolsLwTask();
			CheckAutoStart();
			Logger.Info("Starting Application");
			try
			{
                // Admins always get the window, even when UiStatus sent NoGui.
                if (GTGlobals.AppStatus.Contains(GTAppStates.Gui) || GTGlobals.AppStatus.Contains(GTAppStates.Admin))
				{
					Logger.Info("Starting UI");
					StartGui();
					Logger.Info("UI started");
				}
				else
				{
					Logger.Info("Starting without UI");
					// Without a window, the locator and the main view model, which answers the
					// dialog messages whose callbacks build and start the projects, are created
					// directly, and the rendered message is sent by hand, which triggers
					// AfterGuiLoaded.
					_ = new GTViewModelLocator().MainViewModel;
					Messenger.Default.Send(new GTWindowRenderedMessage());
					Messenger.Default.Send(new GTLoadProjectsMessage());
				}
			}
			catch (Exception ex)
			{
				Logger.Error(ex);
				// Any failure while starting the UI or the headless path is logged, then the
				// process waits one second and exits with -1.
				Thread.Sleep(1000);
				Environment.Exit(-1);
			}
			// Environment variables are set only after the UI or headless start has returned.
			SetEnvironmentVariables();
		}
        #endregion
        private void Prepare()
		{
			// DispatcherHelper is initialized first, because later steps marshal Environment.Exit
			// to the UI thread through it.
			DispatcherHelper.Initialize();

			try
			{
				SystemEvents.SessionEnding += SystemEvents_SessionEnding;

				// The logging configuration is built on a background task while the
				// running-instance check happens; its Result is applied only when no other
				// instance answers.
				var configLoggerTask = Task<LoggingConfiguration>.Factory.StartNew(() =>
				{
					var config = new LoggingConfiguration();

					// A missing user home stops the program with -99, since the log files live
					// there.
					var folder = GTAppUtil.GetUserHome();
					if (!Directory.Exists(folder))
					{
						MessageBox.Show("Path " + folder + " does not exits.\nPlease contact your administrator",
							"Error User Home not exists",
							MessageBoxButton.OK, MessageBoxImage.Error);
						Environment.Exit(-99);
					}

					var asyncLog = CreateAsyncLogger(Path.Combine(folder, GTGlobals.LogfileName), "Program");
					var syncLog = CreateAsyncLogger(Path.Combine(GTAppUtil.GetUserHome(), GTGlobals.SyncLogfileName), "Sync");
					// As --debug as parameter?
					if (GTGlobals.CmdArgs.ContainsKey("gardenor:debug"))
					{
						// Rules apply in order: the sync rule is final, so GARDENOR.Sync.*
						// messages go only to the sync file and never reach the console or program
						// log. With gardenor:debug, every other logger writes from Debug up;
						// otherwise only GARDENOR.* and Shared.* reach the program file from Info
						// up.
						config.AddRule(LogLevel.Debug, LogLevel.Fatal, syncLog, "GARDENOR.Sync.*", true);
						config.AddRule(LogLevel.Debug, LogLevel.Fatal, new ColoredConsoleTarget("logconsole"));
						config.AddRule(LogLevel.Debug, LogLevel.Fatal, asyncLog, "*");
					}
					else
					{
						config.AddRule(LogLevel.Info, LogLevel.Fatal, syncLog, "GARDENOR.Sync.*", true);
						config.AddRule(LogLevel.Info, LogLevel.Fatal, new ColoredConsoleTarget("logconsole"));
						config.AddRule(LogLevel.Info, LogLevel.Fatal, asyncLog, "GARDENOR.*");
						config.AddRule(LogLevel.Info, LogLevel.Fatal, asyncLog, "Shared.*");
					}
					return config;
				});

				// A running instance that answers takes over and this process ends with code 0
				// inside ApplicationFound or right after it.
				if (GTGlobals.StarterAppSender != null && GTGlobals.StarterAppSender.InvokeAreYouTHere())
				{
					ApplicationFound();
					Environment.Exit(0);
					return;
				}

				// Blocks until the background task has built the configuration.
				LogManager.Configuration = configLoggerTask.Result;

				try
				{
					// Check if license are borrowed
					var hklm = GTRegistryReaderUtil.ReadCurrentUser("Software\\FLEXlm License Manager\\Borrow\\");
					// Any value name under the current user's borrow key containing the given
					// fragment marks Borrow; read errors are ignored.
					if (hklm?.GetValueNames().Any(x => x.Contains($"d8801022")) == true)
						Messenger.Default.Send(new GTAddAppStatus(GTAppStates.Borrow));
				}
				catch
				{
					// ignored
				}
			}
			catch (Exception ex)
			{
				// Any other failure during preparation ends the process with -9 through
				// PrintExceptionToFile.
				PrintExceptionToFile(ex, -9);
			}
		}

		/// <summary>
		/// Appends the exception and all inner exceptions to gardenor_error.log in the user home. When
		/// SendErrorResult is Yes, that file is copied to the main server's _ErrorLog folder, and
		/// copy failures are ignored. A non-zero exitCode then tells the user and ends the process
		/// with that code.
		/// </summary>
		private static void PrintExceptionToFile(Exception ex, int exitCode = 0)
		{
			var errLogPath = Path.Combine(GTAppUtil.GetUserHome(), "gardenor_error.log");
			var app = typeof(App).Assembly;
			var info = FileVersionInfo.GetVersionInfo(app.Location);
			using (var errLog = new StreamWriter(errLogPath, true))
			{
				errLog.WriteLine("-----------------------------------------------------------------------------");
				errLog.WriteLine("Date : " + DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture));
				errLog.WriteLine($"Version: {typeof(App).Assembly.GetName().Version}");
				errLog.WriteLine("Build: " + info.FileVersion);
				errLog.WriteLine();

				// Walks the InnerException chain, writing the type, message and stack trace of
				// each level.
				while (ex != null)
				{
					errLog.WriteLine(ex.GetType().FullName);
					errLog.WriteLine("Message : " + ex.Message);
					errLog.WriteLine("StackTrace : " + ex.StackTrace);
					ex = ex.InnerException;
				}

				// Flushed before the copy below, so the server copy contains this entry.
				errLog.Flush();

                try
                {
                    if (GTGlobals.SystemEnv.SendErrorResult == global::Shared.Enums.SUT.GTYesNo.Yes)
                    {
                        // The copy lands in <main server>\<app
                        // system>\serveronly\_ErrorLog\<machine name>.log and overwrites the
                        // previous copy from this machine.
                        var logPath = Path.Combine( GTGlobals.GetSyncServer.First(x => x.IsMain).TxtPath, GTAppUtil.GetAppSystem(), "serveronly", "_ErrorLog");
                        Directory.CreateDirectory(logPath);
                        var logLocalFile = Path.Combine(logPath, Environment.MachineName + ".log");
                        File.Copy(errLogPath, logLocalFile, true);
                    }
                }catch { }
                // With the default exit code 0 the error is only recorded and the process keeps
                // running.
                if (exitCode != 0)
				{
					MessageBox.Show("Unexpected error occurred. " +
						$"See {errLogPath} for more information. " +
							"GENIUS TOOLS Starter will terminate.", "Error occurred",
						MessageBoxButton.OK);
					Environment.Exit(exitCode);
				}
			}
		}

		private static void PrintLogHeader()
		{
			// No header is logged when another instance answers.
			if (GTGlobals.StarterAppSender?.InvokeAreYouTHere() == true)
			{
				return;
			}

			Logger.Info("*{0}*", new string('*', 66));
            Logger.Info("*{0}*", new string(' ', 66));
            Logger.Info("*{0}*", new string(' ', 66));

            var text = "GENIUS TOOLS " + (GTGlobals.CmdArgs.ContainsKey("gardenor:admin") ? "Project Configurator" : "Starter");
            var text2 = "* " + new string(' ', (64 - text.Length) / 2) + text + new string(' ', (64 - text.Length) / 2);
            Logger.Info(HeaderFormat, text2, new string(' ', 66 - text2.Length));
            
            var app = Assembly.GetExecutingAssembly();
			var info = FileVersionInfo.GetVersionInfo(app.Location);
            var text3 = $"Version: {typeof(App).Assembly.GetName().Version}";
            var text4 = "Build: " + info.FileVersion;
            var text3S = "* " + new string(' ', (64 - text3.Length) / 2) + text3 + new string(' ', (64 - text3.Length) / 2);
            var text4S = "* " + new string(' ', (64 - text4.Length) / 2) + text4 + new string(' ', (64 - text4.Length) / 2);
            Logger.Info(HeaderFormat, text3S, new string(' ', 66 - text3S.Length));
            Logger.Info(HeaderFormat, text4S, new string(' ', 66 - text4S.Length));
            Logger.Info("*{0}*", new string(' ', 66));
            
            var text5 = "Mode: " + GTAppUtil.GetAppSystemCapitalized();
            var text5S = "* " + new string(' ', (64 - text5.Length) / 2) + text5 + new string(' ', (64 - text5.Length) / 2);
            Logger.Info(HeaderFormat, text5S, new string(' ', 66 - text5S.Length));
            Logger.Info("*{0}*", new string(' ', 66));
            
            // The current date and time in the general "G" format of the current culture.
            var text6 = $"{DateTime.Now:G}";
            var text6S = "* " + new string(' ', (64 - text6.Length) / 2) + text6 + new string(' ', (64 - text6.Length) / 2);
            Logger.Info(HeaderFormat, text6S, new string(' ', 66 - text6S.Length));

            Logger.Info("*{0}*", new string(' ', 66));
            Logger.Info("*{0}*", new string('*', 66));

            Logger.Info("Computername: {0}", Environment.MachineName);
			Logger.Info("Username: {0}", Environment.UserName);
			Logger.Info("Start command {0}", string.Join(" ", Environment.GetCommandLineArgs()));
		}

		private static void Restart(GTDoRestartMessage obj)
		{
			// UseCurrentEnv picks the directory: true means the local sync copy, false the current
			// working directory.
			Restart(obj.UseCurrentEnv);
		}

		private static void Restart(bool useCurrentDir)
		{
			Logger.Info("Doing restart");
			// The db and gardenor:restartDelay arguments go onto the new command line, so the
			// relaunched process opens the same database file.
			GTGlobals.CmdArgs.SetCommandArg("db", Path.GetFileName(DataBase.DatabasePath));
			Logger.Info("Using db {0}", Path.GetFileName(DataBase.DatabasePath));
			// The relaunch command line carries gardenor:restartDelay set to 1000.
			GTGlobals.CmdArgs.SetCommandArg("gardenor:restartDelay", "1000");

			// A new batch file is written for each restart and deletes itself as its last command.
			var batchFile = GTAppUtil.GetRandomBatchFile();

			// The pids are collected now, while this process is still running, so the batch file
			// can kill exactly these processes later.
			var pids = GetPidForCurrentExecutable().ToList();
			// Despite the parameter name, false keeps Environment.CurrentDirectory and true
			// switches to <sync destination>\<app system>.
			var dir = !useCurrentDir
					? Environment.CurrentDirectory
					: Path.Combine(GTGlobals.SystemEnv.SyncDestinationResolved, GTAppUtil.GetAppSystem());

			using (TextWriter wrt = new StreamWriter(batchFile, false, new System.Text.UTF8Encoding(false), 65536))
			{
				wrt.WriteLine("@echo off");
				// CHCP 65001 switches the console to UTF-8, matching the BOM-less UTF-8 encoding
				// of the batch file, so paths with non-ASCII characters survive.
				wrt.WriteLine("CHCP 65001");
				// The batch waits 8 seconds, which gives this process time to handle
				// GTShutdownMessage, and then kills whatever is left.
				wrt.WriteLine("TIMEOUT /t 8 /nobreak > NUL");
				// Without matching pids, every GARDENOR.exe process is killed by image name.
				if (pids.IsNullOrEmpty())
					wrt.WriteLine("taskkill /F /IM " + GardenorExe + "  > nul");
				else
				{
					foreach (var pid in pids)
					{
						wrt.WriteLine("taskkill /pid " + pid + "  /F > nul");
					}
				}
				wrt.WriteLine("CD /D \"{0}\"", dir);
				// With active sync the relaunch uses the executable of the local copy, otherwise
				// the current executable, each with the current command arguments including db.
				if (GTGlobals.SystemEnv.SyncActive == global::Shared.Enums.SUT.GTYesNo.Yes)
					wrt.WriteLine("call \"" +
					              GTAppUtil.GetExecutable(Path.Combine(GTGlobals.SystemEnv.SyncDestinationResolved,
					                  GTAppUtil.GetAppSystem())) + "\" " +
					              GTGlobals.CmdArgs.CommandArgsToString(false));
				else
					wrt.WriteLine("call \"" + GTAppUtil.GetExecutable() + "\" " +
					              GTGlobals.CmdArgs.CommandArgsToString(false));
				wrt.WriteLine("DEL \"{0}\"", batchFile);
			}

			var info = new ProcessStartInfo(batchFile)
			{
				CreateNoWindow = true,
				UseShellExecute = false,
				Arguments = GTGlobals.CmdArgs.CommandArgsToString(false),
				WorkingDirectory = dir
			};

			Process.Start(info);
			// Starts the close path registered in ConfigureAdmin or ConfigureStarter.
			Messenger.Default.Send(new GTShutdownMessage());
		}

		/// <summary>
		/// Blocks the messenger caller for 5 seconds plus a 5-second countdown. It then starts
		/// GARDENORUpdater from a background thread, which exits the process once the updater is
		/// launched. The new command line carries the message's database and gardenor:minimized=true.
		/// </summary>
		private static void RestartApplication(GTRestartMessage obj)
		{
			// Runs on the thread that sends GTRestartMessage and blocks it for about ten seconds
			// in total.
			Thread.Sleep(5000);
			Messenger.Default.Send(new GTOpenProgressDialogMessage(global::Shared.Const.GTShowMessageConst.RestartLocal, GTLangUtil.GetTranslation("Dialog_PreparingRestart")));
			GTGlobals.CmdArgs.SetCommandArg("db", obj.Database);
			Logger.Info("Using db {0}", obj.Database);
            try
            {
                // Sets gardenor:minimized to exactly "true", the value ConfigureApplication tests
                // for on the relaunch.
                GTGlobals.CmdArgs.SetCommandArg("gardenor:minimized", "true");
                Logger.Info("Restarting minimized");
            }
            catch { }

            Logger.Info("Waiting for {0} seconds.", 5);
			for (var i = 5; i > 0; i--)
			{
				var progress = 0.2 * i;
                Messenger.Default.Send(new GTShowProgressDialogMessage(global::Shared.Const.GTShowMessageConst.RestartLocal, string.Format(GTLangUtil.GetTranslation(DialogRestartIn), i), progress));
                Thread.Sleep(1000);
			}
            Messenger.Default.Send(new GTShowProgressDialogMessage(global::Shared.Const.GTShowMessageConst.RestartLocal, string.Format(GTLangUtil.GetTranslation(DialogRestartIn), 0), 0d));
            // The updater is started from a background thread, so it does not keep the process
            // alive.
            var starter = new Thread(() => RestartThread(obj)) { IsBackground = true };
			starter.Start();
		}

		private static void RestartThread(GTRestartMessage obj)
		{
			// GARDENORUpdater.exe must sit next to obj.Executable; a path without a directory part
			// throws.
			var starterUpdater = Path.Combine(Path.GetDirectoryName(obj.Executable) ?? throw new InvalidOperationException(), "GARDENORUpdater.exe");
			// The arguments include the db and gardenor:minimized values set in
			// RestartApplication.
			var arguments = GTGlobals.CmdArgs.CommandArgsToString(false);
			Logger.Info("Starting GARDENORUpdater with command args {0}", arguments);
			// The working directory is the parent of <sync destination>\<app system>, which is the
			// sync destination itself, for example D:\gt for D:\gt\prod.
			var info = new ProcessStartInfo(starterUpdater)
			{
				CreateNoWindow = false,
				UseShellExecute = false,
				Arguments = arguments,
				WorkingDirectory = Path.GetDirectoryName(Path.Combine(GTGlobals.SystemEnv.SyncDestinationResolved, GTAppUtil.GetAppSystem())) ?? throw new InvalidOperationException()
			};
			Process.Start(info);
			Logger.Info("Shutting down");
			// The exit runs on the UI thread once the updater has been started.
			DispatcherHelper.CheckBeginInvokeOnUI(() => Environment.Exit(0));
		}

		private void SearchWindowAndCloseCurrent()
		{
			try
			{
				// Errors while bringing the running window to the front are ignored; the process
				// exits with 0 in every case.
				GTGlobals.StarterAppSender?.InvokeBringToForeGround();
			}
			catch
			{
				// ignored
			}
			Environment.Exit(0);
		}

		private static void SelfDestruction()
		{
			var dir = Path.Combine(GTGlobals.SystemEnv.SyncDestinationResolved, GTAppUtil.GetAppSystem());
			if (!GTFileUtil.DirectoryExists(dir))
				return;

			// Nothing is deleted when CheckSafeFolder rejects the local app-system folder.
			if (!GTFileUtil.CheckSafeFolder(dir))
			{
				Logger.Info("Not safe to delete folder {0}", dir);
				Logger.Info("Stopping self destruction");
				return;
			}

			var batchFile = GTAppUtil.GetRandomBatchFile();
			var pids = GetPidForCurrentExecutable().ToList();

			using (StreamWriter writer = new StreamWriter(batchFile))
			{
				writer.WriteLine("@ECHO OFF");
				writer.WriteLine("CHCP 65001");
				// Processes are killed before the 20-second wait, then the whole <sync
				// destination>\<app system> folder is removed quietly with RD /S /Q.
				if (pids.IsNullOrEmpty())
					writer.WriteLine("taskkill /F /IM " + GardenorExe + "  > nul");
				else
				{
					foreach (var pid in pids)
					{
						writer.WriteLine("taskkill /pid " + pid + "  /F > nul");
					}
				}
				writer.WriteLine("TIMEOUT /t 20 /nobreak > NUL");
				writer.WriteLine("@RD /S /Q \"" + dir + "\"");
			}

			// The batch runs hidden, in the sync destination, the parent of the folder being
			// removed.
			var info = new ProcessStartInfo(batchFile)
			{
				CreateNoWindow = true,
				UseShellExecute = false,
				Arguments = GTGlobals.CmdArgs.CommandArgsToString(false),
				WorkingDirectory = GTGlobals.SystemEnv.SyncDestinationResolved
			};

			Process.Start(info);
			// The process exits on the UI thread right after the batch starts; the batch's kill
			// step ends any other matching process.
			DispatcherHelper.CheckBeginInvokeOnUI(() => Environment.Exit(0));
		}

		private void SetEnvironmentVariables()
		{
		    // The variables are set on this process, so child processes started from here on
		    // inherit them.
		    GTEnvironmentUtil.SetUnitEnvironmentVariables();

            // Group names have special characters removed; when no computer or user group is
            // found, the variable is an empty string.
            Environment.SetEnvironmentVariable("GARDENOR_COMPUTER_GROUP", GTDataBase.GetInstance().GetComputerGroupForCurrentMachine()?.TxtComputerGroupName.RemoveSpecialCharacters() ?? string.Empty);
			Environment.SetEnvironmentVariable("GARDENOR_USER_GROUP", GTDataBase.GetInstance().GetUserGroupForCurrentUser()?.TxtUserGroupName.RemoveSpecialCharacters() ?? string.Empty);

			// GARDENOR_ROOT_DIR and GARDENOR_CFG_LW both get this root; GARDENOR_SERVER_DIR and
			// GARDENOR_MAIN_SERVER_DIR can differ when the first server is not the main one.
			var rootDir = DecideRootDir(GTGlobals.SystemEnv.SyncDestinationResolved);
			Environment.SetEnvironmentVariable("GT_LIC_SERVER", GTGlobals.LicenseManager.LicServer);
			Environment.SetEnvironmentVariable("GARDENOR_ROOT_DIR", rootDir);
			Environment.SetEnvironmentVariable("GARDENOR_SERVERONLY_DIR",
				Path.Combine(DecideMainServerRootDir(), "serveronly"));
			Environment.SetEnvironmentVariable("GARDENOR_CFG_LW", rootDir);
			Environment.SetEnvironmentVariable("GARDENOR_ENV_NAME", GTAppUtil.GetAppSystem());
			Environment.SetEnvironmentVariable("GARDENOR_SERVER_DIR", DecideServerRootDir());
            Environment.SetEnvironmentVariable("GARDENOR_MAIN_SERVER_DIR", DecideMainServerRootDir());
        }

		/// <summary>
		/// Ends the process with code 0 after the message box is closed.
		/// </summary>
		private static void ShowAccessDenied()
		{
			MessageBox.Show(GTLangUtil.GetTranslation("Access_Denied"), "Error",
				MessageBoxButton.OK);
			Environment.Exit(0);
		}

		/// <summary>
		/// Returns a string only so it can appear inside an expression, as in the ?? in
		/// DoStartingDatabase; Environment.Exit ends the process before the return.
		/// </summary>
		private static string ShowDatabaseCorrupt()
		{
			MessageBox.Show("Database not found or corrupt. Please create a new with GTSA");
			Environment.Exit(-1);
			return null;
		}

		private static void StarterCloseApplication(GTShutdownMessage obj)
		{
			// The pre-shutdown message carries no callback here, and the process exits right after
			// it has been sent.
			Messenger.Default.Send(new GTPreShutdownMessage());
			Environment.Exit(0);
		}

		/// <summary>
		/// Wnd stays null in headless mode.
		/// </summary>
		private void StartGui()
		{
			Wnd = new MainWindow();
			Wnd.Show();
		}

		private static void StartingDatabase()
		{
			// Switches to the sut.db file resolved by GTAppUtil; admins then also copy the
			// database from the main server.
			DataBase.ChangeDatabase(GTAppUtil.GetDatabaseFile("sut.db"));
			if (GTGlobals.AppStatus.Contains(GTAppStates.Admin))
				DataBase.CopyDbFromMain();
			Logger.Info("Finished starting Database");
		}

		private static void SystemEvents_SessionEnding(object sender, SessionEndingEventArgs e)
		{
			// Admins shut down through GTShutdownMessage and its pre-shutdown path, while other
			// users exit at once with code 0.
			if (GTGlobals.AppStatus.Contains(GTAppStates.Admin))
				Messenger.Default.Send(new GTShutdownMessage());
            else
                Environment.Exit(0);
		}
	}
}
