/*
 * Builds one tooltip per Creo project setting and fills it on request with the value that applies
 * to that setting and where that value comes from. The constructor gives most properties an empty
 * tooltip and registers, in the inherited ParameterTranslation table, how each property maps to a
 * parameter name and to a property of the project record. SetProject has to be called before
 * GenerateTooltip runs with an empty project value, because that path reloads the project by its
 * id. GenerateTooltip then searches in a fixed order: the project's own value, then the user's
 * system environment, then the computer's, then system environment 1, which it labels as global.
 */
using System;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.ViewModel;
using Shared.Extensions;
using Shared.i18n;

namespace GARDENOR.ViewModel
{
    public class GTCreoProjectToolTipViewModel : GTAbstractToolTipViewModel
    {
        /// <summary>
        /// Each tooltip field backs the public property of the same name. Only these properties are
        /// reached through reflection in GenerateTooltip.
        /// </summary>
        private GTAdminParameterToolTip _applProjectDir;

        private GTAdminParameterToolTip _appType;

        private GTAdminParameterToolTip _comment;

        private GTAdminParameterToolTip _creoAgentHome;

        private GTAdminParameterToolTip _dataDir;

        private GTAdminParameterToolTip _defaultBorrowDuration;

        private GTAdminParameterToolTip _displayName;

        private GTAdminParameterToolTip _externStartCmd;
        private GTAdminParameterToolTip _externStartCmdArgs;

        private GTAdminParameterToolTip _isHidden;

        private GTAdminParameterToolTip _isLocked;

        private GTAdminParameterToolTip _lang;

        private GTAdminParameterToolTip _licServer;

        private GTAdminParameterToolTip _licServerBehavior;

        private GTAdminParameterToolTip _maxBorrowDuration;

        private GTAdminParameterToolTip _maxVersion;

        private GTAdminParameterToolTip _minVersion;

        private GTAdminParameterToolTip _proeDir;

        private GTAdminParameterToolTip _proeStdKey;

        private GTAdminParameterToolTip _proeUserDir;

        /// <summary>
        /// The project whose IntProjectId GenerateTooltip uses to reload the stored record. It is
        /// assigned only by SetProject.
        /// </summary>
        private GTCreoProjectDto _project;

        private GTAdminParameterToolTip _projectImage;

        private GTAdminParameterToolTip _projectName;

        private GTAdminParameterToolTip _psfAggregationType;

        private GTAdminParameterToolTip _ptcWfCache;
        private GTAdminParameterToolTip _ptcWfRoot;

        private GTAdminParameterToolTip _release;

        private GTAdminParameterToolTip _sortPos;

        private GTAdminParameterToolTip _syncBeforeProjectStart;

        private GTAdminParameterToolTip _syncKey;

        private GTAdminParameterToolTip _useExternalStart;

        private GTAdminParameterToolTip _useProjectGroups;

        /// <summary>
        /// GenerateTooltip finds these properties by their string name through reflection, and
        /// ParameterTranslation keys them with nameof. Renaming a property therefore renames its
        /// key, but any caller that passes the old name as a string will no longer find a tooltip.
        /// </summary>
        public GTAdminParameterToolTip ApplProjectDir
        {
            get => _applProjectDir;
            set => SetProperty(ref _applProjectDir, value);
        }

        public GTAdminParameterToolTip AppType
        {
            get => _appType;
            set => SetProperty(ref _appType, value);
        }

        public GTAdminParameterToolTip Comment
        {
            get => _comment;
            set => SetProperty(ref _comment, value);
        }

        public GTAdminParameterToolTip CreoAgentHome
        {
            get => _creoAgentHome;
            set => SetProperty(ref _creoAgentHome, value);
        }

        public GTAdminParameterToolTip DataDir
        {
            get => _dataDir;
            set => SetProperty(ref _dataDir, value);
        }

        public GTAdminParameterToolTip DefaultBorrowDuration
        {
            get => _defaultBorrowDuration;
            set => SetProperty(ref _defaultBorrowDuration, value);
        }

        public GTAdminParameterToolTip DisplayName
        {
            get => _displayName;
            set => SetProperty(ref _displayName, value);
        }

