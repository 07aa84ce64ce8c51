/*
 * Holds the sync destination and user config folder; SyncDestinationResolved expands %NAME%
 * environment references, or gives null when IsEmpty reports the destination empty.
 */
using System;
using Shared.Extensions;

namespace Shared.DApp {
    public class GTSystemConfiguration {
        public string SyncDestination { get; set; }
        public string SyncDestinationResolved => SyncDestination.IsEmpty() ? null : Environment.ExpandEnvironmentVariables(SyncDestination);
        public string UserConfigDir { get; set; }
    }
}
