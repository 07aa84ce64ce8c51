/*
 * Holds the tooltips for client parameters. The constructor creates an empty tooltip for every
 * property and registers a pair of translation keys for each property name. GenerateTooltip
 * resolves a tooltip by property name through reflection, clears its title and default value, and
 * then lets base-class helpers fill it. In global mode they compare against a license-server DTO
 * reset to defaults; otherwise they compare against the stored license-server record of system
 * environment 1, or a new record keyed to that environment when none exists. Errors during
 * generation are swallowed.
 */
using Shared.i18n;
using Shared.ViewModel;
using DB = GARDENOR.Shared.DB;

namespace GARDENOR.ViewModel
{
    public class GTStoolsClientToolTipViewModel : GARDENOR.Shared.ViewModel.GTAbstractToolTipViewModel
    {
        #region Private Fields

        /// <summary>
        /// Each field backs the public tooltip property of the same name. GenerateTooltip and the
        /// ParameterTranslation entries refer to these properties by their names as strings, so
        /// renaming a property means changing the string keys that callers pass and that the
        /// constructor registers.
        /// </summary>
        private GTAdminParameterToolTip _calcLicExtensions;

        private GTAdminParameterToolTip _createDesktopLink;

        private GTAdminParameterToolTip _deleteFromClient;

        private GTAdminParameterToolTip _desktopLinkArguments;

        private GTAdminParameterToolTip _desktopLinkDisplayName;

        private GTAdminParameterToolTip _desktopLinkExecutionPath;

        private GTAdminParameterToolTip _displayCreoSel;

        private GTAdminParameterToolTip _displayInvalidProjects;

        private GTAdminParameterToolTip _displayLangSel;

        private GTAdminParameterToolTip _getLicExtensions;

        private GTAdminParameterToolTip _getUsedBy;

        private GTAdminParameterToolTip _logNoProjectPermissions;

        private GTAdminParameterToolTip _numberDisplayProjects;

        private GTAdminParameterToolTip _paaDisableSupport;

        private GTAdminParameterToolTip _sendErrorResult;

        private GTAdminParameterToolTip _showLics;

        private GTAdminParameterToolTip _sutDupGroup;

        private GTAdminParameterToolTip _timeoutFlexNetServer;

        #endregion

        #region Public Properties

        /// <summary>
        /// Like every tooltip property here, it is replaced as a whole through SetProperty, so
        /// bindings see a new tooltip object; the generators modify the existing object in place
        /// instead.
        /// </summary>
        public GTAdminParameterToolTip CalcLicExtensions
        {
            get { return _calcLicExtensions; }
            set { SetProperty(ref _calcLicExtensions, value); }
        }

        public GTAdminParameterToolTip CreateDesktopLink
        {
            get { return _createDesktopLink; }
            set { SetProperty(ref _createDesktopLink, value); }
        }

        public GTAdminParameterToolTip DeleteFromClient
        {
            get { return _deleteFromClient; }
            set { SetProperty(ref _deleteFromClient, value); }
        }

        public GTAdminParameterToolTip DesktopLinkArguments
        {
            get { return _desktopLinkArguments; }
            set { SetProperty(ref _desktopLinkArguments, value); }
        }

        public GTAdminParameterToolTip DesktopLinkDisplayName
        {
            get { return _desktopLinkDisplayName; }
            set { SetProperty(ref _desktopLinkDisplayName, value); }
        }

        public GTAdminParameterToolTip DesktopLinkExecutionPath
        {
            get { return _desktopLinkExecutionPath; }
            set { SetProperty(ref _desktopLinkExecutionPath, value); }
        }

        public GTAdminParameterToolTip DisplayCreoSel
        {
            get { return _displayCreoSel; }
            set { SetProperty(ref _displayCreoSel, value); }
        }

        public GTAdminParameterToolTip DisplayInvalidProjects
        {
            get { return _displayInvalidProjects; }
            set { SetProperty(ref _displayInvalidProjects, value); }
        }

        public GTAdminParameterToolTip DisplayLangSel
        {
            get { return _displayLangSel; }
            set { SetProperty(ref _displayLangSel, value); }
        }

        public GTAdminParameterToolTip GetLicExtensions
        {
            get { return _getLicExtensions; }
            set { SetProperty(ref _getLicExtensions, value); }
        }

        public GTAdminParameterToolTip GetUsedBy
        {
            get { return _getUsedBy; }
            set { SetProperty(ref _getUsedBy, value); }
        }