        public GTAdminParameterToolTip ExternStartCmd
        {
            get => _externStartCmd;
            set => SetProperty(ref _externStartCmd, value);
        }

        public GTAdminParameterToolTip ExternStartCmdArgs
        {
            get => _externStartCmdArgs;
            set => SetProperty(ref _externStartCmdArgs, value);
        }

        public GTAdminParameterToolTip IsHidden
        {
            get => _isHidden;
            set => SetProperty(ref _isHidden, value);
        }

        public GTAdminParameterToolTip IsLocked
        {
            get => _isLocked;
            set => SetProperty(ref _isLocked, value);
        }

        public GTAdminParameterToolTip Lang
        {
            get => _lang;
            set => SetProperty(ref _lang, value);
        }

        public GTAdminParameterToolTip LicServer
        {
            get => _licServer;
            set => SetProperty(ref _licServer, value);
        }

        /// <summary>
        /// Like the other properties, the setter goes through SetProperty with the backing field.
        /// Replacing a tooltip object, rather than changing its contents, goes through that call.
        /// </summary>
        public GTAdminParameterToolTip LicServerBehavior
        {

            get => _licServerBehavior;
            set => SetProperty(ref _licServerBehavior, value);
        }

        public GTAdminParameterToolTip MaxBorrowDuration
        {
            get => _maxBorrowDuration;
            set => SetProperty(ref _maxBorrowDuration, value);
        }

        public GTAdminParameterToolTip MaxVersion
        {
            get => _maxVersion;
            set => SetProperty(ref _maxVersion, value);
        }

        public GTAdminParameterToolTip MinVersion
        {
            get => _minVersion;
            set => SetProperty(ref _minVersion, value);
        }

        public GTAdminParameterToolTip ProeDir
        {
            get => _proeDir;
            set => SetProperty(ref _proeDir, value);
        }

        public GTAdminParameterToolTip ProeStdKey
        {
            get => _proeStdKey;
            set => SetProperty(ref _proeStdKey, value);
        }

        public GTAdminParameterToolTip ProeUserDir
        {
            get => _proeUserDir;
            set => SetProperty(ref _proeUserDir, value);
        }

        public GTAdminParameterToolTip ProjectImage
        {
            get => _projectImage;
            set => SetProperty(ref _projectImage, value);
        }

        public GTAdminParameterToolTip ProjectName
        {
            get => _projectName;
            set => SetProperty(ref _projectName, value);
        }

        public GTAdminParameterToolTip PsfAggregationType
        {
            get => _psfAggregationType;
            set => SetProperty(ref _psfAggregationType, value);
        }

        public GTAdminParameterToolTip PtcWfCache
        {
            get => _ptcWfCache;
            set => SetProperty(ref _ptcWfCache, value);
        }

        public GTAdminParameterToolTip PtcWfRoot
        {
            get => _ptcWfRoot;
            set => SetProperty(ref _ptcWfRoot, value);
        }

        public GTAdminParameterToolTip Release
        {
            get => _release;
            set => SetProperty(ref _release, value);
        }

        public GTAdminParameterToolTip SortPos
        {
            get => _sortPos;
            set => SetProperty(ref _sortPos, value);
        }

        public GTAdminParameterToolTip SyncBeforeProjectStart
        {
            get => _syncBeforeProjectStart;
            set => SetProperty(ref _syncBeforeProjectStart, value);
        }

        public GTAdminParameterToolTip SyncKey
        {
            get => _syncKey;
            set => SetProperty(ref _syncKey, value);
        }

        public GTAdminParameterToolTip UseExternalStart
        {
            get => _useExternalStart;
            set => SetProperty(ref _useExternalStart, value);
        }

        /// <summary>
        /// The constructor creates no tooltip for this property, so it holds null until something
        /// assigns it. Until then GenerateTooltip returns early for it.
        /// </summary>
        public GTAdminParameterToolTip UseProjectGroups
        {
            get => _useProjectGroups;
            set => SetProperty(ref _useProjectGroups, value);
        }

