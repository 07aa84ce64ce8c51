/*
 * Builds one Creo project entry for the launcher from a project DTO and the system environment.
 * The constructor runs a fixed sequence: it collects unit tags, logs the project, and loads custom
 * groups. It may delete PSF keys, picks an image, and applies user customizations. It then gathers
 * PSF keys, validates the app and composes the release text. Outside admin mode it also runs the
 * starter checks, which create the view model. The view model (Model) is created once by
 * CreateViewModel. CalcLic later reconciles the "no free license" error "8" against Model's free
 * license count. The information and customization views block until Model exists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Api.Enums.SUT;
using CreoApp.DApp.Creo;
using GalaSoft.MvvmLight.Messaging;
using GARDENOR.Configurator.UI;
using GARDENOR.Shared.Config;
using GARDENOR.Shared.DApp.Creo;
using GARDENOR.Shared.DApp.Creo.License;
using GARDENOR.Shared.DApp.Creo.UI;
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DApp.Generic.UI.Admin;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.Logging;
using GARDENOR.ViewModel;
using Shared;
using Shared.AppStatus;
using Shared.DApp;
using Shared.DApp.Generic;
using Shared.DB.DTO;
using Shared.DB.Enums;
using Shared.DB.Model;
using Shared.Enums;
using Shared.Enums.SUT;
using Shared.Extensions;
using Shared.i18n;
using Shared.Messages;
using Shared.Util;

namespace GARDENOR.Core.DApp.Creo
{
    public sealed class GTCreoProject : GTAbstractProject<GTCreoApp, GTCreoProjectDto, GTTblSystemEnvDto, GTCreoInfoViewModel, GTCreoLicenseContext, GTAlwaysActiveContext>
    {
        #region Fields

        /// <summary>
        /// True when the environment's SutDupGroup is Yes; CalcLic uses it to choose which
        /// license-count rules apply.
        /// </summary>
        private readonly bool _dupGroup;
        /// <summary>
        /// Holds Prj.TxtLangId as it stands after DoCustomizations has run, so a customized or
        /// command-line language is already in it; it is handed to the view model.
        /// </summary>
        private readonly string _origLang;
        /// <summary>
        /// Stays null in admin mode; otherwise "-" unless Windchill search mode is on, in which
        /// case it becomes "name (url)". The view model receives it.
        /// </summary>
        private readonly string _wtUrl;

        private string _borrowEndDate;
        private UIElement _cui;
        private string _displayName;
        private string _release;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// keyDeletionHelper is shared across the projects being built and keyed by execution
        /// directory, so DeletePsfKeys runs at most once per directory. The statement order
        /// matters: Id is set before RefreshCustomGroups, and DoCustomizations runs before
        /// DoValidate so customized values are on Prj when the app validates.
        /// </summary>
        public GTCreoProject(GTCreoApp app, GTCreoProjectDto p, GTTblSystemEnvDto sysEnv, GTCreoLicenseContext licContext, IDictionary<string, bool> keyDeletionHelper) : base(app, p, sysEnv, licContext)
        {
            System.Diagnostics.Stopwatch stopWatch = new System.Diagnostics.Stopwatch();
            //-------------- start timer ---------------
            stopWatch.Start();

            // Only units with a non-empty name contribute, and each adds its config path; the same
            // list is then shared with the app.
            TagList = new GTTagList();
            foreach (GTTreeViewUnitItemDto unit in GTAbstractGlobals.CurrentUnits.Where(u => !u.Unit.TxtUnitName.IsEmpty()))
            {
                TagList.Add(unit.Unit.TxtConfigPath);
            }

            app.TagList = TagList;

            GTAppStatusHandler appStatus = GTGlobals.AppStatus;
            IsDebug = appStatus.Contains(GTAppStates.CreoDebug);
            SortPos = p.SortPos;
            Id = p.IntProjectId;
            PrjName = p.TxtProjectName;
            GTProjectLogger.GetInstance().AddMessage(p.IntProjectId, GTProjectType.Creo, GTProjectLogger.GenerateHeader(p.TxtProjectName));
            GTProjectLogger.GetInstance().AddMessage(p.IntProjectId, GTProjectType.Creo, $"Parameter: {Prj.TxtProjectName}");
            Name = p.TxtApplProiName;
            Description = p.TxtComment;
            // Captured here because the field is readonly and can only be set in the constructor.
            _dupGroup = sysEnv.SutDupGroup == GTYesNo.Yes;

            // Needs Id, set above, because the group lookup is keyed by project id and
            // ProjectType.
            RefreshCustomGroups();

            try
            {
                // Deletion only happens outside admin mode and only when the sync type is
                // YesAndDelete. Any exception from the check or the deletion is swallowed, so
                // construction continues.
                if (!GTGlobals.AppStatus.Contains(GTAppStates.Admin) && sysEnv.SutSyncProekeys == GTPsfSyncType.YesAndDelete)
                {
                    if (!keyDeletionHelper.ContainsKey(app.GetExecutionDir()))
                    {
                        keyDeletionHelper[app.GetExecutionDir()] = app.DeletePsfKeys();
                    }
                }
            }
            catch
            {
            }

            DecideImage(app, p);

            if (!GTGlobals.AppStatus.Contains(GTAppStates.Admin))
            {
                _wtUrl = "-";
                if (Prj.TbxSearchMode == GTTbxSearchMode.Yes)
                {
                    try
                    {
                        // With a name "WT" and URL "u" this yields "WT (u)"; if the concatenation
                        // throws, the text becomes "Invalid URI" instead.
                        _wtUrl = Prj.SutWcSrvName + $" ({Prj.SutWcSrvUrl})";
                    }
                    catch
                    {
                        _wtUrl = "Invalid URI";
                    }
                }

                DoCustomizations();
            }

            CalcPsfKeys(p);
            DoValidate(app);

            string versionRelease = app.GetRelease() == app.GetVersion() ? app.GetRelease() : app.GetRelease() + " " + app.GetVersion();
            string ext = (Prj.UseExternStart == 1) ? "(Extern)" : "";

            Release = $"Creo {Prj.GetCreoType()} {versionRelease} {ext}".Trim();
            Group = app.GetAutoGroup();
            // This overwrites the IsValid value set inside DoValidate, so the app's own error
            // state decides validity.
            IsValid = !app.HasErrors();
            HasWarnings = app.HasWarnings();
            IsLocked = Prj.BlnLocked;
            IsHidden = Prj.BlnHidden;
            _origLang = Prj.TxtLangId;

            if (!GTGlobals.AppStatus.Contains(GTAppStates.Admin))
            {
                // Starter validations create the view model, so Model is non-null after this point
                // outside admin mode. In admin mode Model stays null until CreateViewModel is
                // called elsewhere.
                DoStarterValidations(app, p);

                // Keeps IsDebug in step with the CreoDebug application state when it is added or
                // removed later.
                Messenger.Default.Register<GTAddAppStatus>(this, CheckAddDebug);
                Messenger.Default.Register<GTRemoveAppStatus>(this, CheckRemoveDebug);
            }

            stopWatch.Stop();
            //------------ stop timer ----------------------------------
            GTProjectLogger.GetInstance().AddMessage(p.IntProjectId, GTProjectType.Creo, $"Calculation duration in seconds: {stopWatch.Elapsed.Seconds}.{stopWatch.Elapsed.Milliseconds}");
            // The task is not awaited, so construction does not wait for the log file to be
            // written.
            LogFileAsync().ConfigureAwait(false);
        }

        #endregion Constructors

        #region Properties

        public override string BorrowEndDate
        {
            get => _borrowEndDate;
            set => SetProperty(ref _borrowEndDate, value);
        }

        /// <summary>
        /// Each access builds a fresh admin control; nothing is cached.
        /// </summary>
        public override UIElement ConfigArea => CreateNewAdminUi();

        public override UIElement CustomizationUi
        {
            // A null result from InitCustomView (admin mode) is not cached, so each read calls it
            // again.
            get => _cui ?? (_cui = InitCustomView());
            set => _cui = value;
        }

        public override string DisplayName
        {
            // Falls back to the DTO's application name until a display name is assigned.
            get => _displayName ?? Prj.TxtApplProiName;
            set => _displayName = value;
        }

        public bool IsCustomized { get; set; }

        public List<GTCreoLangId> LangToShow { get; set; }

        public GTCreoInformation ProjectInfoUi { get; private set; }

        /// <summary>
        /// Zero is the project-type key used when loading custom group associations.
        /// </summary>
        public override int ProjectType => 0;

        public List<GTPsfKeyUsageDto> PsfKeyList { get; set; }

        public override string Release
        {
            get => _release;
            set => SetProperty(ref _release, value);
        }

        public bool UserMustDefine { get; set; }

        public Action ReassignTemplate { get; set; }

        #endregion Properties

        /// <summary>
        /// Uses the free license count held by the view model's license context. It sets or clears
        /// error "8" on the project Model points to and mirrors the result on this instance. For
        /// example, with no free license, no current error and DisplayInvalidProjects set to
        /// Withwarnings, both instances get a warning "8". Once the count is 1 or more again, that
        /// warning is cleared. The view model is recalculated at the end.
        /// </summary>
        public void CalcLic()
        {
            if (Model == null)
            {
                return;
            }

            if (IsBorrowed)
            {
                //free license count is not reduced by borrowed license
                return;
            }

            // Model keeps only a weak reference to its project; if that target is gone there is
            // nothing to update.
            if (!(Model.Prj.TryGetTarget(out GTCreoProject project)))
            {
                return;
            }

            GTLicenseContextViewModel lvm = Model.LicenseViewModel;

            // These rules apply unless duplicate groups are enabled and the XtopFound state is
            // present.
            if (!_dupGroup || !GTGlobals.AppStatus.Contains(GTAppStates.XtopFound))
            {
                if (lvm.FreeLicCount < 1 && Model != null && project.ErrorObject == null && project.SysEnv.DisplayInvalidProjects == GTDisplayProjects.Withwarnings)
                {
                    project.ErrorObject = new GTErrorObject("8", "No free PTC Creo license available", GTErrorObject.GTSeverity.Warning);
                    project.HasWarnings = true;
                    HasWarnings = true;
                    ErrorObject = project.ErrorObject;
                }
                else if (lvm.FreeLicCount >= 1 && project.ErrorObject != null && project.ErrorObject.Error == "8" && project.SysEnv.DisplayInvalidProjects == GTDisplayProjects.Withwarnings)
                {
                    project.ErrorObject = null;
                    project.HasWarnings = false;
                    HasWarnings = false;
                    ErrorObject = project.ErrorObject;
                }
                else if (lvm.FreeLicCount < 1 && Model != null && project.ErrorObject == null && project.SysEnv.DisplayInvalidProjects == GTDisplayProjects.Yes)
                {
                    // With Yes, a missing license is reported as an error rather than a warning,
                    // and the warning flags are left alone.
                    project.ErrorObject = new GTErrorObject("8", "No free PTC Creo license available", GTErrorObject.GTSeverity.Error);
                    ErrorObject = project.ErrorObject;
                }
                else if (lvm.FreeLicCount >= 1 && project.ErrorObject != null && project.ErrorObject.Error == "8" && project.SysEnv.DisplayInvalidProjects == GTDisplayProjects.Yes)
                {
                    project.ErrorObject = null;
                    ErrorObject = project.ErrorObject;
                }
                else if (lvm.FreeLicCount < 1 && Model != null && project.ErrorObject == null && project.SysEnv.DisplayInvalidProjects == GTDisplayProjects.Deactivated)
                {
                    // With Deactivated, the error is raised and the entry is also locked.
                    project.ErrorObject = new GTErrorObject("8", "No free PTC Creo license available", GTErrorObject.GTSeverity.Error);
                    ErrorObject = project.ErrorObject;
                    IsLocked = true;
                }
                else if (lvm.FreeLicCount >= 1 && project.ErrorObject != null && project.ErrorObject.Error == "8" && project.SysEnv.DisplayInvalidProjects == GTDisplayProjects.Deactivated)
                {
                    project.ErrorObject = null;
                    ErrorObject = project.ErrorObject;
                    IsLocked = true;
                }
                else
                {
                    // No rule above matched, for example because another error is already set. A
                    // leftover error "8" is still cleared so it does not outlive the license
                    // shortage.
                    if (project.ErrorObject?.ErrorNumber == "8")
                    {
                        project.ErrorObject = null;
                        ErrorObject = null;
                        project.HasWarnings = false;
                        HasWarnings = false;
                    }
                }
            }
            else if (lvm.FreeLicCount == 0 && !GTGlobals.AppStatus.Contains(GTAppStates.XtopFound))
            {
                project.ErrorObject = new GTErrorObject("8", "No free PTC Creo license available", GTErrorObject.GTSeverity.Error);
                ErrorObject = project.ErrorObject;
                project.HasErrors = true;
                HasErrors = true;
            }
            else
            {
                // Duplicate group with XtopFound: a previous error "8" is cleared so the entry
                // becomes usable again.
                if (project.ErrorObject?.ErrorNumber == "8")
                {
                    project.ErrorObject = null;
                    ErrorObject = null;
                    project.HasWarnings = false;
                    HasWarnings = false;
                }
            }

            CreateViewModel(project.App);
        }

        /// <summary>
        /// The view model is built only on the first call, with 4 items per page and 4 rows when
        /// the environment leaves those values null. Every call then runs Model.Calc, so repeated
        /// calls refresh rather than rebuild it.
        /// </summary>
        public override void CreateViewModel(GTCreoApp app)
        {
            if (Model == null)
            {
                Model = new GTCreoInfoViewModel(this, _wtUrl, _origLang, GTGlobals.SystemEnv.ItemsPerPage ?? 4, GTGlobals.SystemEnv.RowsCount ?? 4, app.TkNames) { UserUi = app.UserUiDest };
            }

            Model.Calc();
        }

        /// <summary>
        /// Writes the resolved start paths and key to the project log, creates the view model, and
        /// then checks the advanced extension license. When the AdvancedExt status is active
        /// outside admin and worker mode and that license is missing, the entry gets error "-8" and
        /// is locked.
        /// </summary>
        public void DoStarterValidations(GTCreoApp app, GTCreoProjectDto p)
        {
            GTProjectLogger.GetInstance().AddMessage(p.IntProjectId, GTProjectType.Creo, $"Appl_Project_Dir: {Prj.TxtApplprojectdir}");
            GTProjectLogger.GetInstance().AddMessage(p.IntProjectId, GTProjectType.Creo, $"SUTDATA: {Prj.TxtSutData}");
            GTProjectLogger.GetInstance().AddMessage(p.IntProjectId, GTProjectType.Creo, $"Proe_Std_Key: {Prj.TxtProeKey}");
            GTProjectLogger.GetInstance().AddMessage(p.IntProjectId, GTProjectType.Creo, $"Proe_Dir: {this.App.AppDefinition.InstallDir}");
            GTProjectLogger.GetInstance().AddMessage(p.IntProjectId, GTProjectType.Creo, $"Common_Files_Dir: {this.App.AppDefinition.CommonFilesLocation}");
            GTProjectLogger.GetInstance().AddMessage(p.IntProjectId, GTProjectType.Creo, $"Proe_User_Dir: {app.ResolveSetting(Prj.TxtProeUserDir)}");
            GTProjectLogger.GetInstance().AddMessage(p.IntProjectId, GTProjectType.Creo, $"Information: {this.App.AppDefinition.DisplayName} {this.App.AppDefinition.GetRelease()} {this.App.AppDefinition.GetVersion()}");
            CreateViewModel(app);

            if (!GTGlobals.AppStatus.Contains(GTAppStates.Admin) && !GTGlobals.AppStatus.Contains(GTAppStates.Worker) && GTGlobals.GardeNorStati.Contains(GTGardenorStatus.AdvancedExt) && !GTGlobals.HasAdvExtLic)
            {
                // Model was just created above, so this only fails if its weak reference no longer
                // has a target.
                if (!(Model.Prj.TryGetTarget(out GTCreoProject project)))
                {
                    return;
                }

                project.ErrorObject = new GTErrorObject("-8", "No free gardenor_adv_ext license available", GTErrorObject.GTSeverity.Error);
                ErrorObject = project.ErrorObject;
                IsLocked = true;

                GTProjectLogger.GetInstance().AddMessage(p.IntProjectId, GTProjectType.Creo, "Deactivated: No free gardenor_adv_ext license available");
            }
        }

        /// <summary>
        /// Clears the previous error state before app.OnValidate so stale errors do not survive
        /// revalidation. A GTValidationException from any step marks the project invalid with that
        /// exception's error object.
        /// </summary>
        public void DoValidate(GTCreoApp app)
        {
            try
            {
                if (!GTGlobals.AppStatus.Contains(GTAppStates.Admin))
                {
                    // FilterCreoLang set to Yes limits the list to installed languages; otherwise
                    // every language is offered.
                    LangToShow = SysEnv.FilterCreoLang == GTYesNo.Yes ? this.App.AppDefinition.GetInstalledLang() : this.App.AppDefinition.GetAllLang();

                    ErrorObject = null;
                    HasErrors = false;
                    app.SetError(null);
                    app.OnValidate(this); //IMPORTANT must stand before model creation because user language check

                    try
                    {
                        // LicVersion is parsed as a double and truncated, so "11.5" becomes 11. If
                        // parsing or the lookup throws, the license is treated as not borrowed and
                        // BorrowEndDate keeps its previous value.
                        DateTime? dt = GTCreoAppUtil.GetBorrowEndDate(App.Features, (int)double.Parse(App.AppDefinition.LicVersion));
                        IsBorrowed = dt != null;
                        // The date uses the current culture's short date pattern; no end date
                        // gives an empty BorrowEndDate.
                        string endDate = dt?.Date.ToString("d") ?? "";
                        BorrowEndDate = endDate.IsEmpty() ? "" : GTLangUtil.GetTranslation("Lic_Borrowed_Until", endDate);
                    }
                    catch
                    {
                        IsBorrowed = false;
                    }
                }

                // A borrowed license skips the license server contexts. The server list is split
                // on ';', so "A;B" sends two messages, one per server.
                if (!IsBorrowed && !GTGlobals.AppStatus.Contains(GTAppStates.Admin) && !app.LicServers.IsEmpty())
                {
                    foreach (string licServer in app.LicServers.Split(';'))
                    {
                        Messenger.Default.Send(new GTAddPtcLicenseContextMessage(licServer, app.BaseLics, app.Features, app.AppDefinition.Strategy.GetPfPlStatus(), app.GetLicResFile(), GTGlobals.SystemEnv.TimeoutFlexserverInMilliseconds));
                    }
                }

                IsValid = true;
            }
            catch (GTValidationException ve)
            {
                IsValid = false;
                ErrorObject = ve.ErrorObject;
            }
        }

        /// <summary>
        /// Maps the Creo application type to its default group; any type not listed throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public override GTProjectGrouping GetDefaultGrouping()
        {
            switch (Prj.GetCreoType())
            {
                case GTCreoAppId.Parametric:
                    return GTProjectGrouping.Parametric;

                case GTCreoAppId.Direct:
                    return GTProjectGrouping.Direct;

                case GTCreoAppId.Simulate:
                    return GTProjectGrouping.Simulate;

                case GTCreoAppId.Layout:
                    return GTProjectGrouping.Layout;

                case GTCreoAppId.OptionsModeler:
                    return GTProjectGrouping.OptionsModeler;

                default:
                    throw new ArgumentOutOfRangeException(Prj.GetCreoType().ToString());
            }
        }

        public string UserUiDestination
        {
            get => App.UserUiDest;
            set
            {
                App.UserUiDest = value;
                // The first validation runs before the model exists; the model takes the value
                // from the app when it is created.
                if (Model != null)
                    Model.UserUi = value;
            }
        }

        public override string GetDescription()
        {
            return Prj.TxtProjectName;
        }

        public override bool GetHidden()
        {
            return Prj.BlnHidden;
        }

        public override UIElement GetInformationUi()
        {
            // Blocks until Model exists, because the information view is built from it.
            return WaitForModel();
        }

        public override long GetKey()
        {
            return Prj.IntProjectId;
        }

        public List<GTCreoLangId> GetLangToShow()
        {
            // Asks the app on every call, using the environment's language filter flag; LangToShow
            // holds the list chosen during validation instead.
            return App.GetLangsToShow(SysEnv.FilterCreoLang);
        }

        public string GetLicserverFromPsf()
        {
            return App.GetLicserverFromPsf();
        }

        public override bool GetLocked()
        {
            return Prj.BlnLocked;
        }

        public override string GetName()
        {
            return Prj.TxtApplProiName;
        }

        public override IGTIsSortable GetNewSortableViewModel()
        {
            return new GTCreoProjectViewModel();
        }

        /// <summary>
        /// Recomputes the license state whenever license availability may have changed.
        /// </summary>
        public void LicMightChanged()
        {
            CalcLic();
        }

        /// <summary>
        /// Rebuilds the group-to-position map from the database, then raises GroupPos so bound
        /// views re-read the positions.
        /// </summary>
        public override void RefreshCustomGroups()
        {
            GroupPosHolder.Clear();
            List<GTTblCustomProjectGroupAssociationDto> groups = GTDataBase.GetInstance().GetGroupsForGrouping(Id, ProjectType);
            foreach (GTTblCustomProjectGroupAssociationDto g in groups)
            {
                GroupPosHolder.Add(g.CpgId, g.Pos);
            }

            RaisePropertyChanged(nameof(GroupPos));
        }

        public override void ReValidateProject(bool fullValidation)
        {
            // Needs Model to exist; it is null in admin mode unless CreateViewModel has been
            // called.
            Model.ReValidateProject(fullValidation);
        }

        public void SelectAllSelectables(bool state)
        {
            App.SetAllSelectables(state);
        }

        #region Private Methods

        /// <summary>
        /// An empty key list returns early and leaves PsfKeyList as it was.
        /// </summary>
        private void AddPsfKeys(List<GTPsfKeyUsageDto> keys)
        {
            if (!keys.Any())
            {
                return;
            }

            PsfKeyList.Clear();
            foreach (GTPsfKeyUsageDto key in keys.Where(k => !PsfKeyList.Contains(k)))
            {
                PsfKeyList.Add(key);
            }
        }

        /// <summary>
        /// Runs only with the advanced extension license; without it PsfKeyList stays unset. Keys
        /// are requested in a fixed order: standard (id 1), each current unit, the machine's
        /// computer group, the user's group and finally the project. Failures in the unit step are
        /// ignored. Any other exception is logged and leaves an empty list.
        /// </summary>
        private void CalcPsfKeys(GTCreoProjectDto p)
        {
            try
            {
                if (!GTGlobals.HasAdvExtLic)
                {
                    return;
                }

                PsfKeyList = GTDataBase.GetInstance().GetPsfKeyForProject(1, GTAccessGroupType.Standard).ToList();

                try
                {
                    if (GTGlobals.UseUnits())
                    {
                        foreach (GTTreeViewUnitItemDto unit in GTAbstractGlobals.CurrentUnits)
                        {
                            // A unit without a system environment id is queried with -1.
                            AddPsfKeys(GTDataBase.GetInstance().GetPsfKeyForProject(unit.Unit.IntSysEnvId ?? -1, GTAccessGroupType.Unit).ToList());
                        }
                    }
                }
                catch
                {
                    //ignored
                }

                GTTblComputergroupDto comp = GTDataBase.GetInstance().GetComputerGroupForCurrentMachine();
                // The computer group and the user group are only queried when they are bound to a
                // system environment.
                if (comp?.IntSystemEnvId != null)
                {
                    AddPsfKeys(GTDataBase.GetInstance().GetPsfKeyForProject(comp.IntComputerGroupId, GTAccessGroupType.Computergroup).ToList());
                }

                GTTblUserGroupDto group = GTDataBase.GetInstance().GetUserGroupForCurrentUser();
                if (group?.IntSystemEnvId != null)
                {
                    AddPsfKeys(GTDataBase.GetInstance().GetPsfKeyForProject(group.IntUserGroupId, GTAccessGroupType.Usergroup).ToList());
                }

                AddPsfKeys(GTDataBase.GetInstance().GetPsfKeyForProject(p.IntProjectId, GTAccessGroupType.Project).ToList());
            }
            catch (Exception ex)
            {
                Logger.Error(ex);

                PsfKeyList = new List<GTPsfKeyUsageDto>();
            }
        }

        private void CheckAddDebug(GTAddAppStatus obj)
        {
            if (obj.NewState == GTAppStates.CreoDebug) IsDebug = true;
        }

        private void CheckRemoveDebug(GTRemoveAppStatus obj)
        {
            if (obj.RemoveState == GTAppStates.CreoDebug) IsDebug = false;
        }

        private GTGenericAdminControl CreateNewAdminUi()
        {
            GTGenericAdminControl mainUi = new GTGenericAdminControl();
            GTCreoProjectAdminUi ui = new GTCreoProjectAdminUi(Id);
            mainUi.AddToContent(ui);
            ui.SetWtPresenter(new GTWindchillControl(new GTWindchillViewModel<GTCreoProjectDto>(Prj)));
            ui.SetEnvPresenter(new GTPrjEnvSettingsControl(Prj.IntProjectId));
            return mainUi;
        }

        private void DecideImage(IGTBaseApp app, GTCreoProjectDto p)
        {
            Img = ((!p.TxtProjectImage.IsEmpty()) && (File.Exists(Path.Combine(GTAppUtil.GetProjectsImageFolder(), p.TxtProjectImage)))
                ? Path.Combine(GTAppUtil.GetProjectsImageFolder(), p.TxtProjectImage)
                : "Resources/creo" + app.GetRelease()?[0] + "_" + p.GetCreoType().GetApplicationTypeAttribute() + ".png");
        }

        private void DoCustomizations()
        {
            if (GTGlobals.AppStatus.Contains(GTAppStates.Admin))
            {
                return; //admin doesn't like customizations :)
            }

            // Applies per-user customizations to Prj: a start key when the project has none, and
            // the language. The "gardenor:L" command argument forces the language step to run even
            // with no stored customizations.
            List<GTTblProjectCustom> customizations = GTGlobals.UserCustomization.GetCustomizations(Prj.IntProjectId);
            if (customizations.Count == 0 && !GTAbstractGlobals.CmdArgs.ContainsKey("gardenor:L"))
            {
                //there are no customizations
                return;
            }

            if (Prj.TxtProeKey.IsEmpty())
            {
                try
                {
                    // First throws when no key customization exists; the catch below then leaves
                    // the key empty.
                    GTTblProjectCustom customContent = customizations.First(x => x.Key == "txtProeKey");
                    // The stored value is a key id, looked up first among the project's keys. If
                    // there are none, the first unit with keys is used, then the standard keys. An
                    // id with no match, or one that does not parse, leaves TxtProeKey empty.
                    IEnumerable<GTPsfKeyUsageDto> keys = GTDataBase.GetInstance().GetPsfKeyForProject(Prj.IntProjectId, GTAccessGroupType.Project).ToList();
                    if (GTGlobals.UseUnits())
                    {
                        foreach (GTTreeViewUnitItemDto unit in GTAbstractGlobals.CurrentUnits)
                        {
                            if (!keys.Any())
                            {
                                keys = GTDataBase.GetInstance().GetPsfKeyForProject(unit.Unit.IntId, GTAccessGroupType.Unit).ToList();
                            }
                        }
                    }

                    if (!keys.Any())
                    {
                        keys = GTDataBase.GetInstance().GetPsfKeyForProject(1, GTAccessGroupType.Standard).ToList();
                    }

                    GTPsfKeyUsageDto keyUsageDto = keys.First(x => x.KeyId == long.Parse(customContent.Value));

                    Prj.TxtProeKey = keyUsageDto.PsfKey;
                }
                catch
                {
                }
            }

            // Language customization only applies when the environment shows language selection.
            if (SysEnv.DisplayLangSel != GTYesNo.Yes)
            {
                return;
            }

            try
            {
                if (GTAbstractGlobals.CmdArgs.ContainsKey("gardenor:L"))
                {
                    //command arg overrules customization values
                    int lang = GetValueByCommandArgAttribute(GTAbstractGlobals.CmdArgs.GetCmdArg("gardenor:L"));
                    // An unrecognized command-line language gives -1, and the language is left
                    // unchanged.
                    if (lang < 0)
                    {
                        return;
                    }

                    Prj.TxtLangId = lang.ToString();
                    IsCustomized = true;
                }
                else
                {
                    GTTblProjectCustom customContent = customizations.First(x => x.Key == "txtLANGID");
                    Prj.TxtLangId = customContent.Value;
                    IsCustomized = true;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Compares the trimmed argument, ignoring case, with each Creo language's command-line
        /// form and returns that enum value, or -1 when none matches.
        /// </summary>
        private static int GetValueByCommandArgAttribute(string cmdArg)
        {
            foreach (GTCreoLangId val in Enum.GetValues(typeof(GTCreoLangId)))
            {
                string val_cmdArg = GTEnumHelperUtil.GetCreoLangCmdArg(val);
                if (string.Equals(val_cmdArg, cmdArg.Trim(), StringComparison.OrdinalIgnoreCase))
                    return (int)val;
            }
            return -1;
        }

        /// <summary>
        /// Returns null in admin mode. Otherwise it polls every 10 ms until Model is set, which
        /// blocks the calling thread until CreateViewModel has run.
        /// </summary>
        private UIElement InitCustomView()
        {
            if (GTGlobals.AppStatus.Contains(GTAppStates.Admin))
            {
                return null;
            }

            while (Model == null)
            {
                Thread.Sleep(10);
            }

            return new GTCreoCustomizationUi(Model);
        }

        private async Task LogFileAsync()
        {
            // Runs on the thread pool so the file write does not block the caller.
            await Task.Run(() => GTProjectLogger.GetInstance().LogProjectToFile(Prj.IntProjectId, GTProjectType.Creo, Prj.TxtProjectName));
        }

        /// <summary>
        /// Polls every 10 ms until Model exists. It then resolves the toolkit names before building
        /// the information view, and keeps that view in ProjectInfoUi.
        /// </summary>
        private GTCreoInformation WaitForModel()
        {
            while (Model == null)
            {
                Thread.Sleep(10);
            }

            Model.ResolveTkNames();
            ProjectInfoUi = new GTCreoInformation(Model);
            return ProjectInfoUi;
        }

        /// <summary>
        /// Needs Model to exist; it is null in admin mode unless CreateViewModel has been called.
        /// </summary>
        public void SetPsfKeyInModel(GTPsfKeyUsageDto psf)
        {
            Model.SelectedStartKey = psf;
        }
        #endregion Private Methods
    }
}
