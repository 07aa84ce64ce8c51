/*
 * Tooltip model for user network parameters. GenerateTooltip finds the tooltip property named by
 * propertyName through reflection and clears its title and default. It then fills the tooltip from
 * a blank system environment when isGlobal is set, or from stored system environment 1 otherwise.
 * The constructor creates blank Connect and Lw tooltips and registers translation pairs for those
 * two names in ParameterTranslation.
 */
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.ViewModel;
using Shared.ViewModel;
using Shared.Extensions;

namespace GARDENOR.ViewModel
{
public class GTUserNetworkToolTipViewModel : GTAbstractToolTipViewModel
    {
        public GTAdminParameterToolTip Connect { get => _connect; set => SetProperty(ref _connect, value); }
        public GTAdminParameterToolTip Lw { get => _lw; set => SetProperty(ref _lw, value); }
        public GTAdminParameterToolTip Reconnect { get => _reconnect; set => SetProperty(ref _reconnect, value); }
        public GTAdminParameterToolTip UserServer { get => _userServer; set => SetProperty(ref _userServer, value); }

        private GTAdminParameterToolTip _connect;
        private GTAdminParameterToolTip _lw;
        private GTAdminParameterToolTip _reconnect;
        private GTAdminParameterToolTip _userServer;

        public GTUserNetworkToolTipViewModel()
        {
            Connect = new GTAdminParameterToolTip("", "", "", "");
            Lw = new GTAdminParameterToolTip("", "", "", "");
            // With these null, GenerateTooltip returns early for Reconnect and UserServer.
            Reconnect = null;
            UserServer = null;

            ParameterTranslation["Lw"] = new GTTranslationObj("GARDENOR_USER_LW", "UserLwMapping");
            ParameterTranslation["Connect"] = new GTTranslationObj("GardenorLwMapping", "UserLw");
        }

        /// <summary>
        /// propertyName must equal a public property name. Every exception is swallowed, so a
        /// failure can leave the tooltip with its title and default already cleared.
        /// </summary>
        internal override void GenerateTooltip(string propertyName, string projectValue, bool isGlobal)
        {
            try
            {
                var tooltip = GetType().GetProperty(propertyName)?.GetValue(this) as GTAdminParameterToolTip;
                if (tooltip == null) return;
                tooltip.SetTitle("");
                tooltip.SetDefaultValue(string.Empty, string.Empty);

                if (isGlobal)
                    GenerateGlobal(tooltip, propertyName, projectValue, new Shared.DB.DTO.GTTblSystemEnvDto());
                else
                    GenerateGroup(tooltip, propertyName, projectValue);
            }
            catch 
            {
            }
        }

        internal override GTAdminParameterToolTip GetToolTip(string propertyName)
        {
            return GetToolTip(this, propertyName);
        }

        /// <summary>
        /// Passes stored system environment 1 and false to the base GenerateGroup.
        /// </summary>
        private void GenerateGroup(GTAdminParameterToolTip tooltip, string propertyName, string projectValue)
        {
            GenerateGroup(tooltip, propertyName, projectValue, GTDataBase.GetInstance().GetSystemEnv(1L), false);
        }

    }
} 
