/*
 * Presents the Windchill connection and workspace settings of either a system environment record
 * or a Creo project as bindable properties, validates them and copies edits back into the wrapped
 * DTO. FetchData picks the database record by the DTO's exact runtime type, fills the properties
 * and tooltips, and always loads the system environment with id 1 into the Global properties. Once
 * the constructor has set IsInit, the ChangeSetting hook writes the current values into the DTO
 * whenever the base invokes it, validating first only for a system environment. The indexer and
 * Validate apply the same rules, and both apply them only when TbxSearchMode is Yes.
 */
using GalaSoft.MvvmLight.Threading;
using Api.Enums.SUT;
using GARDENOR.Properties;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.ViewModel;
using Shared.Enums.SUT;
using Shared.Extensions;
using Shared.i18n;
using System;
using System.Windows.Controls;


namespace GARDENOR.ViewModel
{
    public class GTWindchillViewModel<T> : GTGenericViewModel<T, GTWindchillToolTipViewModel>
    {
        /// <summary>
        /// Backing fields for the editable settings of the wrapped record. The _global fields hold
        /// the nine string settings of system environment 1, which FetchData loads and
        /// ChangeSetting never copies to the DTO.
        /// </summary>
        private GTYesNo _autoReg;
        private string _creoAgentHome;
        private string _globalCreoAgentHome;
        private string _globalMaxHttpUpload;
        private string _globalProWtThreads;
        private string _globalPtcWfCache;
        private string _globalPtcWfRoot;
        private string _globalSutWcContext;
        private string _globalSutWcSrvName;
        private string _globalSutWcSrvUrl;
        private string _globalSutWcWs;
        private string _maxHttpUpload;
        private GTYesNo _optimizeActiveX;
        private string _proWtThreads;
        private string _ptcWfCache;
        private string _ptcWfRoot;
        private GTYesNo _sutAutoRen;
        private string _sutWcContext;
        private GTSutWcContextType _sutWcContextType;
        private GTYesNo _sutWcSetOnline;
        private string _sutWcSrvName;
        private string _sutWcSrvUrl;
        private string _sutWcWs;
        private GTTbxSearchMode _tbxSearchMode;

        /// <summary>
        /// Each setter passes its own name as a string, and the indexer below matches on the same
        /// strings, so renaming a property means changing both.
        /// </summary>
        public GTYesNo AutoReg
        {
            get => _autoReg;
            set => SetProperty(ref _autoReg, value, "AutoReg");
        }

        public string CreoAgentHome
        {
            get => _creoAgentHome;
            set => SetProperty(ref _creoAgentHome, value, "CreoAgentHome");
        }

        /// <summary>
        /// No object-level error is reported; only the per-property indexer reports problems.
        /// </summary>
        public override string Error => string.Empty;

        public string GlobalCreoAgentHome
        {
            get => _globalCreoAgentHome;
            set => SetProperty(ref _globalCreoAgentHome, value, "GlobalCreoAgentHome");
        }

        public string GlobalMaxHttpUpload
        {
            get => _globalMaxHttpUpload;
            set => SetProperty(ref _globalMaxHttpUpload, value, "GlobalMaxHttpUpload");
        }

        public string GlobalProWtThreads
        {
            get => _globalProWtThreads;
            set => SetProperty(ref _globalProWtThreads, value, "GlobalProWtThreads");
        }

        public string GlobalPtcWfCache
        {
            get => _globalPtcWfCache;
            set => SetProperty(ref _globalPtcWfCache, value, "GlobalPtcWfCache");
        }

        public string GlobalPtcWfRoot
        {
            get => _globalPtcWfRoot;
            set => SetProperty(ref _globalPtcWfRoot, value, "GlobalPtcWfRoot");
        }

        public string GlobalSutWcContext
        {
            get => _globalSutWcContext;
            set => SetProperty(ref _globalSutWcContext, value, "GlobalSutWcContext");
        }

        public string GlobalSutWcSrvName
        {
            get => _globalSutWcSrvName;
            set => SetProperty(ref _globalSutWcSrvName, value, "GlobalSutWcSrvName");
        }

