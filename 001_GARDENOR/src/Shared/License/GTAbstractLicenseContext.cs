/*
 * Base for license contexts. Subclasses supply the feature, version and license checks and set
 * ApplicationName. Switching to education mode reports success unless a subclass overrides it.
 */
using System;
using Shared.DApp.Generic;

namespace Shared.License
{
    public abstract class GTAbstractLicenseContext : IGTLicenseContext
    {
        protected Func<bool> CheckEducationFunction;

        public string ApplicationName { get; protected set; }

        public abstract string GetFeature();
        public abstract string GetVersion();
        public abstract bool IsUnderLicenseControl();
        public abstract bool HasEducationLicense();
        public virtual bool SwitchToEducation() => true;
    }
}
