/*
 * Base for application definitions that holds name, release, version, software type, auto group
 * and a sync-running state flag, leaving discovery and version comparison to subclasses. The sync
 * flag is fixed at construction, and GTAbstractProject reads it through GetSyncRunningFlag to set
 * IsSyncRunning.
 */
using System.Collections.Generic;
using Shared.i18n;
using Shared.AppStatus;
using Shared.DApp;
using Shared.DApp.Generic;

namespace GARDENOR.Shared.DApp.Generic
{
    public abstract class GTAbstractDefinition : IGTAppDefinition
    {
        private readonly GTAppStates _syncRunningFlag;
        /// <summary>
        /// Set only through SetError and read only by HasErrors.
        /// </summary>
        private GTErrorObject _errorObject;

        protected GTAbstractDefinition(GTAppStates syncRunningFlag)
        {
            _syncRunningFlag = syncRunningFlag;
        }

        /// <summary>
        /// Without an argument the flag is GTAppStates.IgnoreSnycFlags.
        /// </summary>
        protected GTAbstractDefinition() : this(GTAppStates.IgnoreSnycFlags)
        {
        }

        public string Name { get; set; }
        public string Release { get; set; }

        protected GTProjectGroup AutoGroup { get; set; }

        protected string SoftwareType { get; set; }

        protected string Version { get; set; }


        public abstract IEnumerable<IGTAppDefinition> FindAll();

        public virtual GTProjectGroup GetAutoGroup()
        {
            return AutoGroup;
        }

        public abstract long GetComparableRelease();

        public abstract long GetComparableVersion();

        public virtual string GetName()
        {
            return Name;
        }

        public virtual string GetRelease()
        {
            return Release;
        }

        public GTAppStates GetSyncRunningFlag()
        {
            return _syncRunningFlag;
        }

        public virtual string GetVersion()
        {
            return Version;
        }

        /// <summary>
        /// True only when SetError stored an object whose severity has a non-zero underlying value;
        /// SetError(null) makes it false.
        /// </summary>
        public bool HasErrors()
        {
            return _errorObject != null && _errorObject.Severity != 0;
        }

        public abstract bool IsHigherThan(string lowest);

        public abstract bool IsLowerThan(string highest);

        public string GetSoftwareType()
        {
            return SoftwareType;
        }

        public void SetError(GTErrorObject error)
        {
            _errorObject = error;
        }
    }
}
