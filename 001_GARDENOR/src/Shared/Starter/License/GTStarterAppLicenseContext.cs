/*
 * Supplies fixed answers to the licensing base class GTAbstractFlexLicensedContext: a feature
 * string, a version string, and true for both the education license and license control checks.
 */
using GARDENOR.License;

namespace Shared.Starter.License
{
    public class GTStarterAppLicenseContext : GTAbstractFlexLicensedContext
    {
        public override string GetFeature()
        {
            return "gardenor_adv_ext";
        }

        public override string GetVersion()
        {
            return "8.0";
        }

        public override bool HasEducationLicense()
        {
            return true;
        }

        public override bool IsUnderLicenseControl()
        {
            return true;
        }
    }
}
