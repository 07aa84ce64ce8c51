/*
 * Minimal info view model: passes the user configuration directory to its base, keeps SortPos as a
 * plain property, and ignores setting changes and data fetches.
 */
using GARDENOR.Shared.DApp.Generic.ViewModel;
using GARDENOR.Shared.DB;

namespace GARDENOR.Shared.DApp.GeomagicDesignX.UI
{
    public class GTGeomagicDesignXViewModel : GTGenericInfoViewModel
    {
        public override int SortPos { get; set; }

        public GTGeomagicDesignXViewModel(string userConfDir) : base(userConfDir)
        {
        }

        protected override void ChangeSetting<O>(string propertyName, O oldValue)
        {
        }

        public override void FetchData(long id)
        {
        }
    }
}
