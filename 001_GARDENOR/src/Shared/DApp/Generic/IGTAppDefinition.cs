/*
 * Describes an installed application version. It exposes name, version and release both as strings
 * and as comparable longs, compares against lower and upper bounds, reports errors and names its
 * sync-running state flag.
 */
using System.Collections.Generic;
using Shared.AppStatus;

namespace Shared.DApp.Generic {
    public interface IGTAppDefinition {
        IEnumerable<IGTAppDefinition> FindAll();

        GTProjectGroup GetAutoGroup();

        long GetComparableRelease();

        long GetComparableVersion();

        string GetName();

        string GetRelease();

        /// <summary>
        /// Returns the SyncRunning flag
        /// </summary>
        /// <returns>
        /// Flag
        /// </returns>
        GTAppStates GetSyncRunningFlag();

        string GetVersion();

        bool HasErrors();

        bool IsHigherThan(string lowest);

        bool IsLowerThan(string highest);
    }
}
