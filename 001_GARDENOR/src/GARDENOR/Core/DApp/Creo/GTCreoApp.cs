/*
 * Collects the configuration files found for a project into view models grouped by scope, and
 * drives a fixed chain of tasks through the validate, before-start, start and after-start phases
 * of an application launch. The constructor builds the view models and, when a definition is
 * given, enqueues the tasks in a set order that every phase walks. Each phase also calls the
 * matching hook on Process, before the tasks in validate and before-start and after them in start
 * and after-start. OnValidate clears all view models on the UI thread, then lets Process and the
 * tasks refill them through AddToConfigViewModel. Lookup and paging helpers read the view models
 * afterwards. OnBeforeStart can first request a synchronization and revalidate once it ends, and
 * ResolveSutEnvSetting expands %NAME% placeholders from the OS environment and project values.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading;
using Api.Enums.SUT;
using CreoApp.DApp.Creo;
using CreoApp.DApp.Creo.Enums;
using GARDENOR.Core.DApp.Creo.ConfigTasks;
using GARDENOR.Shared.Const.Translate;
using GARDENOR.Shared.DApp.Creo;
using GARDENOR.Shared.DApp.Creo.App;
using GARDENOR.Shared.DApp.Creo.UI;
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DApp.Generic.App;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.Logging;
using GARDENOR.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using MahApps.Metro.Controls.Dialogs;
using NLog;
using Shared;
using Shared.AppStatus;
using Shared.DApp;
using Shared.DApp.Generic;
using Shared.Enums.SUT;
using Shared.Extensions;
using Shared.Messages;
using Shared.Sync;
using Shared.Util;
using GTCreoLicenseContext = GARDENOR.Shared.DApp.Creo.GTCreoLicenseContext;

namespace GARDENOR.Core.DApp.Creo
{
    /// <summary>
    ///     Class is used to process the Creo data
    /// </summary>
    public class GTCreoApp : GTAbstractDApp<
        GTCreoApp, GTGenericCreoAppDefinition,
        GTCreoProcessTask, GTCreoProjectDto,
        GTTblSystemEnvDto, GTCreoInfoViewModel, GTCreoLicenseContext, GTAlwaysActiveContext >
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Kept as a field as well as in the queue so GetConfigVal can ask this same task instance
        /// for its result.
        /// </summary>
        private readonly GTConfigValTask _configValTask;

        private readonly GTConfigProAnalysis _cproAnalysis;
        /// <summary>
        /// The four task fields below are also enqueued in _workingLogic; GetConfigFiles reads the
        /// configs these exact instances collected while the phases ran.
        /// </summary>
        private readonly GTCreoConfigAppenderTask _creoConfigAppenderTask;
        private readonly GTCreoConfigSupAppenderTask _creoConfigSupAppenderTask;
        private readonly GTCreoConfigUiHandlerTask _creoConfigUiHandlerTask;
        private readonly GTCreoDynamicUiTask _creoDynamicUiTask;
        /// <summary>
        /// One view model per configuration scope. AddToConfigViewModel fills them,
        /// GetCproViewModel hands them out, and OnValidate clears them before each refill; all
        /// share the TkNames collection.
        /// </summary>
        private readonly GTConfigProViewModel _globalCproViewModel;
        private readonly GTConfigProViewModel _globalCsupViewModel;
        private readonly GTConfigProViewModel _prjSearchModeCproViewModel;
        private readonly GTConfigProViewModel _prjSearchModeCsupViewModel;
        private readonly GTConfigProViewModel _projectCproViewModel;
        private readonly GTConfigProViewModel _projectCsupViewModel;
        private readonly GTConfigProViewModel _searchModeCproViewModel;
        private readonly GTConfigProViewModel _searchModeCsupViewModel;
        /// <summary>
        /// Keyed by the directory of each unit config file, with one view model per folder created
        /// on demand in AddToConfigViewModel; lookups walk every folder's view model.
        /// </summary>
        private readonly GTObservableConcurrentDictionary<string, GTConfigProViewModel> _unitProSearchmodeViewModel;
        private readonly GTObservableConcurrentDictionary<string, GTConfigProViewModel> _unitProViewModel;
        private readonly GTConfigProViewModel _userFolderViewModel;

        private readonly GTConfigProViewModel _userProViewModel;
        private readonly GTConfigProViewModel _userSearchmodeViewModel;
        /// <summary>
        /// Ordered task chain; every phase hook walks it front to back, so enqueue order is
        /// execution order. It is only created when the constructor receives a definition.
        /// </summary>
        private readonly Queue<GTGenericCreoTask> _workingLogic;
        /// <summary>
        /// Backing field for UserUiDest; it has no other logic.
        /// </summary>
        private string _userUiDestination;

        /// <summary>
        ///     Creates new instance
        /// </summary>
        public GTCreoApp( GTGenericCreoAppDefinition appDefinition ) : base( appDefinition )
        {
            // Created first because every view model below is built around this same collection
            // instance.
            TkNames = new ObservableCollection< GTToolKitViewModel >();
            TkInfoModel =
                new GTCproInfo( null, "tk", null, TkNames, new GTCreoConfigFileCustomizationContext() );

            _globalCsupViewModel = new GTConfigProViewModel( TkNames );
            _prjSearchModeCsupViewModel = new GTConfigProViewModel( TkNames );
            _projectCsupViewModel = new GTConfigProViewModel( TkNames );
            _searchModeCsupViewModel = new GTConfigProViewModel( TkNames );
            _projectCproViewModel = new GTConfigProViewModel( TkNames );
            _globalCproViewModel = new GTConfigProViewModel( TkNames );
            _searchModeCproViewModel = new GTConfigProViewModel( TkNames );
            _prjSearchModeCproViewModel = new GTConfigProViewModel( TkNames );
            _userProViewModel = new GTConfigProViewModel( TkNames );
            _unitProViewModel = new GTObservableConcurrentDictionary< string, GTConfigProViewModel >();
            _unitProSearchmodeViewModel = new GTObservableConcurrentDictionary< string, GTConfigProViewModel >();
            _userFolderViewModel = new GTConfigProViewModel( TkNames );
            _userSearchmodeViewModel = new GTConfigProViewModel( TkNames );
            SelectableConfigProsAll = new GTConfigProViewModel( TkNames );
            CproFeatures = new Dictionary< GTCproInfo, string >();

            // Without a definition the app still gets its view models, but the analysis, the task
            // queue and the task fields stay null.
            if( appDefinition == null ) return;

            // Receives the word and line records that AddCproAnalysis forwards.
            _cproAnalysis = new GTConfigProAnalysis();
            _workingLogic = new Queue< GTGenericCreoTask >();
            // The enqueue order below fixes the order for validate, before-start, start and
            // after-start alike: the file handler first, then the other tasks, and the debug-mode
            // task last.
            _workingLogic.Enqueue( new GTCreoFileHandlerTask() );
            _workingLogic.Enqueue( new GTWindchillTask() );
            _creoConfigAppenderTask = new GTCreoConfigAppenderTask();
            _workingLogic.Enqueue( _creoConfigAppenderTask );
            _creoConfigSupAppenderTask = new GTCreoConfigSupAppenderTask();
            _workingLogic.Enqueue( _creoConfigSupAppenderTask );
            _workingLogic.Enqueue( new GTPsfFileHandlerTask() );
            _configValTask = new GTConfigValTask();
            _workingLogic.Enqueue( _configValTask );
            _creoConfigUiHandlerTask = new GTCreoConfigUiHandlerTask();
            _workingLogic.Enqueue( _creoConfigUiHandlerTask );
            _creoDynamicUiTask = new GTCreoDynamicUiTask();
            _workingLogic.Enqueue( _creoDynamicUiTask );
            _workingLogic.Enqueue( new GTFreeDebugMode() );
        }

        public List< string > BaseLics { get; set; }

        /// <summary>
        /// One feature string per config entry; AddFeatures overwrites the value for an existing
        /// key instead of adding a second one.
        /// </summary>
        public Dictionary< GTCproInfo, string > CproFeatures { get; set; }
        public List< string > Features { get; set; }

        public List< string > FeatureLics { get; set; }

        public string LicServers { get; set; }
        public GTConfigProViewModel SelectableConfigProsAll { get; }

        /// <summary>
        /// Pages of selectable configs, created in OnValidate with ItemsPerPage entries and filled
        /// by FillPagedSelectables.
        /// </summary>
        public ObservableCollection< GTConfigProViewModel > SelectableConfigProsPaged { get; set; }

        public Dictionary< string, string > AdditionalEnv { get; } = new();

        /// <summary>
        /// The default of 4 applies until OnValidate copies the system environment value, which
        /// also falls back to 4 when unset.
        /// </summary>
        public int ItemsPerPage { get; private set; } = 4;

        /// <summary>
        /// Maximum number of entries per page in FillPagedSelectables; set from the system
        /// environment in OnValidate, with 4 when unset.
        /// </summary>
        public int RowsCount { get; private set; } = 4;

        public GTTagList TagList { get; set; }

        public GTCproInfo TkInfoModel { get; }

        public ObservableCollection< GTToolKitViewModel > TkNames { get; private set; }

        /// <summary>
        /// Checked by OnStart before each task and before Process; nothing in this class resets it.
        /// </summary>
        public bool UserAbort { get; set; }

        public string WorkingDir { get; internal set; }

        public string UserUiDest
        {
            get => _userUiDestination;
            set => _userUiDestination = value;
        }

        /// <summary>
        /// The indexer assignment replaces any previous features for the same cpro. License
        /// settings are re-evaluated through Process after every change, so they always see the
        /// full current map.
        /// </summary>
        public void AddFeatures( string features, GTCproInfo cpro )
        {
            CproFeatures[ cpro ] = features;
            EvaluateLicenseSettings();
        }

        public void AddToSelectableConfigProViewModel( GTCproInfo model )
        {
            // The add goes through the UI dispatcher because the collection is observable; off the
            // UI thread it is queued and runs later, not before this method returns.
            DispatcherHelper.CheckBeginInvokeOnUI( () => SelectableConfigProsAll.Add( model ) );
        }

        public void EvaluateLicenseSettings()
        {
            Process.EvaluateLicenseSettings( this );
        }

        /// <summary>
        /// Runs on the UI thread. Entries are filtered, sorted by Position, then SelectionName,
        /// then Cpro, and each goes into the first page that has fewer than RowsCount items.
        /// </summary>
        public void FillPagedSelectables()
        {
            DispatcherHelper.CheckBeginInvokeOnUI( () =>
            {
                // A name with exactly one dot passes: "config.pro" splits into 2 parts.
                // "config.abc.pro" splits into 3 and passes only if an enabled tag's text occurs
                // in the name.
                foreach( var update in from x in SelectableConfigProsAll
                    where x.CproFileName.Split( '.' ).Length == 2 ||
                          TagList.Where( t => t.Enabled ).Any( s => x.CproFileName.Contains( s.Tag ) )
                    orderby x.Position, x.SelectionName, x.Cpro
                    select x )
                {
                    // Once every page is full, First throws and the catch drops that entry. For
                    // example, 4 pages with RowsCount 4 hold 16 entries, and the 17th and later
                    // are left out.
                    try
                    {
                        SelectableConfigProsPaged.First( store => store.Count < RowsCount ).Add( update );
                    }
                    catch
                    {
                        //ignored
                    }
                }
            } );
        }

        /// <summary>
        /// Each config type is answered by the task that collected it. Only DynamicUi needs the
        /// project, and an unhandled type gives an empty list rather than null.
        /// </summary>
        public List< List< string > > GetConfigFiles( GTCreoConfigType t, GTCreoProject prj )
        {
            switch( t )
            {
                case GTCreoConfigType.Sup:
                    return _creoConfigSupAppenderTask.GetConfigs();
                case GTCreoConfigType.Pro:
                    return _creoConfigAppenderTask.GetConfigs();
                case GTCreoConfigType.Ui:
                    return _creoConfigUiHandlerTask.GetConfigs();
                case GTCreoConfigType.DynamicUi:
                    return _creoDynamicUiTask.GetConfigs( prj );
                default:
                    return new List< List< string > >();
            }
        }

        public string GetConfigVal( IGTBasicProject< GTCreoProjectDto, GTTblSystemEnvDto, GTCreoLicenseContext > prj )
        {
            return _configValTask.GetConfigVal( prj );
        }

        /// <summary>
        /// Unit and UnitSearchmode are not handled here; they reach the default, which returns a
        /// fresh empty view model that is not stored. GetUnitCproViewModel serves those types.
        /// </summary>
        public GTConfigProViewModel GetCproViewModel( GTConfigProType type )
        {
            switch( type )
            {
                case GTConfigProType.Global: return _globalCproViewModel;
                case GTConfigProType.Searchmode: return _searchModeCproViewModel;
                case GTConfigProType.ProjectSearchmode: return _prjSearchModeCproViewModel;
                case GTConfigProType.Project: return _projectCproViewModel;
                case GTConfigProType.GlobalSup: return _globalCsupViewModel;
                case GTConfigProType.SearchmodeSup: return _searchModeCsupViewModel;
                case GTConfigProType.ProjectSearchmodeSup: return _prjSearchModeCsupViewModel;
                case GTConfigProType.ProjectSup: return _projectCsupViewModel;
                case GTConfigProType.User: return _userProViewModel;
                case GTConfigProType.UserSearchmode: return _userSearchmodeViewModel;
                case GTConfigProType.UserFolder: return _userFolderViewModel;
                case GTConfigProType.Selectable_All: return SelectableConfigProsAll;
                default: return new GTConfigProViewModel( TkNames );
            }
        }

        /// <summary>
        /// For unit types every folder's view model is searched. Any other type not listed, such as
        /// Selectable_All, yields null.
        /// </summary>
        public GTCproInfo GetCproViewModelForConfigFile( GTConfigProType type, string file )
        {
            switch( type )
            {
                case GTConfigProType.Global: return _globalCproViewModel.Get( file );
                case GTConfigProType.Searchmode: return _searchModeCproViewModel.Get( file );
                case GTConfigProType.ProjectSearchmode: return _prjSearchModeCproViewModel.Get( file );
                case GTConfigProType.Project: return _projectCproViewModel.Get( file );
                case GTConfigProType.GlobalSup: return _globalCsupViewModel.Get( file );
                case GTConfigProType.SearchmodeSup: return _searchModeCsupViewModel.Get( file );
                case GTConfigProType.ProjectSearchmodeSup: return _prjSearchModeCsupViewModel.Get( file );
                case GTConfigProType.ProjectSup: return _projectCsupViewModel.Get( file );
                case GTConfigProType.UserFolder: return _userFolderViewModel.Get( file );
                case GTConfigProType.Unit: return SearchCproViewModel( _unitProViewModel, file );
                case GTConfigProType.UnitSearchmode: return SearchCproViewModel( _unitProSearchmodeViewModel, file );
                case GTConfigProType.UserSearchmode: return _userSearchmodeViewModel.Get( file );
                case GTConfigProType.User: return _userProViewModel.Get( file );
                default: return null;
            }
        }

        public StringDictionary GetEnvSettings()
        {
            return Process.GetEnvSettings();
        }

        public override string GetExecutionDir()
        {
            return AppDefinition.GetExecutionDir();
        }

        public override string GetExecutionFile()
        {
            return AppDefinition.GetExecFile();
        }

        /// <summary>
        /// The strategy applies its language values before either list is read, so both lists
        /// reflect them. Yes returns only installed languages, any other value returns all of them.
        /// </summary>
        public List< GTCreoLangId > GetLangsToShow( GTYesNo filterLang )
        {
            AppDefinition.Strategy.ApplyLangValues();
            return filterLang == GTYesNo.Yes ? AppDefinition.GetInstalledLang() : AppDefinition.GetAllLang();
        }

        public string GetLicResFile()
        {
            return AppDefinition.LicResFile();
        }

        public string GetLicserverFromPsf()
        {
            return Process.GetLicServerFromPsf();
        }

        public void GetPreStartBatches( string projectDir, bool searchmode, string prefix, string alterPrefix,
            out IEnumerable< string > standardStartFiles, out List< string > unitStartFiles,
            out IEnumerable< string > userStartFiles, out IEnumerable< string > projectStartFiles )
        {
            // All four lists are produced by Process; this only forwards the arguments and the out
            // results.
            Process.SearchBatchesFiles( projectDir, searchmode, prefix, alterPrefix, out standardStartFiles,
                out unitStartFiles, out userStartFiles, out projectStartFiles );
        }

        /// <summary>
        /// Only the two unit types are valid; any other value throws instead of returning an empty
        /// dictionary.
        /// </summary>
        public GTObservableConcurrentDictionary< string, GTConfigProViewModel > GetUnitCproViewModel(
            GTConfigProType type )
        {
            switch( type )
            {
                case GTConfigProType.UnitSearchmode: return _unitProSearchmodeViewModel;
                case GTConfigProType.Unit: return _unitProViewModel;
                default: throw new ArgumentOutOfRangeException( nameof( type ), type, null );
            }
        }

        public override void OnAfterStart(
            IGTProject< GTCreoProjectDto, GTTblSystemEnvDto, GTCreoInfoViewModel, GTCreoLicenseContext, GTAlwaysActiveContext > prj )
        {
            // Tasks run before Process here, the reverse of DoBeforeStart, where Process runs
            // first.
            foreach( var task in _workingLogic ) task.OnAfterDo( prj, this );
            Process.OnAfterDo( prj, this );
        }

        /// <summary>
        /// Sync is requested only when the app status shows sync enabled or a sync alert and the
        /// project asks for it. On that path DoBeforeStart is not called here; SyncBeforeStart
        /// calls it from the status callback, with the callback's bool as its result flag.
        /// </summary>
        public override void OnBeforeStart(
            IGTProject< GTCreoProjectDto, GTTblSystemEnvDto, GTCreoInfoViewModel, GTCreoLicenseContext, GTAlwaysActiveContext > prj )
        {
            if( ( GTGlobals.AppStatus.Contains( GTAppStates.SyncEnabled ) ||
                  GTGlobals.AppStatus.Contains( GTAppStates.Syncalert ) ) &&
                prj.Prj.SyncBeforeProjectStart == GTYesNo.Yes )
            {
                prj.SendProgressDetail( "Starting project synchronization" );
                Messenger.Default.Send( new GTAddAppStatus( GTAppStates.ProjectSyncerOnly,
                    ret => SyncBeforeStart( prj, ret ) ) );
            }
            else
            {
                DoBeforeStart( prj );
            }
        }

        public override void OnStart(
            IGTProject< GTCreoProjectDto, GTTblSystemEnvDto, GTCreoInfoViewModel, GTCreoLicenseContext, GTAlwaysActiveContext > prj )
        {
            // A task that sets UserAbort during OnDo stops every later task and Process.OnDo from
            // running; the user is then told the start was aborted.
            foreach( var task in _workingLogic ) if( !UserAbort ) task.OnDo( prj, this );
            if( !UserAbort ) Process.OnDo( prj, this );
            if( UserAbort )
                Messenger.Default.Send( new GTAskUserMessage( "Start_Aborted_ByUser", "Creo_start_aborted",
                    MessageDialogStyle.Affirmative, null,
                    GTAskUserMessage.OkCancelDialogSettings ) );
        }

        /// <summary>
        /// Returns at once when errors are already present. Otherwise the whole body is queued to
        /// the UI thread, so a call from a background thread can return before validation has run.
        /// </summary>
        public override void OnValidate(
            IGTProject< GTCreoProjectDto, GTTblSystemEnvDto, GTCreoInfoViewModel, GTCreoLicenseContext, GTAlwaysActiveContext > prj )
        {
            if( HasErrors() ) return;

            DispatcherHelper.CheckBeginInvokeOnUI( () =>
            {
                // Every scope, the all-list and each unit folder's view model are emptied, so the
                // tasks below rebuild them from scratch. The unit folder keys remain.
                _globalCproViewModel.Clear();
                _globalCsupViewModel.Clear();
                _prjSearchModeCproViewModel.Clear();
                _prjSearchModeCsupViewModel.Clear();
                _projectCproViewModel.Clear();
                _projectCsupViewModel.Clear();
                _searchModeCproViewModel.Clear();
                _searchModeCsupViewModel.Clear();
                SelectableConfigProsAll.Clear();

                _userFolderViewModel.Clear();
                _userProViewModel.Clear();

                foreach( KeyValuePair< string, GTConfigProViewModel > pair in _unitProViewModel )
                {
                    pair.Value.Clear();
                }

                foreach( KeyValuePair< string, GTConfigProViewModel > pair in _unitProSearchmodeViewModel )
                {
                    pair.Value.Clear();
                }

                _userSearchmodeViewModel.Clear();

                // A null system value falls back to 4, the same as the property defaults.
                RowsCount = prj.SysEnv.RowsCount ?? 4;
                ItemsPerPage = prj.SysEnv.ItemsPerPage ?? 4;

                // Pages are created only on the first validation, with ItemsPerPage entries. Later
                // runs only clear the existing pages, so a changed ItemsPerPage does not change
                // the page count.
                if( SelectableConfigProsPaged == null )
                {
                    SelectableConfigProsPaged = new ObservableCollection< GTConfigProViewModel >();
                    for( var i = 0; i < ItemsPerPage; i++ )
                    {
                        SelectableConfigProsPaged.Add( new GTConfigProViewModel( TkNames ) );
                    }
                }
                else
                {
                    foreach( GTConfigProViewModel model in SelectableConfigProsPaged )
                    {
                        model?.Clear();
                    }
                }

                try
                {
                    // A missing project folder only records a warning and does not throw, so
                    // validation continues.
                    CheckDirectories( prj );

                    try
                    {
                        // The first queued task is validated once on its own with any exception
                        // swallowed. It runs again in the full loop below, so it is validated
                        // twice.
                        _workingLogic.First().OnValidate( prj, this );
                    }
                    catch
                    {
                        //ignored
                    }

                    // Process validates before the tasks, and the loop stops at the first task
                    // that throws.
                    Process.OnValidate( prj, this );
                    foreach( var task in _workingLogic ) task.OnValidate( prj, this );
                }
                catch( GTValidationException e )
                {
                    // Only GTValidationException is caught. Its error is stored on both the app
                    // and the project and written to the project log.
                    ErrorObject = e.ErrorObject;
                    prj.ErrorObject = e.ErrorObject;
                    GTProjectLogger.GetInstance().AddMessage( prj.Prj.IntProjectId, GTProjectType.Creo,
                        new string[] { e.ErrorObject.Error } );
                }
            } );
        }

        /// <summary>
        /// Resolves '%NAME%' placeholders in a setting against the OS environment and the project
        /// and system values. For example, with GARDENOR_MC mapped to "C:\mc", the input
        /// "%GARDENOR_MC%\bin" resolves to "C:\mc\bin". Empty input returns an empty string.
        /// </summary>
        public static string ResolveSutEnvSetting( string settingToResolve,
            IGTBasicProject< GTCreoProjectDto, GTTblSystemEnvDto, GTCreoLicenseContext > prj )
        {
            if( settingToResolve.IsEmpty() )
                return string.Empty;

            // Translates between variable names; it is used below to try an alternative name for
            // each key.
            var replacers = new GTEnvTranslator();
            char[] sutChar = { '%' };
            // OS variables are expanded first, so an OS variable with the same name as a key below
            // is substituted before the dictionary is consulted.
            string ret = Environment.ExpandEnvironmentVariables( settingToResolve );
            var startIndex = -1;
            var dict = new Dictionary< string, string >();

            // Root directory derived from the resolved sync destination; several keys below map to
            // it.
            var rootDir = GTGenericProcessTask< GTCreoApp, GTCreoProjectDto, GTTblSystemEnvDto, GTCreoInfoViewModel,
                GTCreoLicenseContext, GTAlwaysActiveContext >.DecideRootDir( prj.SysEnv.SyncDestinationResolved );

            dict.Add( "GARDENOR_MC", prj.SysEnv.SutMc );
            // The project's data path wins over the system one when it is set.
            dict.Add( "GARDENOR_DATA", prj.Prj.TxtSutData ?? prj.SysEnv.SutData );
            // A data path that refers to itself, by the plain name or by the translator's name for
            // it, has that reference replaced with the root directory. Left in place, the loop
            // would stop at it.
            dict[ "GARDENOR_DATA" ] = dict[ "GARDENOR_DATA" ]?.Replace( "%GARDENOR_DATA%", rootDir );
            dict[ "GARDENOR_DATA" ] = dict[ "GARDENOR_DATA" ]?.Replace( "%" + replacers[ "GARDENOR_DATA" ] + "%", rootDir );
            dict.Add( "GARDENOR_DATA_ESCAPED", dict[ "GARDENOR_DATA" ] );

            dict.Add( "GARDENOR_ROOT_DIR", rootDir );
            dict.Add( "GARDENOR_CFG_LW", rootDir );
            dict.Add( "GARDENOR_PROJECT_DIR", prj.Prj.TxtApplprojectdir );

            // This key exists only for admin projects, so %GTFC_ADMIN% stays unresolved otherwise.
            if( prj.Prj.TbxAdmin == GTYesNo.Yes ) dict.Add( "GTFC_ADMIN", "1" );

            // Counts passes; the loop condition allows at most 21 passes, which bounds
            // replacements that keep adding new placeholders.
            var uuid = 0;
            // Each pass takes the next pair of '%' marks starting after startIndex. A lone
            // trailing '%' makes the closing IndexOf return -1, which ends the loop.
            while( startIndex + 1 <= ret.Length
                   && ret.IndexOf( "%", startIndex + 1, StringComparison.Ordinal ) > -1
                   && uuid <= 20 )
            {
                uuid++;
                var sutStartIndex = ret.IndexOf( "%", startIndex + 1, StringComparison.Ordinal );
                startIndex = ret.IndexOf( "%", sutStartIndex + 1, StringComparison.Ordinal );
                if( startIndex < 0 ) break;

                // The dirty key keeps both '%' marks so Replace swaps the whole token; the trimmed
                // form is the dictionary key.
                var keySearchDirty = ret.Substring( sutStartIndex, startIndex - sutStartIndex + 1 );
                var keySearchTrimmed = keySearchDirty.Trim().Trim( sutChar );
                var finalVal = keySearchDirty;
                if( dict.ContainsKey( keySearchTrimmed ) )
                {
                    finalVal = dict[ keySearchTrimmed ];
                    // After a match the scan restarts from the start of the changed string.
                    // Example: with GARDENOR_PROJECT_DIR mapped to "D:\p",
                    // "%GARDENOR_PROJECT_DIR%\%FOO%" becomes "D:\p\%FOO%". If FOO maps to no key,
                    // its closing '%' becomes the next start and the scan ends.
                    startIndex = -1;
                }

                // The translated name is checked after the plain key, so its value wins when both
                // are present.
                string newName = replacers.GetNewName( keySearchTrimmed );
                if( dict.ContainsKey( newName ) )
                {
                    finalVal = dict[ newName ];
                    startIndex = -1;
                }

                // Stops when the replacement still contains the token itself, for example when a
                // key maps to "%X%". Otherwise Replace would leave the string unchanged and the
                // loop would make no progress. An unknown key is left as is and the search goes on
                // after it.
                if( startIndex > -1 ) continue;
                if( finalVal.ToLower().Contains( keySearchDirty.ToLower() ) )
                {
                    break;
                }

                // Replaces every occurrence of the token, not only the one found in this pass.
                ret = ret.Replace( keySearchDirty, finalVal );
            }

            return ret;
        }

        /// <summary>
        /// Sets the flag on each entry of the all-list.
        /// </summary>
        public void SetAllSelectables( bool state )
        {
            foreach( GTCproInfo model in SelectableConfigProsAll )
            {
                model.EnabledConfig = state;
            }
        }

        /// <summary>
        /// Overwrites any earlier value for the key.
        /// </summary>
        public void SetEnvSetting( string key, string value )
        {
            AdditionalEnv[ key ] = value;
        }

        internal void AddCproAnalysis( string word, int lineNumber, string cpro )
        {
            _cproAnalysis.Store( word, lineNumber, cpro );
        }

        /// <summary>
        /// Each call points the target view model's Folder at the directory of the file just added,
        /// so Folder reflects the latest file.
        /// </summary>
        internal GTCproInfo AddToConfigViewModel( GTCreoProject prj, GTConfigProType type, string file,
            GTCreoConfigFileCustomizationContext customizationContext )
        {
            switch( type )
            {
                case GTConfigProType.Global:
                    _globalCproViewModel.Folder = Path.GetDirectoryName( file );
                    return _globalCproViewModel.Add( prj, file, new GTFileInfo( new FileInfo( file ) ),
                        customizationContext );
                case GTConfigProType.Searchmode:
                    _searchModeCproViewModel.Folder = Path.GetDirectoryName( file );
                    return _searchModeCproViewModel.Add( prj, file, new GTFileInfo( new FileInfo( file ) ),
                        customizationContext );
                case GTConfigProType.ProjectSearchmode:
                    _prjSearchModeCproViewModel.Folder = Path.GetDirectoryName( file );
                    return _prjSearchModeCproViewModel.Add( prj, file, new GTFileInfo( new FileInfo( file ) ),
                        customizationContext );
                case GTConfigProType.Project:
                    _projectCproViewModel.Folder = Path.GetDirectoryName( file );
                    return _projectCproViewModel.Add( prj, file, new GTFileInfo( new FileInfo( file ) ),
                        customizationContext );
                case GTConfigProType.GlobalSup:
                    _globalCsupViewModel.Folder = Path.GetDirectoryName( file );
                    return _globalCsupViewModel.Add( prj, file, new GTFileInfo( new FileInfo( file ) ),
                        customizationContext );
                case GTConfigProType.SearchmodeSup:
                    _searchModeCsupViewModel.Folder = Path.GetDirectoryName( file );
                    return _searchModeCsupViewModel.Add( prj, file, new GTFileInfo( new FileInfo( file ) ),
                        customizationContext );
                case GTConfigProType.ProjectSearchmodeSup:
                    _prjSearchModeCsupViewModel.Folder = Path.GetDirectoryName( file );
                    return _prjSearchModeCsupViewModel.Add( prj, file, new GTFileInfo( new FileInfo( file ) ),
                        customizationContext );
                case GTConfigProType.ProjectSup:
                    _projectCsupViewModel.Folder = Path.GetDirectoryName( file );
                    return _projectCsupViewModel.Add( prj, file, new GTFileInfo( new FileInfo( file ) ),
                        customizationContext );
                case GTConfigProType.User:
                    _userProViewModel.Folder = Path.GetDirectoryName( file );
                    return _userProViewModel.Add( prj, file, new GTFileInfo( new FileInfo( file ) ),
                        customizationContext );
                case GTConfigProType.Unit:
                    // Unit files are grouped by their directory. A file for which GetDirectoryName
                    // gives null, such as a root path, is not added, and null is returned.
                    var _unitKey = Path.GetDirectoryName( file );
                    if( _unitKey == null ) return null;
                    if( !_unitProViewModel.ContainsKey( _unitKey ) )
                        _unitProViewModel[ _unitKey ] = new GTConfigProViewModel( TkNames );
                    GTConfigProViewModel _unitViewModel = _unitProViewModel[ _unitKey ];
                    _unitViewModel.Folder = Path.GetDirectoryName( file );
                    return _unitViewModel.Add( prj, file, new GTFileInfo( new FileInfo( file ) ),
                        customizationContext );
                case GTConfigProType.UnitSearchmode:
                    var _unitSKey = Path.GetDirectoryName( file );
                    if( _unitSKey == null ) return null;
                    if( !_unitProSearchmodeViewModel.ContainsKey( _unitSKey ) )
                        _unitProSearchmodeViewModel[ _unitSKey ] = new GTConfigProViewModel( TkNames );
                    GTConfigProViewModel _unitSearchMode = _unitProSearchmodeViewModel[ _unitSKey ];
                    _unitSearchMode.Folder = Path.GetDirectoryName( file );
                    return _unitSearchMode.Add( prj, file, new GTFileInfo( new FileInfo( file ) ),
                        customizationContext );
                case GTConfigProType.UserFolder:
                    _userFolderViewModel.Folder = Path.GetDirectoryName( file );
                    return _userFolderViewModel.Add( prj, file, new GTFileInfo( new FileInfo( file ) ),
                        customizationContext );
                case GTConfigProType.UserSearchmode:
                    _userSearchmodeViewModel.Folder = Path.GetDirectoryName( file );
                    return _userSearchmodeViewModel.Add( prj, file, new GTFileInfo( new FileInfo( file ) ),
                        customizationContext );
                default:
                    return null;
            }
        }

        internal bool DeletePsfKeys()
        {
            try
            {
                // Only .psf files directly in the execution directory are listed; the match is
                // case-sensitive, and two named files are kept.
                IEnumerable< string > files = Directory.GetFiles( AppDefinition.GetExecutionDir() ).Where(
                    x => x.EndsWith( ".psf" ) && !x.Contains( "gardenor.psf" ) && !x.Contains( "cocreatesim.psf" ) );

                foreach( var ff in files )
                {
                    try
                    {
                        File.Delete( ff );
                        // The .bat built from the same name is deleted too; Replace changes every
                        // ".psf" in the full path.
                        File.Delete( ff.Replace( ".psf", ".bat" ) );
                    }
                    catch( Exception e )
                    {
                        // A failure on one file is logged and the loop goes on; the method returns
                        // false only when the listing itself fails.
                        Logger.Debug( e );
                    }
                }
            }
            catch( Exception e )
            {
                Logger.Debug( e );
                return false;
            }

            return true;
        }

        /// <summary>
        /// Mirrors GetCproViewModelForConfigFile but matches by cpro name and file info; unit types
        /// search every folder.
        /// </summary>
        internal GTCproInfo FindCpro( string cpro, FileInfo fileInfo, GTConfigProType type )
        {
            switch( type )
            {
                case GTConfigProType.Global:
                    return _globalCproViewModel.Find( cpro, fileInfo );
                case GTConfigProType.Searchmode:
                    return _searchModeCproViewModel.Find( cpro, fileInfo );
                case GTConfigProType.ProjectSearchmode:
                    return _prjSearchModeCproViewModel.Find( cpro, fileInfo );
                case GTConfigProType.Project:
                    return _projectCproViewModel.Find( cpro, fileInfo );
                case GTConfigProType.GlobalSup:
                    return _globalCsupViewModel.Find( cpro, fileInfo );
                case GTConfigProType.SearchmodeSup:
                    return _searchModeCsupViewModel.Find( cpro, fileInfo );
                case GTConfigProType.ProjectSearchmodeSup:
                    return _prjSearchModeCsupViewModel.Find( cpro, fileInfo );
                case GTConfigProType.ProjectSup:
                    return _projectCsupViewModel.Find( cpro, fileInfo );
                case GTConfigProType.User:
                    return _userProViewModel.Find( cpro, fileInfo );
                case GTConfigProType.Unit:
                    return FindCpro( _unitProViewModel, cpro, fileInfo );
                case GTConfigProType.UnitSearchmode:
                    return FindCpro( _unitProSearchmodeViewModel, cpro, fileInfo );
                case GTConfigProType.UserFolder:
                    return _userFolderViewModel.Find( cpro, fileInfo );
                case GTConfigProType.UserSearchmode:
                    return _userSearchmodeViewModel.Find( cpro, fileInfo );
                default:
                    return null;
            }
        }

        /// <summary>
        /// A missing project folder sets a warning and logs it for the project; no exception is
        /// raised.
        /// </summary>
        private void CheckDirectories(
            IGTBasicProject< GTCreoProjectDto, GTTblSystemEnvDto, GTCreoLicenseContext > prj )
        {
            if( GTFileUtil.DirectoryExists( GTAppUtil.GetProjectFolder( prj.Prj.TxtApplprojectdir ) ) )
                return;

            ErrorObject = new GTErrorObject( "Err-0", "Project folder not found",
                GTErrorObject.GTSeverity.Warning );
            GTProjectLogger.GetInstance().AddMessage( prj.Prj.IntProjectId, GTProjectType.Creo,
                new[] { "Project folder not found" } );
        }

        private void DoBeforeStart(
            IGTProject< GTCreoProjectDto, GTTblSystemEnvDto, GTCreoInfoViewModel, GTCreoLicenseContext, GTAlwaysActiveContext > prj )
        {
            //Write ui setting before process, e.g. because of env settings
            prj.Prj.TxtLangId = ((int)prj.Model.Lang).ToString();

            // Process prepares before the tasks, and the language id written above is already in
            // place when they run.
            Process.OnBeforeDo( prj, this );
            foreach( var task in _workingLogic ) task.OnBeforeDo( prj, this );
        }

        /// <summary>
        /// Returns the first hit with a non-empty file name, in the dictionary's enumeration order,
        /// or null.
        /// </summary>
        private static GTCproInfo FindCpro(
            GTObservableConcurrentDictionary< string, GTConfigProViewModel > viewModels, string cpro,
            FileInfo fileInfo )
        {
            return viewModels.Select( kvp => kvp.Value.Find( cpro, fileInfo ) )
                .FirstOrDefault( f => f != null && !f.CproFileName.IsEmpty() );
        }

        /// <summary>
        /// Same search as FindCpro, but by file through Get; null when no folder holds the file.
        /// </summary>
        private static GTCproInfo SearchCproViewModel(
            GTObservableConcurrentDictionary< string, GTConfigProViewModel > unitProViewModel, string file )
        {
            return unitProViewModel.Select( model => model.Value.Get( file ) )
                .FirstOrDefault( f => f != null && !f.CproFileName.IsEmpty() );
        }

        /// <summary>
        /// The flag from the status callback, or a status showing the application found running,
        /// selects the sync path. Otherwise the start is prepared at once.
        /// </summary>
        private void SyncBeforeStart(
            IGTProject< GTCreoProjectDto, GTTblSystemEnvDto, GTCreoInfoViewModel, GTCreoLicenseContext, GTAlwaysActiveContext > prj,
            bool ret )
        {
            if( ret || GTGlobals.AppStatus.Contains( GTAppStates.XtopFound ) )
            {
                Messenger.Default.Send( new GTForceSynchronizationMessage() );
                // One budget of 10000 ticks of about 10 ms is shared by both waits, about 100
                // seconds in total. When it runs out, the start goes ahead anyway.
                var syncTimeOutTest = 10000;
                // Waits for the sync to begin, but stops waiting if sync is switched off.
                while( !GTGlobals.AppStatus.Contains( GTAppStates.SyncRunning ) &&
                       GTGlobals.AppStatus.Contains( GTAppStates.SyncEnabled ) &&
                       syncTimeOutTest > 0 )
                {
                    Thread.Sleep( 10 );
                    syncTimeOutTest--;
                }

                // Then waits for the running sync to finish, using whatever budget is left.
                while( GTGlobals.AppStatus.Contains( GTAppStates.SyncRunning ) &&
                       syncTimeOutTest > 0 )
                {
                    Thread.Sleep( 10 );
                    syncTimeOutTest--;
                }

                // Revalidation happens after sync because the sync may have changed the config
                // files that validation collects. It runs on the UI thread and is waited for, so
                // the start preparation reads the refilled view models.
                DispatcherHelper.UIDispatcher.Invoke( () => OnValidate( prj ) );
                DoBeforeStart( prj );
            }
            else
            {
                // The start is prepared without syncing or revalidating.
                DoBeforeStart( prj );
            }
        }
    }
}
