/*
 * Edits one Creo project record in the admin UI. FetchData loads the project row and the
 * system-wide settings from environment row 1 into bindable properties while IsInit is false, so
 * no setter side effect fires during loading. ChangeSetting then validates and copies the project
 * properties back into the shared _tblProject DTO, and Save writes that DTO to the database.
 * Comment, DisplayName, IsHidden, IsLocked and ProjectImage also push their changes elsewhere at
 * once. Folder and image pickers run through one command that takes a parameter, and Validate and
 * the indexer apply the same field rules.
 */
using Api.Enums.SUT;
using GARDENOR.Core;
using GARDENOR.Core.DApp.Creo.Builder;
using GARDENOR.Shared.DApp.Creo;
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.ViewModel;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Shared.DApp.Generic;
using Shared.DB.DTO;
using Shared.Enums.SUT;
using Shared.Extensions;
using Shared.i18n;
using Shared.Messages;
using Shared.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Input;

namespace GARDENOR.ViewModel
{
    public class GTCreoProjectViewModel : GTAbstractProjectViewModel<GTCreoProjectToolTipViewModel>, IGTIsSortable
    {
        /// <summary>
        /// Backing fields for the bindable properties. Each non-Global field mirrors one column of
        /// _tblProject and is copied back in ChangeSetting.
        /// </summary>
        private string _applProjectDir;
        private GTCreoAppId _appType;
        private string _comment;
        private bool _commentFocus;
        private string _creoAgentHome;
        private List<string> _creoVersions;
        private string _dataDir;
        private int? _defaultBorrowDuration;
        private string _displayName;
        private string _externStartCmd;
        private string _externStartCmdArgs;
        private GTYesNo _filterCreoLang;
        /// <summary>
        /// The Global* fields hold the system-wide values from GetSystemEnv(1L), which can be shown
        /// next to the project's own values. ChangeSetting never copies them into _tblProject.
        /// </summary>
        private string _globalCreoAgentHome;
        private string _globalDataDir;
        private int? _globalDefaultBorrowDuration;
        private GTCreoLicServerDto _globalLicServer;
        private GTPtcLicServerBehavior _globalLicServerBehavior;
        private int? _globalMaxBorrowDuration;
        private string _globalProeDir;
        private string _globalProeStdKey;
        private string _globalProeUserDir;
        private string _globalPtcWfCache;
        private string _globalPtcWfRoot;
        private int _groupPos;
        private long _id;
        private bool _isHidden;
        private bool _isLocked;
        private GTCreoLangId _lang;
        private GTCreoLicServerDto _licServer;
        private GTPtcLicServerBehavior _licServerBehavior;
        private int? _maxBorrowDuration;
        private string _maxVersion;
        private string _minVersion;
        private string _proeDir;
        private string _proeStdKey;
        private string _proeUserDir;
        private string _projectImage;
        private string _projectName;
        private bool _projectNameFocus;
        private GTPsfAggregationType _psfAggregationType;
        private string _ptcWfCache;
        private string _ptcWfRoot;
        private GTProePathId _release;
        private int _sortPos;
        private GTYesNo _syncBeforeProjectStart;
        private GTYesNo _syncKey;
        /// <summary>
        /// The project DTO loaded in FetchData. ChangeSetting writes into it, Save persists it, and
        /// the builder calls receive it, so FetchData must run before any of these.
        /// </summary>
        private GTCreoProjectDto _tblProject;
        private int _useExternalStart;
        private bool _useProjectGroups;