        public string GlobalSutWcSrvUrl
        {
            get => _globalSutWcSrvUrl;
            set => SetProperty(ref _globalSutWcSrvUrl, value, "GlobalSutWcSrvUrl");
        }

        public string GlobalSutWcWs
        {
            get => _globalSutWcWs;
            set => SetProperty(ref _globalSutWcWs, value, "GlobalSutWcWs");
        }

        /// <summary>
        /// Returns the translated error for one property, or null for no error. Server name and
        /// workspace are required; the URL and the three paths are optional but must be valid when
        /// filled in. Example: with TbxSearchMode Yes and SutWcSrvName empty, the SutWcSrvName
        /// lookup returns the Validation_Required text; with any other mode it returns null.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                // Any mode other than Yes switches every check off, so no property shows an error.
                if (TbxSearchMode != GTTbxSearchMode.Yes)
                    return null;

                switch (columnName)
                {
                    case "SutWcSrvName":
                        if (SutWcSrvName.IsEmpty())
                            return GTLangUtil.GetTranslation("Validation_Required");
                        break;
                    case "SutWcSrvUrl":
                        if (!SutWcSrvUrl.IsEmpty() && !SutWcSrvUrl.IsValidHttpUrl(true))
                            return GTLangUtil.GetTranslation("Validation_No_Valid_Url");
                        break;
                    case "SutWcWs":
                        if (SutWcWs.IsEmpty())
                            return GTLangUtil.GetTranslation("Validation_Required");
                        break;
                    case "PtcWfRoot":
                        if (!PtcWfRoot.IsEmpty() && !PtcWfRoot.IsValidPath())
                            return GTLangUtil.GetTranslation("Validation_No_Valid_Path");
                        break;
                    case "PtcWfCache":
                        if (!PtcWfCache.IsEmpty() && !PtcWfCache.IsValidPath())
                            return GTLangUtil.GetTranslation("Validation_No_Valid_Path");
                        break;
                    case "CreoAgentHome":
                        if (!CreoAgentHome.IsEmpty() && !CreoAgentHome.IsValidPath())
                            return GTLangUtil.GetTranslation("Validation_No_Valid_Path");
                        break;
                }