        /// <summary>
        /// Gives each property except UseProjectGroups a tooltip built from four empty strings.
        /// This means GenerateTooltip has an object to reset and fill rather than finding null.
        /// </summary>
        public GTCreoProjectToolTipViewModel()
        {
            ApplProjectDir = new GTAdminParameterToolTip(String.Empty, String.Empty, String.Empty, String.Empty);
            AppType = new GTAdminParameterToolTip(String.Empty, String.Empty, String.Empty, String.Empty);
            Comment = new GTAdminParameterToolTip(String.Empty, String.Empty, String.Empty, String.Empty);
            DataDir = new GTAdminParameterToolTip(String.Empty, String.Empty, String.Empty, String.Empty);
            DisplayName = new GTAdminParameterToolTip(String.Empty, String.Empty, String.Empty, String.Empty);
            IsHidden = new GTAdminParameterToolTip(String.Empty, String.Empty, String.Empty, String.Empty);
            IsLocked = new GTAdminParameterToolTip(String.Empty, String.Empty, String.Empty, String.Empty);
            Lang = new GTAdminParameterToolTip(String.Empty, String.Empty, String.Empty, String.Empty);
            MaxVersion = new GTAdminParameterToolTip(String.Empty, String.Empty, String.Empty, String.Empty);
            MinVersion = new GTAdminParameterToolTip(String.Empty, String.Empty, String.Empty, String.Empty);
            ProeStdKey = new GTAdminParameterToolTip(String.Empty, String.Empty, String.Empty, String.Empty);
            ProeUserDir = new GTAdminParameterToolTip(String.Empty, String.Empty, String.Empty, String.Empty);
            ProjectName = new GTAdminParameterToolTip(String.Empty, String.Empty, String.Empty, String.Empty);
            Release = new GTAdminParameterToolTip(String.Empty, String.Empty, String.Empty, String.Empty);
            SyncKey = new GTAdminParameterToolTip(String.Empty, String.Empty, String.Empty, String.Empty);
            ProeDir = new GTAdminParameterToolTip(String.Empty, String.Empty, String.Empty, String.Empty);
            SortPos = new GTAdminParameterToolTip(String.Empty, String.Empty, String.Empty, String.Empty);
            ExternStartCmd = new GTAdminParameterToolTip(String.Empty, String.Empty, String.Empty, String.Empty);
            ExternStartCmdArgs = new GTAdminParameterToolTip(String.Empty, String.Empty, String.Empty, String.Empty);
            UseExternalStart = new GTAdminParameterToolTip(String.Empty, String.Empty, String.Empty, String.Empty);
            ProjectImage = new GTAdminParameterToolTip(String.Empty, String.Empty, String.Empty, String.Empty);
            PtcWfCache = new GTAdminParameterToolTip(String.Empty, String.Empty, String.Empty, String.Empty);
            PtcWfRoot = new GTAdminParameterToolTip(String.Empty, String.Empty, String.Empty, String.Empty);
            CreoAgentHome = new GTAdminParameterToolTip(String.Empty, String.Empty, String.Empty, String.Empty);
            MaxBorrowDuration = new GTAdminParameterToolTip(String.Empty, String.Empty, String.Empty, String.Empty);
            DefaultBorrowDuration = new GTAdminParameterToolTip(String.Empty, String.Empty, String.Empty, String.Empty);
            LicServer = new GTAdminParameterToolTip(String.Empty, String.Empty, String.Empty, String.Empty);
            LicServerBehavior = new GTAdminParameterToolTip(String.Empty, String.Empty, String.Empty, String.Empty);
            PsfAggregationType = new GTAdminParameterToolTip(String.Empty, String.Empty, String.Empty, String.Empty);
            SyncBeforeProjectStart = new GTAdminParameterToolTip(String.Empty, String.Empty, String.Empty, String.Empty);


            // In each translation object, the first argument is shown as the parameter name
            // through SetParameter. The second is read back as TblPropertyName, the name of the
            // property looked up on the merged project record. For DataDir, the tooltip shows
            // "GARDENOR_DATA" and its value is read from the record's TxtSutData property.
            ParameterTranslation[nameof(ApplProjectDir)] = new GTTranslationObj("APPL_PROJECT_DIR", "TxtApplprojectdir");
            // A null entry marks a setting that has no parameter text. GenerateTooltip clears the
            // parameter and value for such a setting and stops there.
            ParameterTranslation[nameof(AppType)] = null;
            ParameterTranslation[nameof(Comment)] = null;
            ParameterTranslation[nameof(DataDir)] = new GTTranslationObj("GARDENOR_DATA", "TxtSutData");
            ParameterTranslation[nameof(DisplayName)] = null;
            ParameterTranslation[nameof(IsHidden)] = null;
            ParameterTranslation[nameof(IsLocked)] = null;
            ParameterTranslation[nameof(Lang)] = null;
            ParameterTranslation[nameof(MaxVersion)] = null;
            ParameterTranslation[nameof(MinVersion)] = null;
            ParameterTranslation[nameof(ProeStdKey)] = new GTTranslationObj("PROE_STD_KEY", "TxtProeKey");
            ParameterTranslation[nameof(ProeUserDir)] = null;
            ParameterTranslation[nameof(ProjectName)] = new GTTranslationObj("GARDENOR_PROJECT_NAME", "TxtApplProiName");
            ParameterTranslation[nameof(Release)] = null;
            ParameterTranslation[nameof(SyncKey)] = null;
            ParameterTranslation[nameof(UseProjectGroups)] = null;

            // Entries are written with the indexer one key at a time. A second assignment to the
            // same key replaces the earlier one, so the last line for a property decides its
            // mapping.
            ParameterTranslation[nameof(ProeDir)] = new GTTranslationObj("PROE_DIR", "TxtProeDir");
            ParameterTranslation[nameof(SortPos)] = null;
            ParameterTranslation[nameof(ExternStartCmd)] =
                new GTTranslationObj("ExternStartCmd", "ExternStartCmd");
            ParameterTranslation[nameof(ExternStartCmdArgs)] =
                new GTTranslationObj("ExternStartCmdArgs", "ExternStartCmdArgs");
            ParameterTranslation[nameof(UseExternalStart)] =
                new GTTranslationObj("UseExternalStart", "UseExternStart");
            ParameterTranslation[nameof(ProjectImage)] = null;
            ParameterTranslation[nameof(PtcWfCache)] =
                new GTTranslationObj("PTC_WF_CACHE", "PtcWfCache");
            ParameterTranslation[nameof(PtcWfRoot)] =
                new GTTranslationObj("PTC_WF_ROOT", "PtcWfRoot");
            ParameterTranslation[nameof(CreoAgentHome)] =
                new GTTranslationObj("CREO_AGENT_HOME", "CreoAgentHome");
            ParameterTranslation[nameof(MaxBorrowDuration)] =
                new GTTranslationObj("MaxBorrowDuration", "MaxLicBorrowDuration");
            ParameterTranslation[nameof(DefaultBorrowDuration)] =
                new GTTranslationObj("DefaultBorrowDuration", "DefaultLicBorrowDuration");
            ParameterTranslation[nameof(SyncBeforeProjectStart)] =
                new GTTranslationObj("SyncBeforeProjectStart", "SyncBeforeProjectStart");
        }