        public string ApplProjectDir
        {
            get => this._applProjectDir;
            set => this.SetProperty(ref _applProjectDir, value);
        }
        public GTCreoAppId AppType
        {
            get => this._appType;
            set => this.SetProperty(ref _appType, value);
        }
        /// <summary>
        /// A real change after loading also updates the registry entry, so the project list shows
        /// the new description without waiting for a database reload.
        /// </summary>
        public string Comment
        {
            get => this._comment;
            set
            {
                if (!this.SetProperty(ref _comment, value))
                    return;
                if (IsInit)
                {
                    this.UpdateProjectInRegistry();
                }
            }
        }
        /// <summary>
        /// CommentFocus and ProjectNameFocus exclude each other. A set is ignored while the other
        /// flag is true, and that includes setting this one to false, so the other flag has to be
        /// cleared first.
        /// </summary>
        public bool CommentFocus
        {
            get => this._commentFocus;
            set
            {
                if (this.ProjectNameFocus)
                    return;
                this.SetProperty(ref _commentFocus, value);
            }
        }
        public string CreoAgentHome
        {
            get => this._creoAgentHome;
            set => this.SetProperty(ref _creoAgentHome, value);
        }
        public List<string> CreoVersions
        {
            get => this._creoVersions;
            set => this.SetProperty(ref _creoVersions, value);
        }
        public string DataDir
        {
            get => this._dataDir;
            set => this.SetProperty(ref _dataDir, value);
        }
        public int? DefaultBorrowDuration
        {
            get => this._defaultBorrowDuration;
            set => SetProperty(ref _defaultBorrowDuration, value);
        }
        /// <summary>
        /// Works like Comment. A changed value reaches the registry only once IsInit is true, so
        /// the assignment in FetchData has no effect there.
        /// </summary>
        public string DisplayName
        {
            get => this._displayName;
            set
            {
                if (!this.SetProperty(ref _displayName, value))
                    return;
                if (IsInit)
                {
                    this.UpdateProjectInRegistry();
                }
            }
        }
        public string ExternStartCmd
        {
            get => this._externStartCmd;
            set => this.SetProperty(ref _externStartCmd, value);
        }
        public string ExternStartCmdArgs
        {
            get => this._externStartCmdArgs;
            set => this.SetProperty(ref _externStartCmdArgs, value);
        }
        public GTYesNo FilterCreoLang
        {
            get => this._filterCreoLang;
            set => this.SetProperty(ref _filterCreoLang, value);
        }
        public string GlobalCreoAgentHome
        {
            get => this._globalCreoAgentHome;
            set => this.SetProperty(ref _globalCreoAgentHome, value);
        }
        public string GlobalDataDir
        {
            get => this._globalDataDir;
            set => this.SetProperty(ref _globalDataDir, value);
        }
        public int? GlobalDefaultBorrowDuration
        {
            get => this._globalDefaultBorrowDuration;
            set => SetProperty(ref _globalDefaultBorrowDuration, value);
        }
        public GTCreoLicServerDto GlobalLicServer
        {
            get => this._globalLicServer;
            set => this.SetProperty(ref _globalLicServer, value);
        }
        public GTPtcLicServerBehavior GlobalLicServerBehavior
        {
            get => this._globalLicServerBehavior;
            set => this.SetProperty(ref _globalLicServerBehavior, value);
        }
        public int? GlobalMaxBorrowDuration
        {
            get => this._globalMaxBorrowDuration;
            set => SetProperty(ref _globalMaxBorrowDuration, value);
        }
        public string GlobalProeDir
        {
            get => this._globalProeDir;
            set => this.SetProperty(ref _globalProeDir, value);
        }
        public string GlobalProeStdKey
        {
            get => this._globalProeStdKey;
            set => this.SetProperty(ref _globalProeStdKey, value);
        }
        public string GlobalProeUserDir
        {
            get => this._globalProeUserDir;
            set => this.SetProperty(ref _globalProeUserDir, value);
        }
        public string GlobalPtcWfCache
        {
            get => this._globalPtcWfCache;
            set => this.SetProperty(ref _globalPtcWfCache, value);
        }
        public string GlobalPtcWfRoot
        {
            get => this._globalPtcWfRoot;
            set => this.SetProperty(ref _globalPtcWfRoot, value);
        }
        public int GroupPos
        {
            get { return _groupPos; }
            set { SetProperty(ref _groupPos, value); }
        }
        public long Id
        {
            get => this._id;
            set => this.SetProperty(ref _id, value);
        }
        /// <summary>
        /// After loading, a changed value makes a new GTCreoProjectBuilder run CreateOne on the
        /// stored DTO. Setting the same value again returns early because SetProperty reports no
        /// change.
        /// </summary>
        public bool IsHidden
        {
            get => this._isHidden;
            set
            {
                if (!this.SetProperty(ref _isHidden, value) || !IsInit)
                    return;
                new GTCreoProjectBuilder().CreateOne(_tblProject);
            }
        }

