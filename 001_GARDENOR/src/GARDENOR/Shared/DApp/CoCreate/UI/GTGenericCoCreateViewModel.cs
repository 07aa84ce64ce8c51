/*
 * Abstract base for co-create view models: passes the user config directory to the generic info
 * view model and gives each instance an empty, observable license list.
 */
using GARDENOR.Shared.DApp.Generic.ViewModel;
using Shared.DApp;

namespace GARDENOR.Shared.DApp.CoCreate.UI
{
    public abstract class GTGenericCoCreateViewModel : GTGenericInfoViewModel
    {
        #region Properties

        public GTCoCreateLicenseList LicenseList { get; set; }

        #endregion Properties


        #region Constructors

        protected GTGenericCoCreateViewModel(IGTBaseApp app, string userConfigDir) :
            base(userConfigDir)
        {
            LicenseList = new GTCoCreateLicenseList();
        }
        #endregion Constructors
        /// <summary>
        /// Setting changes are ignored here; derived classes keep this no-op unless they override
        /// it.
        /// </summary>
        protected override void ChangeSetting<O>(string propertyName, O oldValue)
        {
        }
    }
}