        public GTAdminParameterToolTip LogNoProjectPermissions
        {
            get { return _logNoProjectPermissions; }
            set { SetProperty(ref _logNoProjectPermissions, value); }
        }

        public GTAdminParameterToolTip NumberDisplayProjects
        {
            get { return _numberDisplayProjects; }
            set { SetProperty(ref _numberDisplayProjects, value); }
        }

        public GTAdminParameterToolTip PaaDisableSupport
        {
            get { return _paaDisableSupport; }
            set { SetProperty(ref _paaDisableSupport, value); }
        }

        public GTAdminParameterToolTip SendErrorResult
        {
            get { return _sendErrorResult; }
            set { SetProperty(ref _sendErrorResult, value); }
        }

        public GTAdminParameterToolTip ShowLics
        {
            get { return _showLics; }
            set { SetProperty(ref _showLics, value); }
        }

        public GTAdminParameterToolTip SutDupGroup
        {
            get { return _sutDupGroup; }
            set { SetProperty(ref _sutDupGroup, value); }
        }

        /// <summary>
        /// Registered below under the translation keys "TimeoutFlexserver", which differ from the
        /// property name.
        /// </summary>
        public GTAdminParameterToolTip TimeoutFlexNetServer
        {
            get { return _timeoutFlexNetServer; }
            set { SetProperty(ref _timeoutFlexNetServer, value); }
        }

        #endregion

        #region Public Constructors

        /// <summary>
        /// Every property starts with a non-null empty tooltip, so GenerateTooltip never returns
        /// early for a known name here. In the network tooltip class, by contrast, some properties
        /// start as null.
        /// </summary>
        public GTStoolsClientToolTipViewModel()
        {
            CalcLicExtensions = new GTAdminParameterToolTip("", "", "", "");
            DisplayCreoSel = new GTAdminParameterToolTip("", "", "", "");
            DisplayInvalidProjects = new GTAdminParameterToolTip("", "", "", "");
            DisplayLangSel = new GTAdminParameterToolTip("", "", "", "");
            GetLicExtensions = new GTAdminParameterToolTip("", "", "", "");
            GetUsedBy = new GTAdminParameterToolTip("", "", "", "");
            NumberDisplayProjects = new GTAdminParameterToolTip("", "", "", "");
            PaaDisableSupport = new GTAdminParameterToolTip("", "", "", "");
            ShowLics = new GTAdminParameterToolTip("", "", "", "");
            SutDupGroup = new GTAdminParameterToolTip("", "", "", "");
            TimeoutFlexNetServer = new GTAdminParameterToolTip("", "", "", "");
            SendErrorResult = new GTAdminParameterToolTip("", "", "", "");
            LogNoProjectPermissions = new GTAdminParameterToolTip("", "", "", "");
            DeleteFromClient = new GTAdminParameterToolTip("", "", "", "");
            CreateDesktopLink = new GTAdminParameterToolTip("", "", "", "");
            DesktopLinkArguments = new GTAdminParameterToolTip("", "", "", "");
            DesktopLinkExecutionPath = new GTAdminParameterToolTip("", "", "", "");
            DesktopLinkDisplayName = new GTAdminParameterToolTip("", "", "", "");

            // Each entry is keyed by the exact property name that GenerateTooltip receives. The
            // two translation keys are usually identical here, but this one uses
            // "CalLicExtensions", which differs from the property name.
            ParameterTranslation["CalcLicExtensions"] =
                new GARDENOR.Shared.ViewModel.GTTranslationObj("CalLicExtensions", "CalLicExtensions");
            ParameterTranslation["DisplayCreoSel"] =
                new GARDENOR.Shared.ViewModel.GTTranslationObj("DisplayCreoSel", "DisplayCreoSel");
            ParameterTranslation["DisplayInvalidProjects"] =
                new GARDENOR.Shared.ViewModel.GTTranslationObj("DisplayInvalidProjects", "DisplayInvalidProjects");
            ParameterTranslation["DisplayLangSel"] =
                new GARDENOR.Shared.ViewModel.GTTranslationObj("DisplayLangSel", "DisplayLangSel");
            ParameterTranslation["GetLicExtensions"] =
                new GARDENOR.Shared.ViewModel.GTTranslationObj("GetLicExtensions", "GetLicExtensions");
            // Each of the remaining entries up to the end of the constructor uses its own property
            // name for both keys, except TimeoutFlexNetServer.
            ParameterTranslation["GetUsedBy"] = new GARDENOR.Shared.ViewModel.GTTranslationObj("GetUsedBy", "GetUsedBy");
            ParameterTranslation["NumberDisplayProjects"] =
                new GARDENOR.Shared.ViewModel.GTTranslationObj("NumberDisplayProjects", "NumberDisplayProjects");
            ParameterTranslation["PaaDisableSupport"] =
                new GARDENOR.Shared.ViewModel.GTTranslationObj("PaaDisableSupport", "PaaDisableSupport");
            ParameterTranslation["ShowLics"] = new GARDENOR.Shared.ViewModel.GTTranslationObj("ShowLics", "ShowLics");
            ParameterTranslation["SutDupGroup"] = new GARDENOR.Shared.ViewModel.GTTranslationObj("SutDupGroup", "SutDupGroup");
            ParameterTranslation["TimeoutFlexNetServer"] =
                new GARDENOR.Shared.ViewModel.GTTranslationObj("TimeoutFlexserver", "TimeoutFlexserver");
            ParameterTranslation["SendErrorResult"] =
                new GARDENOR.Shared.ViewModel.GTTranslationObj("SendErrorResult", "SendErrorResult");
            ParameterTranslation["LogNoProjectPermissions"] =
                new GARDENOR.Shared.ViewModel.GTTranslationObj("LogNoProjectPermissions", "LogNoProjectPermissions");
            ParameterTranslation["DeleteFromClient"] =
                new GARDENOR.Shared.ViewModel.GTTranslationObj("DeleteFromClient", "DeleteFromClient");
            ParameterTranslation["CreateDesktopLink"] =
                new GARDENOR.Shared.ViewModel.GTTranslationObj("CreateDesktopLink", "CreateDesktopLink");
            ParameterTranslation["DesktopLinkArguments"] =
                new GARDENOR.Shared.ViewModel.GTTranslationObj("DesktopLinkArguments", "DesktopLinkArguments");
            ParameterTranslation["DesktopLinkExecutionPath"] =
                new GARDENOR.Shared.ViewModel.GTTranslationObj("DesktopLinkExecutionPath", "DesktopLinkExecutionPath");
            ParameterTranslation["DesktopLinkDisplayName"] =
                new GARDENOR.Shared.ViewModel.GTTranslationObj("DesktopLinkDisplayName", "DesktopLinkDisplayName");
        }