        /// <summary>
        /// Same pattern as IsHidden. The builder is skipped during FetchData because IsInit is
        /// still false then.
        /// </summary>
        public bool IsLocked
        {
            get => this._isLocked;
            set
            {
                if (!this.SetProperty(ref _isLocked, value) || !IsInit)
                    return;
                new GTCreoProjectBuilder().CreateOne(_tblProject);
            }
        }

        /// <summary>
        /// Returns the translated validation message for the named property, or null when it has no
        /// error.
        /// </summary>
        public override string this[string columnName] => this.IndexerValidationTexts(columnName);

        public GTCreoLangId Lang
        {
            get => this._lang;
            set => this.SetProperty(ref _lang, value);
        }
        public GTCreoLicServerDto LicServer
        {
            get => this._licServer;
            set => this.SetProperty(ref _licServer, value);
        }
        public GTPtcLicServerBehavior LicServerBehavior
        {
            get => this._licServerBehavior;
            set => this.SetProperty(ref _licServerBehavior, value);
        }
        public int? MaxBorrowDuration
        {
            get => this._maxBorrowDuration;
            set => SetProperty(ref _maxBorrowDuration, value);
        }
        public string MaxVersion
        {
            get => this._maxVersion;
            set => this.SetProperty(ref _maxVersion, value);
        }
        public string MinVersion
        {
            get => this._minVersion;
            set => this.SetProperty(ref _minVersion, value);
        }
        public string ProeDir
        {
            get => this._proeDir;
            set => this.SetProperty(ref _proeDir, value);
        }
        public string ProeStdKey
        {
            get => this._proeStdKey;
            set => this.SetProperty(ref _proeStdKey, value);
        }
        public string ProeUserDir
        {
            get => this._proeUserDir;
            set => this.SetProperty(ref _proeUserDir, value);
        }
        /// <summary>
        /// Same builder call as IsHidden and IsLocked, made after a real change once loading is
        /// finished.
        /// </summary>
        public string ProjectImage
        {
            get => this._projectImage;
            set
            {
                if (!this.SetProperty(ref _projectImage, value) || !IsInit)
                    return;
                new GTCreoProjectBuilder().CreateOne(_tblProject);
            }
        }
        public string ProjectName
        {
            get => this._projectName;
            set => this.SetProperty(ref _projectName, value);
        }
        /// <summary>
        /// The counterpart of CommentFocus. It is ignored while CommentFocus is true.
        /// </summary>
        public bool ProjectNameFocus
        {
            get => this._projectNameFocus;
            set
            {
                if (this.CommentFocus)
                    return;
                this.SetProperty(ref _projectNameFocus, value);
            }
        }

        public GTPsfAggregationType PsfAggregationType
        {
            get => this._psfAggregationType;
            set => SetProperty(ref _psfAggregationType, value);
        }

        public string PtcWfCache
        {
            get => this._ptcWfCache;
            set => this.SetProperty(ref _ptcWfCache, value);
        }
        public string PtcWfRoot
        {
            get => this._ptcWfRoot;
            set => this.SetProperty(ref _ptcWfRoot, value);
        }
        public GTProePathId Release
        {
            get => this._release;
            set => this.SetProperty(ref _release, value);
        }
        public int SortPos
        {
            get => this._sortPos;
            set => this.SetProperty(ref _sortPos, value);
        }
        /// <summary>
        /// Built on first access and cached in TxTBoxButtonCmdWithParameter. Later reads return the
        /// same command instance.
        /// </summary>
        public ICommand TextBoxButtonCmdWithParameter => TxTBoxButtonCmdWithParameter ??
            (this.TxTBoxButtonCmdWithParameter = new GTSimpleCommand
            {
                CanExecuteDelegate = x => true,
                ExecuteDelegate = x =>
                {
                    // A parameter that is not a string is ignored. A string that matches none of
                    // the names below also does nothing, and at most one branch runs because the
                    // names differ.
                    if (!(x is string parameter))
                        return;
                    if (parameter == "Image")
                        this.ChangeImage();
                    if (parameter == "ApplProjectDir")
                        this.ChangeProjectFolder();
                    if (parameter == "DataDir")
                        this.ChangeDataFolder();
                    if (parameter == "ProeUserDir")
                        this.ChangeProeUserDir();
                    if (parameter == "FixedPath")
                        this.ChangeFixedCreoPath();
                    if (parameter == "WfRoot")
                        this.ChangeWfRoot();
                    if (parameter == "WfCache")
                        this.ChangeWfCache();
                    if (parameter == "CreoAgentHome")
                        this.ChangeCreoAgentHome();

                }
            });
        public int UseExternalStart
        {
            get => this._useExternalStart;
            set => this.SetProperty(ref _useExternalStart, value);
        }
        public bool UseProjectGroups
        {
            get => this._useProjectGroups;
            set => this.SetProperty(ref _useProjectGroups, value);
        }
        public GTYesNo SyncBeforeProjectStart
        {
            get => this._syncBeforeProjectStart;
            set => this.SetProperty(ref _syncBeforeProjectStart, value);
        }

