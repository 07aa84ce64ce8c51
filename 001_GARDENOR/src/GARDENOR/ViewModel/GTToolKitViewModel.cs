/*
 * Bindable holder for one toolkit entry: its config.pro file, toolkit name and active flag, each
 * raising change notification through SetProperty when set.
 */
using GARDENOR.Shared.DApp.Creo.UI;
using Shared.ViewModel;

namespace GARDENOR.ViewModel
{
    public class GTToolKitViewModel : GTBindableBaseNoValidation
    {
        private string _configProFile;
        private bool _isActive;
        private string _toolkitName;

        public string ConfigProFile
        {
            get => _configProFile;
            set => SetProperty(ref _configProFile, value);
        }

        public bool IsActive
        {
            get => _isActive;
            set => SetProperty(ref _isActive, value);
        }

        public string ToolkitName
        {
            get => _toolkitName;
            set => SetProperty(ref _toolkitName, value);
        }


        /// <summary>
        /// Fills the backing fields directly, so building the object raises no property-change
        /// notifications.
        /// </summary>
        public GTToolKitViewModel(string configProFile, string toolkitName, bool isActive)
        {
            _configProFile = configProFile;
            _toolkitName = toolkitName;
            _isActive = isActive;
        }


    }
}
