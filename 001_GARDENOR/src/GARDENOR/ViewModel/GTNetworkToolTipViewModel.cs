/*
 * Holds the tooltips for network parameters. The constructor creates empty tooltips for Connect
 * and Lw, leaves Reconnect and UserServer null, and registers translation keys for Lw and
 * UserServer. GenerateTooltip finds a tooltip property by name through reflection and clears it.
 * It then fills it through base-class helpers, comparing either against a default system
 * environment DTO (global) or against the stored system environment with id 1 (group).
 */
using GARDENOR.Shared.DB.DTO;
using DB = GARDENOR.Shared.DB;
using Shared.ViewModel;

namespace GARDENOR.ViewModel
{
    public class GTNetworkToolTipViewModel : GARDENOR.Shared.ViewModel.GTAbstractToolTipViewModel
    {
        #region Private Fields

        private GTAdminParameterToolTip _connect;

        private GTAdminParameterToolTip _lw;

        private GTAdminParameterToolTip _reconnect;

        private GTAdminParameterToolTip _userServer;

        #endregion

        #region Public Properties

        public GTAdminParameterToolTip Connect
        {
            get { return _connect; }
            set { SetProperty(ref _connect, value); }
        }

        public GTAdminParameterToolTip Lw
        {
            get { return _lw; }
            set { SetProperty(ref _lw, value); }
        }

        public GTAdminParameterToolTip Reconnect
        {
            get { return _reconnect; }
            set { SetProperty(ref _reconnect, value); }
        }

        public GTAdminParameterToolTip UserServer
        {
            get { return _userServer; }
            set { SetProperty(ref _userServer, value); }
        }

        #endregion

        #region Public Constructors

        public GTNetworkToolTipViewModel()
        {
            Connect = new GTAdminParameterToolTip("", "", "", "");
            Lw = new GTAdminParameterToolTip("", "", "", "");
            // Left null, so GenerateTooltip returns early for these two names because the cast
            // yields null.
            Reconnect = null;
            UserServer = null;

            // Each entry maps a property name to two translation keys for the base class to use.
            ParameterTranslation["Lw"] = new GARDENOR.Shared.ViewModel.GTTranslationObj("GARDENOR_NET_LW", "StoolsCfgLw");
            ParameterTranslation["UserServer"] = new GARDENOR.Shared.ViewModel.GTTranslationObj("GardenorLwPath", "StoolsLwPath");
        }

        #endregion

        #region Internal Methods

        internal override void GenerateTooltip(string propertyName, string projectValue, bool isGlobal)
        {
            try
            {
                // An unknown property name makes GetProperty return null, which ?. passes on; a
                // property of another type also yields null through the as cast.
                var tooltip = GetType().GetProperty(propertyName)?.GetValue(this, null) as GTAdminParameterToolTip;

                if (tooltip == null) return;

                // Title and default value are cleared first so nothing from an earlier call
                // remains.
                tooltip.SetTitle("");
                tooltip.SetDefaultValue(string.Empty, string.Empty);

                if (isGlobal)
                    GenerateGlobal(tooltip, propertyName, projectValue, new GTTblSystemEnvDto().SetToDefault());
                else
                    GenerateGroup(tooltip, propertyName, projectValue);
            }
            catch
            {
                // ignored
            }
        }

        internal override GTAdminParameterToolTip GetToolTip(string propertyName)
        {
            // Delegates to the base helper with this instance, which resolves the tooltip by
            // property name.
            return GetToolTip(this, propertyName);
        }

        #endregion

        #region Private Methods

        private void GenerateGroup(GTAdminParameterToolTip tooltip, string propertyName,
            string projectValue)
        {
            // Group mode always reads the system environment with id 1 from the database.
            GenerateGroup(tooltip, propertyName, projectValue, DB.GTDataBase.GetInstance().GetSystemEnv(1), false);
        }

        #endregion
    }
}