        public GTYesNo SyncKey
        {
            get => this._syncKey;
            set => this.SetProperty(ref _syncKey, value);
        }

        /// <summary>
        /// Seeds the version choices. The leading empty string is the "no limit" entry: FetchData
        /// maps a stored empty or "-1" bound to it.
        /// </summary>
        public GTCreoProjectViewModel()
        {
            this._creoVersions = new List<string>()
            {
                "",
                "F000",
                "M010",
                "M020",
                "M030",
                "M040",
                "M050",
                "M060",
                "M070",
                "M080",
                "M090",
                "M100",
                "M110",
                "M120",
                "M130",
                "M140",
                "M150",
                "M160",
                "M170",
                "M180",
                "M190",
                "M200",
                "M210",
                "M220",
                "M230",
                "M240",
                "M250"
            };
        }

        /// <summary>
        /// Loads project id into the properties. IsInit is cleared first, so each assignment below
        /// skips the registry update, the builder calls, ChangeSetting and Save, because all of
        /// them check IsInit.
        /// </summary>
        public void FetchData(long id)
        {
            this.IsInit = false;

            this._tblProject = GTDataBase.GetInstance().GetProjectById(id);
            // A second lookup result goes to ToolTips, so the tooltip view model never receives
            // _tblProject itself.
            var tooltipProject = GTDataBase.GetInstance().GetProjectById(id);

            ToolTips.SetProject(tooltipProject);

            this.Id = this._tblProject.IntProjectId;
            this.ProjectName = this._tblProject.TxtProjectName;
            this.ApplProjectDir = this._tblProject.TxtApplprojectdir;
            this.DisplayName = this._tblProject.TxtApplProiName;
            this.DataDir = this._tblProject.TxtSutData;
            this.Comment = this._tblProject.TxtComment;
            this.Release = this._tblProject.GetCreoRelease();
            this.AppType = this._tblProject.GetCreoType();
            this.ProeStdKey = this._tblProject.TxtProeKey;
            this.SyncKey = this._tblProject.SutSyncProekeys;
            this.ProeUserDir = this._tblProject.TxtProeUserDir;
            this.ProeDir = this._tblProject.TxtProeDir;
            this.Lang = this._tblProject.GetCreoLang();
            this.UseProjectGroups = this._tblProject.BlnUseGroups;
            this.IsLocked = this._tblProject.BlnLocked;
            this.IsHidden = this._tblProject.BlnHidden;
            this.SortPos = this._tblProject.SortPos;
            this.ExternStartCmd = this._tblProject.ExternStartCmd;
            this.ExternStartCmdArgs = this._tblProject.ExternStartCmdArgs;
            // A null UseExternStart in the database is shown as 0.
            this.UseExternalStart = this._tblProject.UseExternStart ?? 0;
            // An empty ship code and "-1" both become the empty "no limit" entry. On save the
            // empty string is written back, not "-1".
            this.MaxVersion = this._tblProject.HighestShipCode.IsEmpty() || this._tblProject.HighestShipCode == "-1" ? "" : this._tblProject.HighestShipCode;
            this.MinVersion = this._tblProject.LowestShipCode.IsEmpty() || this._tblProject.LowestShipCode == "-1" ? "" : this._tblProject.LowestShipCode;
            this.ProjectImage = this._tblProject.TxtProjectImage;
            // A stored bound missing from the preset list is appended so the selector can show it.
            // For example, a stored "M260" is added after "M250". The Contains checks keep the
            // list free of duplicates across repeated FetchData calls.
            if (!this._creoVersions.Contains(this.MaxVersion))
                this._creoVersions.Add(this.MaxVersion);
            if (!this._creoVersions.Contains(this.MinVersion))
                this._creoVersions.Add(this.MinVersion);
            this.PtcWfCache = this._tblProject.PtcWfCache;
            this.PtcWfRoot = this._tblProject.PtcWfRoot;
            this.CreoAgentHome = this._tblProject.CreoAgentHome;
            this.MaxBorrowDuration = this._tblProject.MaxLicBorrowDuration;
            this.DefaultBorrowDuration = this._tblProject.DefaultLicBorrowDuration;
            this.LicServer = GTDataBase.GetInstance().GetPtcLicServerById(this._tblProject.PtcDefaultLicServer);
            this.LicServerBehavior = this._tblProject.PtcDefaultLicServerBehavior;

            // Environment row 1 supplies the system-wide defaults for the Global* properties.
            var globalSettings = GTDataBase.GetInstance().GetSystemEnv(1L);

            this.GlobalDataDir = globalSettings.SutData;
            this.GlobalProeStdKey = globalSettings.ProeStdKey;
            this.GlobalProeUserDir = globalSettings.ProeUserDir;
            this.GlobalProeDir = globalSettings.ProeDir;
            this.GlobalPtcWfCache = globalSettings.PtcWfCache;
            this.GlobalPtcWfRoot = globalSettings.PtcWfRoot;
            this.GlobalCreoAgentHome = globalSettings.CreoAgentHome;
            this.GlobalMaxBorrowDuration = globalSettings.MaxLicBorrowDuration;
            this.GlobalDefaultBorrowDuration = globalSettings.DefaultLicBorrowDuration;
            this.PsfAggregationType = this._tblProject.PsfAggregationType;
            this.SyncBeforeProjectStart = this._tblProject.SyncBeforeProjectStart;

            this.GlobalLicServer = GTDataBase.GetInstance().GetPtcLicServerById(globalSettings.PtcDefaultLicServer);
            this.GlobalLicServerBehavior = globalSettings.PtcDefaultLicServerBehavior;

            // IsInit is set only after the tooltips are initialised. From here on, property
            // changes run the side effects and persistence paths.
            InitToolTips(false);
            this.IsInit = true;

            // An empty or null DataDir stays as loaded. The shortening below runs only for a real
            // path.
            if (this.DataDir.IsEmpty())
                return;

            // A path under the local data folder is reduced to its last segment. For example, with
            // data folder C:\Data and stored C:\Data\P1, DataDir becomes "P1". Because IsInit is
            // already true, this assignment is no longer blocked by the IsInit guards.
            if (this.DataDir.StartsWith(GTCreoAppUtil.GetDataFolder()))
                this.DataDir = Path.GetFileName(this.DataDir);
        }

