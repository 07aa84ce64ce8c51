/*
 * Supplies fixed answers to GTAbstractFlexLicensedContext. The feature, version, education and
 * license control results are the same as in GTStarterAppLicenseContext; this class also overrides
 * SwitchToEducation.
 */
using GARDENOR.License;

namespace Shared.Starter.License
{
    public class GTSubscriptionLicenseContext : GTAbstractFlexLicensedContext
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

        /// <summary>
        /// Always returns false, no matter what HasEducationLicense reports.
        /// </summary>
        public override bool SwitchToEducation()
        {
            return false;
        }
    }
}
