/*
 * Holds application-wide static state: command-line arguments, configuration, license manager, app
 * status, sync servers, system environment, AutoMapper and the feature statuses read from the
 * database. Init must run first because it creates the command-line handler that SyncLogfileName
 * and the license manager read; repeat calls do nothing. Most members are created lazily and
 * cached in static fields, and the Reset methods clear those caches so the next read recomputes.
 * Configure starts AutoMapper setup on a background task and Mapper blocks on it.
 * CheckAdvancedExtensions gates actions on the AdvancedExt status and offers a database upgrade
 * when it is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using GalaSoft.MvvmLight.Messaging;
using GARDENOR.Comm;
using GARDENOR.Core.DApp;
using GARDENOR.License;
using GARDENOR.Shared.Config;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.Lics;
using GARDENOR.Shared.Msg;
using GARDENOR.Shared.Quartz;
using GARDENOR.Shared.Util;
using GARDENOR.Sync;
using MahApps.Metro.Controls.Dialogs;
using Shared;
using Shared.AppStatus;
using Shared.Config;
using Shared.DApp.Generic;
using Shared.DB.DTO;
using Shared.DB.Enums;
using Shared.Extensions;
using Shared.Messages;
using Shared.Themes;
using Shared.Util;

namespace GARDENOR
{
    public class GTGlobals : GTAbstractGlobals
    {
        /// <summary>
        /// Guards only the creation of the app status handler and the license manager.
        /// </summary>
        private static readonly object Lock = new object();
        private static GTAppStatusHandler _appStatus;
        /// <summary>
        /// Set at the end of Init, so later Init calls return true without parsing arguments again.
        /// </summary>
        private static bool _isInit;
        private static List<GTSyncServerDto> _syncServer;
        private static GTUserCustomizations _userCustomization;
        private static GTLicenseManager _licenseManager;
        private static GTConfigDb _gardenorConfig;
        private static GTUserRights _userRights;
        private static GTTblSystemEnvDto _systemEnv;
        private static GTAppDefinitionBuilder _appDefBuilder;
        private static List<GTGardenorStatus> _gardenorStati;
        private static GTBorrowedLicHolder _borrowedLicHolder;
        /// <summary>
        /// Started by Configure; reading Mapper before Configure has run dereferences a null task.
        /// </summary>
        private static Task<IMapper> _mapperTask;
        private static IMapper _mapper;

        public static GTAppDefinitionBuilder AppDefBuilder => _appDefBuilder ?? (_appDefBuilder = new GTAppDefinitionBuilder());

        /// <summary>
        /// Locked: GTUserMessageService's messengers ask for it from a worker thread while Init
        /// runs, and a second handler would keep states of its own.
        /// </summary>
        public static GTAppStatusHandler AppStatus
        {
            get { lock (Lock) return _appStatus ?? (_appStatus = new GTAppStatusHandler()); }
        }

        public static GTBorrowedLicHolder BorrowedLicHolder => _borrowedLicHolder ?? (_borrowedLicHolder = new GTBorrowedLicHolder());

        public static string CurrentProjectCollection { get; set; }

        public static string CurrentWindowsLang { get; internal set; }

        public static GTFileSyncerJob FileSyncerJob { get; set; }

        /// <summary>
        /// Cached until ResetSyncServer clears it or SetTestEnv replaces it.
        /// </summary>
        public static List<GTSyncServerDto> GetSyncServer => _syncServer ?? (_syncServer = GTSyncServerUtil.GetCurrentSyncServerList());

        public static GTConfigDb GardenorConfig => _gardenorConfig ?? (_gardenorConfig = GTConfigDb.Instance);
        
        /// <summary>
        /// Loaded once from the database; a failed load caches an empty list until
        /// ResetGardenorStati or WarnUserAdvExt clears it.
        /// </summary>
        public static IEnumerable<GTGardenorStatus> GardeNorStati => _gardenorStati ?? (_gardenorStati = ResolveGardenorAppStati());

        public static bool HasAdvExtLic { get; set; }

        public static bool HasMultiUnits { get; set; }

        /// <summary>
        /// Every read goes through the lock, even after the manager exists.
        /// </summary>
        public static GTLicenseManager LicenseManager => InitLicManager();

        /// <summary>
        /// Result blocks until the AutoMapper configuration finishes; a failure in that task is
        /// rethrown as an AggregateException.
        /// </summary>
        public static IMapper Mapper => _mapper ?? (_mapper = _mapperTask.Result);

        public static GTCommReceiver StarterAppReceiver { get; private set; }

        public static GTCommSender StarterAppSender { get; private set; }

        /// <summary>
        /// Depends on CmdArgs, so it is valid only after Init; with gardenor:admin it gives
        /// "gardenor-conf-&lt;system&gt;-sync.log".
        /// </summary>
        public static string SyncLogfileName => "gardenor-"+ (CmdArgs.ContainsKey("gardenor:admin") ? "conf" : "starter") + "-" + GTAppUtil.GetAppSystem() + "-sync.log";

        public static GTTblSystemEnvDto SystemEnv => _systemEnv ?? (_systemEnv = GTSystemEnvUtil.MergeSystemEnvs(new GTTblSystemEnvDto()));

        public static GTUserMessageService UserMsgService { get; } = new GTUserMessageService();

        public static List<GTSyncServerDto> TestSyncServer { get; set; }

        public static GTUserCustomizations UserCustomization => _userCustomization ?? (_userCustomization = new GTUserCustomizations());

        public static GTUserRights UserRights => _userRights ?? (_userRights = new GTUserRights());

        /// <summary>
        /// If AdvancedExt is present, the action runs at once with Affirmative; otherwise it runs
        /// later with the user's dialog answer. A failure reading the statuses counts as the status
        /// being absent.
        /// </summary>
        public static void CheckAdvancedExtensions(string title, string msg, Action<MessageDialogResult> action)
        {
            try
            {
                if (!GardeNorStati.Contains(GTGardenorStatus.AdvancedExt))
                {
                    WarnUserAdvExt(title, msg, action);
                    return;
                }
            }
            catch
            {
                WarnUserAdvExt(title, msg, action);
                return;
            }
            action(MessageDialogResult.Affirmative);
        }

        public static void Configure()
        {
            _mapperTask = Task.Factory.StartNew(GTAutoMapperConfiguration.Configure);
        }

        public static void GardenorConfigInit() { _gardenorConfig = GTConfigDb.Instance;
        }

        public static bool Init(string lightThemeXml, string darkThemeXml)
        {
            if (_isInit)
                return true;
            
            // A failing theme switcher is ignored and ThemeManager is left unset.
            try { ThemeManager = new GTThemeSwitcher(lightThemeXml, darkThemeXml); } catch { }
            
            CmdArgsField = new GTCmdArgHandler();
            // The handler must be filled here before the GetCmdArg and ContainsKey calls below.
            CmdArgs.CreateCommandLineArgs(Environment.GetCommandLineArgs());
            ConfigImpl = new GTConfig();

            // The value is a delay in milliseconds that blocks the calling thread; "2500" sleeps
            // 2.5 s, and a value that does not parse sleeps 1000 ms.
            var delay = CmdArgs.GetCmdArg("gardenor:restartDelay");
            if (!delay.IsEmpty())
            {
                try
                {
                    Logger.Info("Delay start {0}", delay);
                    Thread.Sleep(int.Parse(delay));
                }
                catch
                {
                    Thread.Sleep(1000);
                }
            }
            
            // A failure is only logged and StarterAppSender stays null.
            try { StarterAppSender = new GTCommSender(CmdArgs.ContainsKey("gardenor:admin") ? "conf" : "starter"); } 
            catch(Exception e) {Logger.Debug(e); }
            
            // Admin gives for example gardenor-conf-<system>.log, otherwise
            // gardenor-starter-<system>.log, matching SyncLogfileName.
            LogfileName = "gardenor-"+(CmdArgs.ContainsKey("gardenor:admin") ? "conf" : "starter")+"-" + GTAppUtil.GetAppSystem() + ".log";
            // Replaces any builder that AppDefBuilder may already have created lazily.
            _appDefBuilder = new GTAppDefinitionBuilder();
            // Reading the property creates the status handler before Init is marked done.
            _ = AppStatus;
            _isInit = true;
            return true;
        }
        
        public static void ResetGardenorStati()
        {
            _gardenorStati = null;
        }
        
        public static void ResetSyncServer()
        {
            _syncServer = null;
        }

        public static void ResetSystemEnvs()
        {
            _systemEnv = null;
            // The discarded read reloads and caches the merged environment right away, not on the
            // next access.
            var env = SystemEnv;
        }
        
        /// <summary>
        /// Later GetSyncServer and SystemEnv reads return these values until ResetSyncServer or
        /// ResetSystemEnvs clears them.
        /// </summary>
        public static void SetTestEnv(List<GTSyncServerDto> syncServer, GTTblSystemEnvDto systemEnvs)
        {
            _syncServer = syncServer;
            _systemEnv = systemEnvs;
        }

        public static void StartSynchronization()
        {
            // The job takes the cached server list and environment; Wait blocks until the
            // scheduler has accepted the job.
            FileSyncerJob = new GTFileSyncerJob(GetSyncServer, SystemEnv);
            var task = GTQuartzScheduler.GetInstance().StartJobAsync(FileSyncerJob.Job, FileSyncerJob.Trigger, true);
            task.Wait();
        }

        public static void StopSynchronization()
        {
            // Requires StartSynchronization to have created FileSyncerJob.
            FileSyncerJob.Stop();
        }

        public static bool UseUnits()
        {
            // True only when AdvancedExt is active, at least one unit exists and the last unit has
            // a config path.
            return GardeNorStati.Contains(GTGardenorStatus.AdvancedExt) && CurrentUnits.Count > 0 && CurrentUnits.Last()?.Unit?.TxtConfigPath != null;
        }

        internal static void StartService()
        {
            // A failing receiver is swallowed, so StarterAppReceiver stays null.
            try { StarterAppReceiver= new GTCommReceiver(); }
            catch { }
        }

        private static GTLicenseManager InitLicManager()
        {
            // Locked so concurrent first calls create only one license manager; the other lazy
            // properties here, AppStatus aside, have no lock.
            lock (Lock)
                return _licenseManager ?? (_licenseManager = new GTLicenseManager(!CmdArgs.GetCmdArg("gardenor:licDebug").IsEmpty()));
        }
        
        /// <summary>
        /// A status counts as enabled only when its TxtValue is empty and its IntValue is 1; a row
        /// with IntValue 1 and a non-empty TxtValue is left out.
        /// </summary>
        private static List<GTGardenorStatus> ResolveGardenorAppStati()
        {
            List<GTGardenorStatus> statIds;
            try
            {
                var stati = GTDataBase.GetInstance().GetAllGardenorStati();
                statIds = stati.Where(status => status.TxtValue.IsEmpty() && status.IntValue == 1).Select(status => status.GardenorStatusType).ToList();
            }
            catch
            {
                statIds = new List<GTGardenorStatus>(0);
            }

            return statIds;
        }

        private static void WarnUserAdvExt(string title, string msg, Action<MessageDialogResult> action)
        {
            Messenger.Default.Send(new GTAskUserMessage(title, msg, MessageDialogStyle.AffirmativeAndNegative, ret =>
            {
                // A backup is saved before the upgrade; a failed upgrade is swallowed and the
                // action still gets Affirmative.
                if (ret == MessageDialogResult.Affirmative)
                {
                    // create backup
                    GTDataBase.GetInstance().SaveBeforeUpgrade();
                    try { GTDataBase.GetInstance().MakeAdvancedExtensions(); }
                    catch { }
                }
                
                // The action runs before the status cache is cleared, so inside it GardeNorStati
                // still shows the old values.
                action(ret);
                
                // tell someone that I changed the db.
                _gardenorStati = null;
                // Its result is not stored, so the cache stays null and the next GardeNorStati
                // read queries the database again.
                ResolveGardenorAppStati();
                // Tells message subscribers that the feature statuses may have changed.
                Messenger.Default.Send(new GTSubscriptionStatusChangedMessage());
            }, GTAskUserMessage.OkCancelDialogSettings));
        }
    }
}