        /// <summary>
        /// Copies every editable project property into _tblProject, but only when loading is
        /// finished and all fields pass Validate. Otherwise the DTO keeps its previous values. The
        /// propertyName and oldValue arguments are used only for the "IsValid" check.
        /// </summary>
        protected override void ChangeSetting<O>(string propertyName, O oldValue)
        {
            // Changes to IsValid are skipped because Validate, called in this same condition,
            // assigns IsValid itself.
            if (!this.IsInit || propertyName == "IsValid" || !this.Validate())
                return;
            this._tblProject.TxtProjectName = this.ProjectName;
            this._tblProject.TxtApplprojectdir = this.ApplProjectDir;
            this._tblProject.TxtApplProiName = this.DisplayName;
            this._tblProject.TxtSutData = this.DataDir;
            this._tblProject.TxtComment = this.Comment;
            this._tblProject.SetCreoRelease(this.Release);
            this._tblProject.SetCreoType(this.AppType);
            this._tblProject.TxtProeKey = this.ProeStdKey;
            this._tblProject.SutSyncProekeys = this.SyncKey;
            this._tblProject.TxtProeUserDir = this.ProeUserDir;
            this._tblProject.SetCreoLang(this.Lang);
            this._tblProject.BlnUseGroups = this.UseProjectGroups;
            this._tblProject.BlnLocked = this.IsLocked;
            this._tblProject.BlnHidden = this.IsHidden;
            this._tblProject.HighestShipCode = this.MaxVersion;
            this._tblProject.LowestShipCode = this.MinVersion;
            this._tblProject.TxtProjectImage = this.ProjectImage;
            this._tblProject.TxtProeDir = this.ProeDir;
            this._tblProject.PtcWfCache = this.PtcWfCache;
            this._tblProject.PtcWfRoot = this.PtcWfRoot;
            this._tblProject.CreoAgentHome = this.CreoAgentHome;
            this._tblProject.SortPos = this.SortPos;
            this._tblProject.MaxLicBorrowDuration = this.MaxBorrowDuration;
            this._tblProject.DefaultLicBorrowDuration = this.DefaultBorrowDuration;
            this._tblProject.PsfAggregationType = this.PsfAggregationType;
            this._tblProject.SyncBeforeProjectStart = this.SyncBeforeProjectStart;

            // The license server is stored by its IntId, so LicServer must hold a server object at
            // this point.
            this._tblProject.PtcDefaultLicServer = this.LicServer.IntId;
            this._tblProject.PtcDefaultLicServerBehavior = this.LicServerBehavior;
            this._tblProject.UseExternStart = this.UseExternalStart;
            this._tblProject.ExternStartCmd = this.ExternStartCmd;
            this._tblProject.ExternStartCmdArgs = this.ExternStartCmdArgs;
        }