        /// <summary>
        /// Keeps the reference as given. Only its IntProjectId is read later, to fetch the stored
        /// project again, so changes to other fields of prj do not reach the tooltip.
        /// </summary>
        public void SetProject(GTCreoProjectDto prj)
        {
            _project = prj;
        }

        /// <summary>
        /// Fills the tooltip for one property. If the project itself has a value, that value is
        /// used. Otherwise the record is reloaded and user, computer and global system environments
        /// are merged into it step by step until the mapped property is non-empty. The isGlobal
        /// argument is not read here.
        /// </summary>
        internal override void GenerateTooltip(string propertyName, string projectValue, bool isGlobal)
        {
            // Any exception from reflection, the database or the merges is swallowed. The tooltip
            // then stays as far as it got: for example, title and default are cleared but the
            // value from the previous call remains.
            try
            {
                // Looks the property up by name. An unknown name, a property of another type or a
                // null tooltip all end in null through the conditional access and the as cast.
                var toolTip = GetType().GetProperty(propertyName)?.GetValue(this, null) as GTAdminParameterToolTip;
                if (toolTip == null)
                {
                    return;
                }
                // Title and default value are reset on every call, so text from an earlier setting
                // never carries over. None of the branches below fills them again.
                toolTip.SetTitle(string.Empty);
                toolTip.SetDefaultValue(string.Empty, string.Empty);
                // This read must succeed for every property that has a tooltip. That is why the
                // constructor registers all of them, null entries included.
                var translationObj = ParameterTranslation[propertyName];
                if (translationObj == null)
                {
                    // Without a translation there is no record property to look up. The tooltip is
                    // emptied instead of keeping the previous parameter and value.
                    toolTip.SetParameter(string.Empty);
                    toolTip.SetValue(string.Empty, string.Empty);
                    return;
                }

                toolTip.SetParameter(translationObj.PropertyName);
                // IsEmpty comes from Shared.Extensions. A non-empty project value wins at once and
                // is labelled with the Creo project text, without touching the database.
                if (!projectValue.IsEmpty())
                {
                    toolTip.SetValue(
                        GTLangUtil.GetTranslation("Tooltip_Creo_Project"),
                        projectValue);
                }
                else
                {
                    // Works on the object returned by Clone rather than on the record
                    // GetProjectById returns. The merges below then act on that object, and
                    // _project is used only for its id.
                    var executingDto = (GTCreoProjectDto) GTDataBase.GetInstance().GetProjectById(_project.IntProjectId)
                        .Clone();
                    // The first fallback level merges the system environment found for the current
                    // Windows user name.
                    executingDto.MergeWithSysEnv(
                        GTDataBase.GetInstance().GetSystemEnvForUser(Environment.UserName));
                    // Reads the mapped property by name from the merged record. A missing property
                    // or a null value both become an empty string, so the IsEmpty test covers both
                    // cases.
                    var groupValue =
                        executingDto.GetType().GetProperty(translationObj.TblPropertyName)?.GetValue(executingDto)
                            ?.ToString() ?? string.Empty;
                    if (!groupValue.IsEmpty())
                    {
                        toolTip.SetValue(
                            GTLangUtil.GetTranslation("Tooltip_Creo_UserGroup"),
                            groupValue);
                    }
                    else
                    {
                        // Merges the computer environment into the same object that already holds
                        // the user merge, so each level builds on the one before. Reading again
                        // after each merge is what tells the user level apart from the computer
                        // level. For ProeDir, a value that first appears in TxtProeDir at this
                        // step is labelled as the computer group.
                        executingDto.MergeWithSysEnv(
                            GTDataBase.GetInstance().GetSystemEnvForComputer(Environment.MachineName));
                        groupValue = executingDto.GetType().GetProperty(translationObj.TblPropertyName)
                                ?.GetValue(executingDto)
                            ?.ToString() ?? string.Empty;
                        if (!groupValue.IsEmpty())
                        {
                            toolTip.SetValue(
                                GTLangUtil.GetTranslation("Tooltip_Creo_ComputerGroup"),
                                groupValue);
                        }
                        else
                        {
                            // The last level merges the system environment fetched with id 1, and
                            // its result is labelled global.
                            executingDto.MergeWithSysEnv(GTDataBase.GetInstance().GetSystemEnv(1));
                            groupValue = executingDto.GetType().GetProperty(translationObj.TblPropertyName)
                                    ?.GetValue(executingDto)
                                ?.ToString() ?? string.Empty;
                            // Unlike the earlier levels, this call always runs, even when
                            // groupValue is still empty. The tooltip therefore ends with the
                            // global label and possibly an empty value.
                            toolTip.SetValue(GTLangUtil.GetTranslation("Tooltip_Global"), groupValue);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Passes this instance to the inherited two-argument GetToolTip, so that overload works on
        /// the properties declared in this class.
        /// </summary>
        internal override GTAdminParameterToolTip GetToolTip(string propertyName)
        {
            return GetToolTip(this, propertyName);
        }
    }
}