        #endregion

        #region Internal Methods

        internal override void GenerateTooltip(string propertyName, string projectValue, bool isGlobal)
        {
            try
            {
                // An unknown name makes GetProperty return null, and ?. then skips GetValue; a
                // property that is not a tooltip also becomes null through the as cast.
                var tooltip = GetType().GetProperty(propertyName)?.GetValue(this, null) as GTAdminParameterToolTip;

                // Nothing is generated for names that do not resolve to a tooltip property.
                if (tooltip == null) return;

                // Clearing the title and default value first keeps text from an earlier property
                // or mode from remaining when the helpers leave a part unset.
                tooltip.SetTitle("");
                tooltip.SetDefaultValue(string.Empty, string.Empty);

                if (isGlobal)
                    GenerateGlobal(tooltip, propertyName, projectValue, new DB.DTO.GARDENORLicServerDto().SetToDefault());
                else
                    GenerateGroup(propertyName, projectValue, tooltip);
            }
            catch
            {
                // ignored
            }
        }

        internal override GTAdminParameterToolTip GetToolTip(string propertyName)
        {
            // Delegates to the base helper with this instance, which looks the tooltip up by
            // property name.
            return GetToolTip(this, propertyName);
        }

        #endregion

        #region Private Methods

        private void GenerateGroup(string propertyName, string projectValue,
            GTAdminParameterToolTip tooltip)
        {
            // Reads the license-server record for system environment 1. When none exists, a new
            // DTO with SystemEnvId = 1 is used, the same fallback that
            // GARDENORLicServerViewModel.FetchData builds for a missing record.
            var dto = DB.GTDataBase.GetInstance().GetGardenorLicServer(1) ?? new DB.DTO.GARDENORLicServerDto { SystemEnvId = 1 };
            // The last argument is always false on this path.
            GenerateGroup(tooltip, propertyName, projectValue, dto, false);
        }

        #endregion
    }
}