        /// <summary>
        /// Persists the whole DTO. Before FetchData completes, the IsInit guard turns this into a
        /// no-op, so loading never writes back to the database.
        /// </summary>
        protected override void Save(object sender, PropertyChangedEventArgs e)
        {
            if (!this.IsInit)
                return;
            GTDataBase.GetInstance().SaveProject(this._tblProject);
        }

        /// <summary>
        /// The folder dialog starts at the current value, or at the user profile when it is null. A
        /// null result means no folder was chosen and the current value is kept.
        /// ChangeFixedCreoPath, ChangeWfCache and ChangeWfRoot follow the same pattern.
        /// </summary>
        private void ChangeCreoAgentHome()
        {
            var folder = GTGenericProjectAdminViewModel.OpenFolderDialog(this.CreoAgentHome ?? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));

            if (folder == null)
                return;

            this.CreoAgentHome = folder;
        }

        /// <summary>
        /// The dialog starts at the local data folder. The chosen path goes through
        /// ShortenDataFolder, so folders under a known data root are stored by name only.
        /// </summary>
        private void ChangeDataFolder()
        {
            var folder = GTGenericProjectAdminViewModel.OpenFolderDialog(GTCreoAppUtil.GetDataFolder());

            if (folder == null)
                return;

            this.DataDir = this.ShortenDataFolder(folder);
        }
        private void ChangeFixedCreoPath()
        {
            var folder = GTGenericProjectAdminViewModel.OpenFolderDialog(this.ProeDir ?? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));

            if (folder == null)
                return;

