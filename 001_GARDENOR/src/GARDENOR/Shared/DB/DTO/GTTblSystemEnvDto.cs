/*
 * Holds one system-environment configuration record on top of the shared GTSystemConfiguration
 * base, mostly as GTYesNo tri-state switches, strings for paths, names, URLs and passwords, and
 * nullable numbers. The constructor puts most enum switches into their Inherit member and leaves
 * strings and nullable numbers null, so a fresh object carries no concrete values of its own.
 * SetToDefault then overwrites the same instance with concrete values and returns it, so callers
 * can write new GTTblSystemEnvDto().SetToDefault(). Calling SetToDefault after properties have
 * been assigned replaces those values. TimeoutFlexserverInMilliseconds is the only derived member;
 * it converts the text in TimeoutFlexserver into milliseconds with a fallback.
 */
using Api.Enums.SUT;
using Shared.Enums.SUT;

namespace GARDENOR.Shared.DB.DTO
{
    /// <summary>
    /// The global:: prefix is needed because inside namespace GARDENOR.Shared.DB.DTO a bare Shared
    /// would resolve to GARDENOR.Shared and not to the top-level Shared.DApp namespace that holds
    /// the base class.
    /// </summary>
    public class GTTblSystemEnvDto : global::Shared.DApp.GTSystemConfiguration
    {
        /// <summary>
        /// GTYesNo properties are tri-states whose Inherit member is what the constructor assigns;
        /// SetToDefault switches almost all of them to No.
        /// </summary>
        public GTYesNo AlwaysShowPaa { get; set; }
        public GTYesNo Autostart { get; set; }
        public string BrowserUrls { get; set; }
        public string BuwSmlLibPath { get; set; }
        public GTYesNo CalLicExtensions { get; set; }
        public GTYesNo CompressWs { get; set; }
        public GTConfigFileLocation ConfigFileLocation { get; set; }
        public GTYesNo ConfigInHome { get; set; }
        public GTYesNo CopyConfigPro { get; set; }
        public GTYesNo CopyConfigSup { get; set; }
        public GTYesNo CopyConfigWin { get; set; }
        public GTYesNo CopyConfVal { get; set; }
        public GTYesNo CopyIlinkTemplates { get; set; }
        public GTYesNo CreateDesktopLink { get; set; }
        public GTYesNo CreateStLinks { get; set; }
        public string CreoAgentHome { get; set; }
        /// <summary>
        /// Null after construction; SetToDefault sets 10, below the 14 it gives
        /// MaxLicBorrowDuration.
        /// </summary>
        public int? DefaultLicBorrowDuration { get; set; }
        public GTYesNo DelAllMenuEntries { get; set; }
        public GTYesNo DelConfigProInHome { get; set; }
        public GTYesNo DelConfigProInStart { get; set; }
        public GTYesNo DelConfigProInText { get; set; }
        public GTYesNo DelConfigSupInText { get; set; }
        public GTYesNo DelConfigWinInHome { get; set; }
        public GTYesNo DelConfigWinInStart { get; set; }
        public GTYesNo DelConfigWinInText { get; set; }
        public GTYesNo DeleteConfVal { get; set; }
        /// <summary>
        /// A plain bool, unlike the GTYesNo switches, so it has no Inherit state: both the
        /// constructor and SetToDefault set it to false.
        /// </summary>
        public bool DeleteFromClient { get; set; }
        public GTYesNo DelIlinkTemplates { get; set; }
        public string DesktopLinkArguments { get; set; }
        public string DesktopLinkDisplayName { get; set; }
        public string DesktopLinkExecutionPath { get; set; }
        /// <summary>
        /// Plain bool with no Inherit state; false both after construction and after SetToDefault.
        /// </summary>
        public bool DisableSatServer { get; set; }
        public GTYesNo DisplayCreoSel { get; set; }
        public GTDisplayProjects DisplayInvalidProjects { get; set; }
        public GTYesNo DisplayLangSel { get; set; }
        public GTYesNo EnableProe { get; set; }
        public GTYesNo EnableProi { get; set; }
        public GTYesNo EnableStopBatches { get; set; }
        public GTYesNo EnableWfKeys { get; set; }
        public GTYesNo FilterCreoLang { get; set; }
        public GTYesNo GetLicExtensions { get; set; }
        public GTYesNo GetUsedBy { get; set; }
        public string HelpUrl { get; set; }
        public GTYesNo IeZone { get; set; }
        public string IlinkDataserver { get; set; }
        public GTYesNo IlinkOnProestart { get; set; }
        public GTYesNo IlLang { get; set; }
        /// <summary>
        /// Stays 0 after construction but SetToDefault sets it to -1, so the two starting states
        /// can be told apart by this id.
        /// </summary>
        public long IntSystemEnvId { get; set; }
        public bool IsMultiUnit { get; set; }
        /// <summary>
        /// Null after construction; SetToDefault sets 3, while RowsCount gets 4.
        /// </summary>
        public int? ItemsPerPage { get; set; }
        public string Lang { get; set; }
        /// <summary>
        /// Null after construction and also after SetToDefault, which sets it back to null, so a
        /// reset never gives it a number.
        /// </summary>
        public int? LicenseAutoCheckin { get; set; }
        public GTYesNo LogNoProjectPermissions { get; set; }
        public string MaxHttpUpload { get; set; }
        public int? MaxLicBorrowDuration { get; set; }
        public string NumberDisplayProjects { get; set; }
        public GTYesNo OptimizeActivex { get; set; }
        public GTYesNo PaaDisableSupport { get; set; }
        public GTYesNo PaaInsideIlink { get; set; }
        public string PdmBackupDelayTime { get; set; }
        public string PdmBackupDir { get; set; }
        public string PdmLdbPath { get; set; }
        public GTYesNo PersistentStoolsLws { get; set; }
        public GTYesNo PersistentUserLws { get; set; }
        public string PlotConfigDir { get; set; }
        public string PlotFileDir { get; set; }
        public GTYesNo PpsThreads { get; set; }
        public string ProeDir { get; set; }
        public string ProeStdKey { get; set; }
        public string ProeUserDir { get; set; }
        public GTYesNo ProeWithoutProi { get; set; }
        public string ProiDir { get; set; }
        public string ProiStartKey { get; set; }
        public string ProiUserDir { get; set; }
        public string ProwtThreads { get; set; }
        public GTPsfAggregationType PsfAggregationType { get; set; }
        public long? PtcCacheLimit { get; set; }
        public long? PtcDefaultLicServer { get; set; }
        public GTPtcLicServerBehavior PtcDefaultLicServerBehavior { get; set; }
        public GTYesNo PtcNotifyInterval { get; set; }
        /// <summary>
        /// A plain bool, although PtcNotifyInterval next to it is a GTYesNo; SetToDefault sets it
        /// to false and the constructor leaves it false.
        /// </summary>
        public bool PtcStatusRefreshInterval { get; set; }
        public string PtcWfCache { get; set; }
        public string PtcWfRoot { get; set; }
        public GTYesNo RedirectProe { get; set; }
        public int? RowsCount { get; set; }
        public GTYesNo SendErrorResult { get; set; }
        public GTYesNo SendResult { get; set; }
        public GTYesNo SetIeSecurity { get; set; }
        public GTYesNo ShowAutoProjects { get; set; }
        public GTYesNo ShowLics { get; set; }
        public GTYesNo StartPortMap { get; set; }
        public string StoolsCfgLw { get; set; }
        /// <summary>
        /// Virtual, so a derived type can override it; the constructor assigns it through the
        /// virtual setter, which in C# runs an override before the derived class's constructor body
        /// has run.
        /// </summary>
        public virtual GTYesNo StoolsLwMapping { get; set; }
        public string StoolsLwPath { get; set; }
        public string StoolsPwd { get; set; }
        public string StoolsUserName { get; set; }
        /// <summary>
        /// Plain bool with no Inherit state; the constructor leaves it false and SetToDefault sets
        /// it to false.
        /// </summary>
        public bool SutAddBuwSp { get; set; }
        public GTYesNo SutAutoReg { get; set; }
        public GTYesNo SutAutoRen { get; set; }
        public GTYesNo SutCheckWssize { get; set; }
        public string SutClientCacheThreads { get; set; }
        public string SutConfigAdmin { get; set; }
        public string SutConfigAdminPwd { get; set; }
        public string SutConfigExchange { get; set; }
        public string SutData { get; set; }
        public GTYesNo SutDisableClientCache { get; set; }
        public string SutDtoolsUserDir { get; set; }
        public GTYesNo SutDupGroup { get; set; }
        public GTYesNo SutForceRegister { get; set; }
        public string SutLocalCacheRoot { get; set; }
        /// <summary>
        /// Virtual like StoolsLwMapping, but the constructor never assigns it, so it stays null
        /// until SetToDefault sets an empty string.
        /// </summary>
        public virtual string SutMc { get; set; }
        public GTYesNo SutOnlyProjectkey { get; set; }
        public GTYesNo SutRegWeblink { get; set; }
        public GTYesNo SutStartSystemMonitorOnDebug { get; set; }
        public long? SutStopWssize { get; set; }
        public GTPsfSyncType SutSyncProekeys { get; set; }
        public GTYesNo SutTbxAdmin { get; set; }
        public string SutTbxAdminPwd { get; set; }
        public GTYesNo SutUseConfigadmin { get; set; }
        public GTYesNo SutUseExchangeFolder { get; set; }
        public GTYesNo SutUseTbxadmin { get; set; }
        public GTYesNo SutWaitForClientCache { get; set; }
        public GTYesNo SutWaitforRegister { get; set; }
        public long? SutWarnWssize { get; set; }
        public string SutWcContext { get; set; }
        public GTSutWcContextType SutWcContextType { get; set; }
        public GTYesNo SutWcSetOnline { get; set; }
        public string SutWcSrvName { get; set; }
        public string SutWcSrvUrl { get; set; }
        public string SutWcWs { get; set; }
        public GTYesNo SutWppAutoreg { get; set; }
        public GTYesNo SutWppAutoren { get; set; }
        public GTYesNo SutWppSetOnline { get; set; }
        public string SutWppWcSrvName { get; set; }
        public string SutWppWcSrvUrl { get; set; }
        /// <summary>
        /// The sync schedule is kept as text (SyncCron, SyncDays, SyncHour, SyncInterval,
        /// SyncMinute, SyncTimeZone) and is not parsed here; SyncCronType selects the schedule
        /// form.
        /// </summary>
        public GTYesNo SyncActive { get; set; }
        /// <summary>
        /// One of the GTYesNo switches the constructor does not set, so after construction it keeps
        /// its enum type's default value and not Inherit; SetToDefault sets No.
        /// </summary>
        public GTYesNo SyncBeforeProjectStart { get; set; }
        public string SyncCron { get; set; }
        public GTSyncCronType SyncCronType { get; set; }
        public string SyncDays { get; set; }
        public string SyncHour { get; set; }
        public string SyncInterval { get; set; }
        public string SyncMinute { get; set; }
        public GTYesNo SyncOnDisconnect { get; set; }
        public string SyncTimeZone { get; set; }
        public GTYesNo TbxAdmin { get; set; }
        public string TbxConfig { get; set; }
        /// <summary>
        /// Not set by the constructor, so it keeps its enum type's default value until SetToDefault
        /// sets GTTbxSearchMode.No.
        /// </summary>
        public GTTbxSearchMode TbxSearchMode { get; set; }
        /// <summary>
        /// Raw text read in seconds by TimeoutFlexserverInMilliseconds; SetToDefault stores "30".
        /// </summary>
        public string TimeoutFlexserver { get; set; }
        /// <summary>
        /// Computed on every read and has no setter, so it always follows the current
        /// TimeoutFlexserver text.
        /// </summary>
        public int TimeoutFlexserverInMilliseconds 
        { 
            get
            {
                try
                {
                    // int.Parse throws on null, on text that is not an integer and on values
                    // outside the int range; each of these lands in the catch below. Example: "45"
                    // parses to 45 and gives 45000.
                    int timeout = int.Parse(TimeoutFlexserver) * 1000;
                    // Only an exact zero is replaced by 30000: "0" gives 30000, while "-5" parses
                    // and is returned as -5000.
                    return timeout == 0 ? 30000 : timeout;
                }
                catch
                {
                    // A null, empty or non-numeric value such as "abc" makes the parse fail and
                    // ends here, giving the same 30000 as a parsed zero.
                    return 30000;
                }
            }
        }
        public string TrailDir { get; set; }
        public RenneLioFileLocation UiFileLocation { get; set; }
        public string UserConfigPro { get; set; }
        public string UserConfigWin { get; set; }
        public string UserLw { get; set; }
        public GTYesNo UserLwMapping { get; set; }
        public string UserName { get; set; }
        public string UserPwd { get; set; }
        public string UserServer { get; set; }
        public GTYesNo WppClientRestart { get; set; }
        public string WppClientService { get; set; }
        /// <summary>
        /// Sets up an inherit-everything state: enum switches get their Inherit member, HelpUrl
        /// becomes empty, and other strings and nullable numbers stay null.
        /// </summary>
        public GTTblSystemEnvDto()
        {
            // Not all enum properties are set here; SyncBeforeProjectStart, PsfAggregationType and
            // TbxSearchMode are skipped and keep their type's default value.
            AlwaysShowPaa = GTYesNo.Inherit;
            Autostart = GTYesNo.Inherit;
            CalLicExtensions = GTYesNo.Inherit;
            CompressWs = GTYesNo.Inherit;
            ConfigInHome = GTYesNo.Inherit;
            CopyConfigPro = GTYesNo.Inherit;
            CopyConfigSup = GTYesNo.Inherit;
            CopyConfigWin = GTYesNo.Inherit;
            CopyIlinkTemplates = GTYesNo.Inherit;
            CreateStLinks = GTYesNo.Inherit;
            DelAllMenuEntries = GTYesNo.Inherit;
            DelConfigProInHome = GTYesNo.Inherit;
            DelConfigProInStart = GTYesNo.Inherit;
            DelConfigProInText = GTYesNo.Inherit;
            DelConfigSupInText = GTYesNo.Inherit;
            DelConfigWinInHome = GTYesNo.Inherit;
            DelConfigWinInStart = GTYesNo.Inherit;
            DelConfigWinInText = GTYesNo.Inherit;
            DelIlinkTemplates = GTYesNo.Inherit;
            DisplayInvalidProjects = GTDisplayProjects.Inherit;
            DisplayLangSel = GTYesNo.Inherit;
            DisplayCreoSel = GTYesNo.Inherit;
            EnableProe = GTYesNo.Inherit;
            EnableProi = GTYesNo.Inherit;
            EnableStopBatches = GTYesNo.Inherit;
            EnableWfKeys = GTYesNo.Inherit;
            GetLicExtensions = GTYesNo.Inherit;
            GetUsedBy = GTYesNo.Inherit;
            IeZone = GTYesNo.Inherit;
            IlLang = GTYesNo.Inherit;
            IlinkOnProestart = GTYesNo.Inherit;
            OptimizeActivex = GTYesNo.Inherit;
            PaaDisableSupport = GTYesNo.Inherit;
            PaaInsideIlink = GTYesNo.Inherit;
            PpsThreads = GTYesNo.Inherit;
            PersistentStoolsLws = GTYesNo.Inherit;
            PersistentUserLws = GTYesNo.Inherit;
            ProeWithoutProi = GTYesNo.Inherit;
            PtcNotifyInterval = GTYesNo.Inherit;
            RedirectProe = GTYesNo.Inherit;
            SetIeSecurity = GTYesNo.Inherit;
            ShowLics = GTYesNo.Inherit;
            StartPortMap = GTYesNo.Inherit;
            SutAutoReg = GTYesNo.Inherit;
            SutAutoRen = GTYesNo.Inherit;
            SutCheckWssize = GTYesNo.Inherit;
            SutDisableClientCache = GTYesNo.Inherit;
            SutDupGroup = GTYesNo.Inherit;
            SutForceRegister = GTYesNo.Inherit;
            SutOnlyProjectkey = GTYesNo.Inherit;
            SutRegWeblink = GTYesNo.Inherit;
            SutStartSystemMonitorOnDebug = GTYesNo.Inherit;
            SutSyncProekeys = GTPsfSyncType.Inherit;
            SutTbxAdmin = GTYesNo.Inherit;
            SutUseConfigadmin = GTYesNo.Inherit;
            SutUseExchangeFolder = GTYesNo.Inherit;
            SutUseTbxadmin = GTYesNo.Inherit;
            SutWaitForClientCache = GTYesNo.Inherit;
            SutWaitforRegister = GTYesNo.Inherit;
            SutWcContextType = GTSutWcContextType.Inherit;
            SutWcSetOnline = GTYesNo.Inherit;
            SutWppAutoreg = GTYesNo.Inherit;
            SutWppAutoren = GTYesNo.Inherit;
            SutWppSetOnline = GTYesNo.Inherit;
            SyncActive = GTYesNo.Inherit;
            SyncCronType = GTSyncCronType.Inherit;
            SyncOnDisconnect = GTYesNo.Inherit;
            TbxAdmin = GTYesNo.Inherit;
            ConfigFileLocation = GTConfigFileLocation.Inherit;
            UiFileLocation = RenneLioFileLocation.Inherit;
            UserLwMapping = GTYesNo.Inherit;
            WppClientRestart = GTYesNo.Inherit;
            ShowAutoProjects = GTYesNo.Inherit;
            StoolsLwMapping = GTYesNo.Inherit;
            SendResult = GTYesNo.Inherit;
            CopyConfVal = GTYesNo.Inherit;
            DeleteConfVal = GTYesNo.Inherit;
            SendErrorResult = GTYesNo.Inherit;
            LogNoProjectPermissions = GTYesNo.Inherit;
            // Redundant with the bool default but keeps the plain bool switches explicit next to
            // the tri-states.
            DeleteFromClient = false;
            CreateDesktopLink = GTYesNo.Inherit;
            // This enum spells its inherit member Inherited, not Inherit as the other enums do.
            PtcDefaultLicServerBehavior = GTPtcLicServerBehavior.Inherited;
            DisableSatServer = false;
            // HelpUrl is the only string the constructor gives a value, so it reads as empty and
            // not null on a fresh object.
            HelpUrl = string.Empty;
            FilterCreoLang = GTYesNo.Inherit;
            // Assigning null here matches the default of int? and leaves no auto-check-in value.
            LicenseAutoCheckin = null;
        }