                return null;
            }
        }

        public string MaxHttpUpload
        {
            get => _maxHttpUpload;
            set => SetProperty(ref _maxHttpUpload, value, "MaxHttpUpload");
        }

        public GTYesNo OptimizeActiveX
        {
            get => _optimizeActiveX;
            set => SetProperty(ref _optimizeActiveX, value, "OptimizeActiveX");
        }

        public string ProWtThreads
        {
            get => _proWtThreads;
            set => SetProperty(ref _proWtThreads, value, "ProWtThreads");
        }

        public string PtcWfCache
        {
            get => _ptcWfCache;
            set => SetProperty(ref _ptcWfCache, value, "PtcWfCache");
        }

        public string PtcWfRoot
        {
            get => _ptcWfRoot;
            set => SetProperty(ref _ptcWfRoot, value, "PtcWfRoot");
        }

        public GTYesNo SutAutoRen
        {
            get => _sutAutoRen;
            set => SetProperty(ref _sutAutoRen, value, "SutAutoRen");
        }

        public string SutWcContext
        {
            get => _sutWcContext;
            set => SetProperty(ref _sutWcContext, value, "SutWcContext");
        }

        public GTSutWcContextType SutWcContextType
        {
            get => _sutWcContextType;
            set => SetProperty(ref _sutWcContextType, value, "SutWcContextType");
        }

        public GTYesNo SutWcSetOnline
        {
            get => _sutWcSetOnline;
            set => SetProperty(ref _sutWcSetOnline, value, "SutWcSetOnline");
        }

        public string SutWcSrvName
        {
            get => _sutWcSrvName;
            set => SetProperty(ref _sutWcSrvName, value, "SutWcSrvName");
        }

        public string SutWcSrvUrl
        {
            get => _sutWcSrvUrl;
            set => SetProperty(ref _sutWcSrvUrl, value, "SutWcSrvUrl");
        }

        public string SutWcWs
        {
            get => _sutWcWs;
            set => SetProperty(ref _sutWcWs, value, "SutWcWs");
        }

        public GTTbxSearchMode TbxSearchMode
        {
            get => _tbxSearchMode;
            set => SetProperty(ref _tbxSearchMode, value, "TbxSearchMode");
        }

        /// <summary>
        /// FetchData runs before IsInit is set, so ChangeSetting ignores the property assignments
        /// made while loading and does not rewrite the DTO with the values just read for it.
        /// </summary>
        public GTWindchillViewModel(T tbl) : base(tbl)
        {
            FetchData();
            IsInit = true;
        }

        /// <summary>
        /// Hook declared by the base class, given the name and previous value of a property. It
        /// copies the whole current state, not just that property, into the wrapped DTO.
        /// </summary>
        protected override void ChangeSetting<O>(string propertyName, O oldValue)
        {
            if (!IsInit)
                return;

            // Validate assigns IsValid. If that assignment reaches this hook again, this return
            // keeps it from validating and copying a second time.
            if (propertyName == "IsValid")
                return;

            // GetType equality matches only these exact DTO types; a subclass or any other T falls
            // through both branches and nothing is copied.
            if (Tbl.GetType() == typeof(GTTblSystemEnvDto))
            {
                // For a system environment, a failed check stops the copy of every field, valid
                // ones included. With TbxSearchMode Yes and an empty SutWcWs, a new PtcWfRoot
                // stays only in the view model.
                if (!Validate())
                    return;

                var e = Tbl as GTTblSystemEnvDto;
                if (e == null)
                    return;

                e.TbxSearchMode = TbxSearchMode;
                e.SutWcSrvName = SutWcSrvName;
                e.SutWcSrvUrl = SutWcSrvUrl;
                e.SutWcWs = SutWcWs;
                e.SutWcContext = SutWcContext;
                e.SutWcContextType = SutWcContextType;
                e.SutAutoReg = AutoReg;
                e.SutAutoRen = SutAutoRen;
                e.SutWcSetOnline = SutWcSetOnline;
                e.PtcWfRoot = PtcWfRoot;
                e.PtcWfCache = PtcWfCache;
                e.CreoAgentHome = CreoAgentHome;
                // MaxHttpUpload, OptimizeActiveX and ProWtThreads are copied only into a system
                // environment.
                e.MaxHttpUpload = MaxHttpUpload;
                e.OptimizeActivex = OptimizeActiveX;
                e.ProwtThreads = ProWtThreads;
            }
            else if (Tbl.GetType() == typeof(GTCreoProjectDto))
            {
                // A project is written without calling Validate, so it receives values the indexer
                // marks as errors. Its copy also leaves out the upload, ActiveX and thread
                // settings.
                var e = Tbl as GTCreoProjectDto;
                if (e == null)
                    return;


                e.TbxSearchMode = TbxSearchMode;
                e.SutWcSrvName = SutWcSrvName;
                e.SutWcSrvUrl = SutWcSrvUrl;
                e.SutWcWs = SutWcWs;
                e.SutWcContext = SutWcContext;
                e.SutWcContextType = SutWcContextType;
                e.SutAutoReg = AutoReg;
                e.SutAutoRen = SutAutoRen;
                e.SutWcSetOnline = SutWcSetOnline;
                e.PtcWfRoot = PtcWfRoot;
                e.PtcWfCache = PtcWfCache;
                e.CreoAgentHome = CreoAgentHome;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // Base cleanup runs first for both values of disposing; this class adds nothing of its
            // own.
            base.Dispose(disposing);
            if (disposing)
            {
            }
        }

        public void Dispose()
        {
            // SuppressFinalize after Dispose(true) keeps the runtime from finalizing an object
            // whose cleanup already ran.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Reloads from the database rather than from Tbl's own fields; only the id is read from
        /// the DTO.
        /// </summary>
        public override void FetchData()
        {
            if (Tbl.GetType() == typeof(GTTblSystemEnvDto))
            {
                var e = Tbl as GTTblSystemEnvDto;

                if (e == null)
                    return;

                // The record id comes from the DTO, and the returned record supplies all fifteen
                // settings.
                var v = GTDataBase.GetInstance().GetSystemEnv(e.IntSystemEnvId);

                TbxSearchMode = v.TbxSearchMode;
                SutWcSrvName = v.SutWcSrvName;
                SutWcSrvUrl = v.SutWcSrvUrl;
                SutWcWs = v.SutWcWs;
                SutWcContext = v.SutWcContext;
                SutWcContextType = v.SutWcContextType;
                AutoReg = v.SutAutoReg;
                SutAutoRen = v.SutAutoRen;
                SutWcSetOnline = v.SutWcSetOnline;
                PtcWfRoot = v.PtcWfRoot;
                PtcWfCache = v.PtcWfCache;
                CreoAgentHome = v.CreoAgentHome;
                MaxHttpUpload = v.MaxHttpUpload;
                OptimizeActiveX = v.OptimizeActivex;
                ProWtThreads = v.ProwtThreads;

                // Tooltips are set to global mode here for a system environment, and to non-global
                // mode below for a project.
                ToolTips.IsGlobal(true);
                InitToolTips(true);
            }
            else if (Tbl.GetType() == typeof(GTCreoProjectDto))
            {
                var e = Tbl as GTCreoProjectDto;

                if (e != null)
                {
                    // A project record fills twelve settings; MaxHttpUpload, OptimizeActiveX and
                    // ProWtThreads keep whatever values they had.
                    var v = GTDataBase.GetInstance().GetProjectById(e.IntProjectId);

                    TbxSearchMode = v.TbxSearchMode;
                    SutWcSrvName = v.SutWcSrvName;
                    SutWcSrvUrl = v.SutWcSrvUrl;
                    SutWcWs = v.SutWcWs;
                    SutWcContext = v.SutWcContext;
                    SutWcContextType = v.SutWcContextType;
                    AutoReg = v.SutAutoReg;
                    SutAutoRen = v.SutAutoRen;
                    SutWcSetOnline = v.SutWcSetOnline;
                    PtcWfRoot = v.PtcWfRoot;
                    PtcWfCache = v.PtcWfCache;
                    CreoAgentHome = v.CreoAgentHome;

                    ToolTips.IsGlobal(false);
                    InitToolTips(false);
                }
            }

            // Runs for every T, after either branch or neither. System environment 1 supplies the
            // Global values, so a project view holds both its own settings and those of that
            // record.
            var dbg = GTDataBase.GetInstance().GetSystemEnv(1);

            GlobalSutWcSrvName = dbg.SutWcSrvName;
            GlobalSutWcSrvUrl = dbg.SutWcSrvUrl;
            GlobalSutWcWs = dbg.SutWcWs;
            GlobalSutWcContext = dbg.SutWcContext;
            GlobalPtcWfRoot = dbg.PtcWfRoot;
            GlobalPtcWfCache = dbg.PtcWfCache;
            GlobalCreoAgentHome = dbg.CreoAgentHome;
            GlobalMaxHttpUpload = dbg.MaxHttpUpload;
            GlobalProWtThreads = dbg.ProwtThreads;
        }

        /// <summary>
        /// Applies the indexer's rules in one pass and records the result in IsValid. IsValid is
        /// reset to true first and every check runs without stopping early, so the result is false
        /// when any one fails: an empty server name with a valid workspace still gives false.
        /// </summary>
        private bool Validate()
        {
            IsValid = true;

            if (TbxSearchMode != GTTbxSearchMode.Yes)
                return IsValid;

            if (SutWcSrvName.IsEmpty())
                IsValid = false;

            // As in the indexer, the URL is checked only when filled in.
            if (!SutWcSrvUrl.IsEmpty() && !SutWcSrvUrl.IsValidHttpUrl(true))
                IsValid = false;

            if (SutWcWs.IsEmpty())
                IsValid = false;

            if (!PtcWfRoot.IsEmpty() && !PtcWfRoot.IsValidPath())
                IsValid = false;

            if (!PtcWfCache.IsEmpty() && !PtcWfCache.IsValidPath())
                IsValid = false;

            if (!CreoAgentHome.IsEmpty() && !CreoAgentHome.IsValidPath())
                IsValid = false;

            return IsValid;
        }
    }
}