            this.ProeDir = folder;
        }

        /// <summary>
        /// The dialog result is assigned directly, with no null check, unlike the folder pickers.
        /// </summary>
        private void ChangeImage()
        {
            this.ProjectImage = GTGenericProjectAdminViewModel.OpenFileDialogForImg();
        }

        /// <summary>
        /// Unlike the other pickers, this dialog always starts at the user profile, not at the
        /// current ProeUserDir.
        /// </summary>
        private void ChangeProeUserDir()
        {
            var folder = GTGenericProjectAdminViewModel.OpenFolderDialog(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));
            if (folder == null)
                return;
            this.ProeUserDir = folder;
        }

        /// <summary>
        /// The dialog starts at the projects folder.
        /// </summary>
        private void ChangeProjectFolder()
        {
            var folder = GTGenericProjectAdminViewModel.OpenFolderDialog(GTAppUtil.GetProjectsFolder(), true);
            if (folder == null)
                return;
            this.ApplProjectDir = folder;
        }

        private void ChangeWfCache()
        {
            var folder = GTGenericProjectAdminViewModel.OpenFolderDialog(this.PtcWfCache ?? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));

            if (folder == null)
                return;

            this.PtcWfCache = folder;
        }

        private void ChangeWfRoot()
        {
            var folder = GTGenericProjectAdminViewModel.OpenFolderDialog(this.PtcWfRoot ?? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));

            if (folder == null)
                return;

            this.PtcWfRoot = folder;
        }
        /// <summary>
        /// Returns only the last path segment when selectedFolder lies under the main sync server's
        /// data folder or under the local data folder. Otherwise the full path is returned. For
        /// example, with main server path \\srv\share and app system X, the prefix is
        /// \\srv\share\X\data, and \\srv\share\X\data\P1 yields "P1".
        /// </summary>
        private string ShortenDataFolder(string selectedFolder)
        {
            try
            {
                // First throws when no sync server is marked IsMain. The empty catch then falls
                // through to the local data folder check.
                var mainServer = Path.Combine(GTGlobals.GetSyncServer.First(x => x.IsMain).TxtPath, GTAppUtil.GetAppSystem(), "data");

                // A plain, case-sensitive string prefix test. No path normalisation is done before
                // comparing.
                if (selectedFolder.StartsWith(mainServer))
                    return Path.GetFileName(selectedFolder);
            }
            catch
            {

            }
            // Fallback check against the local data folder. A path under neither root is returned
            // unchanged.
            return selectedFolder.StartsWith(GTCreoAppUtil.GetDataFolder()) ? Path.GetFileName(selectedFolder) : selectedFolder;
        }

        /// <summary>
        /// Copies DisplayName and Comment onto the registry's Creo entry with the same id. A
        /// GTSortChangedMessage is then sent, so listeners on the default messenger can re-sort or
        /// refresh the project list.
        /// </summary>
        private void UpdateProjectInRegistry()
        {
            GTProjectRegistry projectRegistry = SimpleIoc.Default.GetInstance<GTProjectRegistry>();

            var project = projectRegistry.GetById(this._id, GTProjectType.Creo);

            project.DisplayName = this.DisplayName;
            project.Description = this.Comment;

            Messenger.Default.Send(new GTSortChangedMessage());
        }
        /// <summary>
        /// Applies the same rules as IndexerValidationTexts, so a change to one should be made in
        /// the other. Every check runs, and any failure leaves IsValid false. An empty
        /// ApplProjectDir, DataDir or ProeStdKey is allowed, but a non-empty one must be a valid
        /// path.
        /// </summary>
        private bool Validate()
        {
            this.IsValid = true;

            if (this.ProjectName.IsEmpty())
                this.IsValid = false;
            // Asks the database whether ProjectName is acceptable, using the same call the indexer
            // treats as the "already exists" check.
            if (!((IGTDataBaseRead)GTDataBase.GetInstance()).CheckProjectName(this.ProjectName, false))
                this.IsValid = false;
            if (!this.ApplProjectDir.IsEmpty() && !this.ApplProjectDir.IsValidPath())
                this.IsValid = false;
            if (this.DisplayName.IsEmpty())
                this.IsValid = false;
            if (!this.DataDir.IsEmpty() && !this.DataDir.IsValidPath())
                this.IsValid = false;
            if (!this.ProeStdKey.IsEmpty() && !this.ProeStdKey.IsValidPath())
                this.IsValid = false;

            return this.IsValid;
        }

        /// <summary>
        /// Returns the first failing rule's message for one property, checked in the same order as
        /// in Validate. Properties without a case, and properties that pass, return null.
        /// </summary>
        private string IndexerValidationTexts(string columnName)
        {
            switch (columnName)
            {
                case "ProjectName":
                    if (this.ProjectName.IsEmpty())
                        return GTLangUtil.GetTranslation("Validation_Required");
                    if (!((IGTDataBaseRead)GTDataBase.GetInstance()).CheckProjectName(this.ProjectName, false))
                        return GTLangUtil.GetTranslation("Validation_Prj_Already_Exists");
                    break;
                case "ApplProjectDir":
                    if (!this.ApplProjectDir.IsEmpty() && !this.ApplProjectDir.IsValidPath())
                        return GTLangUtil.GetTranslation("Validation_No_Valid_Path");
                    break;
                case "DisplayName":
                    if (this.DisplayName.IsEmpty())
                        return GTLangUtil.GetTranslation("Validation_Required");
                    break;
                case "DataDir":
                    if (!this.DataDir.IsEmpty() && !this.DataDir.IsValidPath())
                        return GTLangUtil.GetTranslation("Validation_No_Valid_Path");
                    break;
                case "ProeStdKey":
                    if (!this.ProeStdKey.IsEmpty() && !this.ProeStdKey.IsValidPath())
                        return GTLangUtil.GetTranslation("Validation_No_Valid_Path");
                    break;
            }
            return null;
        }
    }
}