        /// <summary>
        /// Overwrites this instance in place with concrete values and returns the same reference,
        /// not a copy, for chained use. Base-class members are not touched here.
        /// </summary>
        public GTTblSystemEnvDto SetToDefault()
        {
            AlwaysShowPaa = GTYesNo.No;
            Autostart = GTYesNo.No;
            // Strings reset to empty and not to null, so after a reset they can be read without
            // null checks, unlike after construction.
            BrowserUrls = string.Empty;
            BuwSmlLibPath = string.Empty;
            CalLicExtensions = GTYesNo.No;
            CompressWs = GTYesNo.No;
            ConfigFileLocation = GTConfigFileLocation.Usr;
            ConfigInHome = GTYesNo.No;
            CopyConfigPro = GTYesNo.No;
            CopyConfigSup = GTYesNo.No;
            CopyConfigWin = GTYesNo.No;
            CopyConfVal = GTYesNo.No;
            CopyIlinkTemplates = GTYesNo.No;
            CreateDesktopLink = GTYesNo.No;
            CreateStLinks = GTYesNo.No;
            CreoAgentHome = string.Empty;
            DefaultLicBorrowDuration = 10;
            DelAllMenuEntries = GTYesNo.No;
            DelConfigProInHome = GTYesNo.No;
            DelConfigProInStart = GTYesNo.No;
            DelConfigProInText = GTYesNo.No;
            DelConfigSupInText = GTYesNo.No;
            DelConfigWinInHome = GTYesNo.No;
            DelConfigWinInStart = GTYesNo.No;
            DelConfigWinInText = GTYesNo.No;
            DeleteConfVal = GTYesNo.No;
            DeleteFromClient = false;
            DelIlinkTemplates = GTYesNo.No;
            DesktopLinkArguments = string.Empty;
            DesktopLinkDisplayName = string.Empty;
            DesktopLinkExecutionPath = string.Empty;
            DisableSatServer = false;
            DisplayCreoSel = GTYesNo.No;
            DisplayInvalidProjects = GTDisplayProjects.Yes;
            DisplayLangSel = GTYesNo.No;
            EnableProe = GTYesNo.No;
            EnableProi = GTYesNo.No;
            EnableStopBatches = GTYesNo.No;
            EnableWfKeys = GTYesNo.No;
            GetLicExtensions = GTYesNo.No;
            GetUsedBy = GTYesNo.No;
            IeZone = GTYesNo.No;
            IlinkDataserver = string.Empty;
            IlinkOnProestart = GTYesNo.No;
            IlLang = GTYesNo.No;
            // The -1 sets a reset object apart from a freshly constructed one, whose id is 0.
            IntSystemEnvId = -1;
            Lang = string.Empty;
            LogNoProjectPermissions = GTYesNo.No;
            MaxHttpUpload = string.Empty;
            MaxLicBorrowDuration = 14;
            NumberDisplayProjects = string.Empty;
            OptimizeActivex = GTYesNo.No;
            PaaDisableSupport = GTYesNo.No;
            PaaInsideIlink = GTYesNo.No;
            PdmBackupDelayTime = string.Empty;
            PdmBackupDir = string.Empty;
            PdmLdbPath = string.Empty;
            PersistentStoolsLws = GTYesNo.No;
            PersistentUserLws = GTYesNo.No;
            PlotConfigDir = string.Empty;
            PlotFileDir = string.Empty;
            PpsThreads = GTYesNo.No;
            ProeDir = string.Empty;
            ProeStdKey = string.Empty;
            ProeUserDir = string.Empty;
            ProeWithoutProi = GTYesNo.No;
            ProiDir = string.Empty;
            ProiStartKey = string.Empty;
            ProiUserDir = string.Empty;
            ProwtThreads = string.Empty;
            // PsfAggregationType was skipped by the constructor and first gets a defined value
            // here.
            PsfAggregationType = GTPsfAggregationType.Replace;
            PtcCacheLimit = 0;
            PtcDefaultLicServer = 0;
            // Unlike the tri-states, this switch resets to Overwrite and not No.
            PtcDefaultLicServerBehavior = GTPtcLicServerBehavior.Overwrite;
            PtcNotifyInterval = GTYesNo.No;
            PtcStatusRefreshInterval = false;
            PtcWfCache = string.Empty;
            PtcWfRoot = string.Empty;
            RedirectProe = GTYesNo.No;
            SendErrorResult = GTYesNo.No;
            SendResult = GTYesNo.No;
            SetIeSecurity = GTYesNo.No;
            ShowAutoProjects = GTYesNo.No;
            ShowLics = GTYesNo.No;
            StartPortMap = GTYesNo.No;
            StoolsCfgLw = string.Empty;
            StoolsLwMapping = GTYesNo.No;
            StoolsLwPath = string.Empty;
            StoolsPwd = string.Empty;
            StoolsUserName = string.Empty;
            SutAddBuwSp = false;
            SutAutoReg = GTYesNo.No;
            SutAutoRen = GTYesNo.No;
            SutCheckWssize = GTYesNo.No;
            SutClientCacheThreads = string.Empty;
            SutConfigAdmin = string.Empty;
            SutConfigAdminPwd = string.Empty;
            SutConfigExchange = string.Empty;
            SutData = string.Empty;
            SutDisableClientCache = GTYesNo.No;
            SutDtoolsUserDir = string.Empty;
            SutDupGroup = GTYesNo.No;
            SutForceRegister = GTYesNo.No;
            SutLocalCacheRoot = string.Empty;
            SutMc = string.Empty;
            SutOnlyProjectkey = GTYesNo.No;
            SutRegWeblink = GTYesNo.No;
            SutStartSystemMonitorOnDebug = GTYesNo.No;
            // SutStopWssize and SutWarnWssize both reset to 0 and not to null.
            SutStopWssize = 0;
            SutSyncProekeys = GTPsfSyncType.No;
            SutTbxAdmin = GTYesNo.No;
            SutTbxAdminPwd = string.Empty;
            SutUseConfigadmin = GTYesNo.No;
            SutUseExchangeFolder = GTYesNo.No;
            SutUseTbxadmin = GTYesNo.No;
            SutWaitForClientCache = GTYesNo.No;
            SutWaitforRegister = GTYesNo.No;
            SutWarnWssize = 0;
            SutWcContext = string.Empty;
            // SutWcContextType resets to its Produkt member.
            SutWcContextType = GTSutWcContextType.Produkt;
            SutWcSetOnline = GTYesNo.No;
            SutWcSrvName = string.Empty;
            SutWcSrvUrl = string.Empty;
            SutWcWs = string.Empty;
            SutWppAutoreg = GTYesNo.No;
            SutWppAutoren = GTYesNo.No;
            SutWppSetOnline = GTYesNo.No;
            SutWppWcSrvName = string.Empty;
            SutWppWcSrvUrl = string.Empty;
            SyncActive = GTYesNo.No;
            SyncBeforeProjectStart = GTYesNo.No;
            SyncCron = string.Empty;
            SyncCronType = GTSyncCronType.Cron;
            SyncDays = string.Empty;
            SyncHour = string.Empty;
            // SyncInterval and SyncMinute are the only sync schedule fields reset to non-empty
            // text, "15" and "0"; the others become empty.
            SyncInterval = "15";
            SyncMinute = "0";
            SyncOnDisconnect = GTYesNo.No;
            SyncTimeZone = string.Empty;
            TbxAdmin = GTYesNo.No;
            TbxConfig = string.Empty;
            TbxSearchMode = GTTbxSearchMode.No;
            // With this value, TimeoutFlexserverInMilliseconds returns 30 × 1000 = 30000, the same
            // figure as its fallback.
            TimeoutFlexserver = "30";
            TrailDir = string.Empty;
            // UiFileLocation resets to AppData, while ConfigFileLocation resets to Usr.
            UiFileLocation = RenneLioFileLocation.AppData;
            UserConfigPro = string.Empty;
            UserConfigWin = string.Empty;
            UserLw = string.Empty;
            UserLwMapping = GTYesNo.No;
            UserName = string.Empty;
            UserPwd = string.Empty;
            UserServer = string.Empty;
            WppClientRestart = GTYesNo.No;
            WppClientService = string.Empty;
            // RowsCount 4 and ItemsPerPage 3 both start as null after construction.
            RowsCount = 4;
            ItemsPerPage = 3;
            HelpUrl = string.Empty;
            // FilterCreoLang is the one tri-state that SetToDefault keeps on Inherit and does not
            // set to No.
            FilterCreoLang = GTYesNo.Inherit;
            LicenseAutoCheckin = null;
            // Returning this lets a new object be built and reset in one expression.
            return this;
        }
    }
}
