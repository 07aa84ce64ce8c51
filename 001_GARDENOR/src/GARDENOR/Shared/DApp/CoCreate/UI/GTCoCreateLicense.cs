/*
 * Describes one license entry as three strings (name, avi, used) fixed at construction, plus an
 * observable list of such entries whose changes notify any bound view.
 */
using System.Collections.ObjectModel;

namespace GARDENOR.Shared.DApp.CoCreate.UI
{
    public class GTCoCreateLicense
    {
        public string LicenseAvi { get; }

        public string LicenseName { get; }

        public string LicenseUsed { get; }

        public GTCoCreateLicense(string name, string avi, string used)
        {
            LicenseName = name;
            LicenseAvi = avi;
            LicenseUsed = used;
        }
    }

    public class GTCoCreateLicenseList : ObservableCollection<GTCoCreateLicense>
    {
    }
}
