/*
 * Read-only pair of a config.pro path and a protk dat value, both fixed by the constructor.
 */
using GARDENOR.Shared.DApp.Creo.UI;
using Shared.ViewModel;

namespace GARDENOR.ViewModel
{
    public class GTToolkitEntryViewModel
    {
        public string ConfigProPath { get; }
        public string ProtkDat { get; }

        public GTToolkitEntryViewModel(string configProPath, string protkDat)
        {
            ConfigProPath = configProPath;
            ProtkDat = protkDat;
        }


    }
}
