/*
 * License context that reports no license control, an education license, and empty feature and
 * version strings. GTLicensedProcess lets exactly this type start without a process name.
 */
using Shared.License;

namespace GARDENOR.Shared.DApp.Generic
{
    public class GTUnlicensedAutoProjectContext : GTAbstractLicenseContext
    {
        public GTUnlicensedAutoProjectContext()
        {
            CheckEducationFunction = () => true;
        }

        public override string GetFeature()
        {
            return string.Empty;
        }

        public override string GetVersion()
        {
            return string.Empty;
        }

        public override bool HasEducationLicense()
        {
            return true;
        }

        public override bool IsUnderLicenseControl()
        {
            return false;
        }
    }
}
