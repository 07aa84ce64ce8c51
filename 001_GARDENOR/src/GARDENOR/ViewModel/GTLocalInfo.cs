/*
 * Exposes the application root directory, read once through GTAppUtil.GetRootDir in the
 * constructor, as a bindable InstallationPath for display.
 */
using System.Windows;
using Shared.Util;
using Shared.ViewModel;

namespace GARDENOR.ViewModel
{
    public class GTLocalInfo : GTBindableBaseNoValidation
    {
        public string InstallationPath
        {
            get { return _installationPath; }
            set { SetProperty(ref _installationPath, value); }
        }

        public GTLocalInfo()
        {
            InstallationPath = GTAppUtil.GetRootDir();
        }

        private string _installationPath;
    }
}
