/*
 * Turns the global app status set into one label by testing states in a fixed order, so the
 * earliest present state wins. With both Network and SyncPaused set the result is "network". When
 * none of the listed states is present the result is "unknown".
 */
using Shared.AppStatus;
using GARDENOR.Shared.DApp.Generic;

namespace GARDENOR.Shared.Util
{
    public static class GTSnycModeUtil
    {
        public static string GetSyncMode()
        {
            if (GTGlobals.AppStatus.Contains(GTAppStates.Local))
            {
                return "local";
            }

            if (GTGlobals.AppStatus.Contains(GTAppStates.Network))
            {
                return "network";
            }

            if (GTGlobals.AppStatus.Contains(GTAppStates.SyncEnabled))
            {
                return "sync enabled";
            }

            if (GTGlobals.AppStatus.Contains(GTAppStates.SyncDisabled))
            {
                return "sync disabled";
            }

            if (GTGlobals.AppStatus.Contains(GTAppStates.SyncPaused))
            {
                return "sync paused";
            }

            if (GTGlobals.AppStatus.Contains(GTAppStates.Local))
            {
                return "local";
            }

            return "unknown";
        }
    }
}
