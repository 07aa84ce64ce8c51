/*
 * Start and validate hooks an application receives for a matching project; the in variance on all
 * five parameters lets one app handle projects of derived types.
 */
using Shared.DApp.Generic;

namespace Shared.DApp {
    public interface IGTApp<in P, in S, in M, in Lc, in Ac> : IGTBaseApp where P : IGTProjectConfiguration where S : GTSystemConfiguration where M : IGTAppViewModel where Lc : IGTLicenseContext where Ac : IGTActivatorContext {

        void OnAfterStart(IGTProject<P, S, M, Lc, Ac> prj);

        void OnBeforeStart(IGTProject<P, S, M, Lc, Ac> prj);

        void OnStart(IGTProject<P, S, M, Lc, Ac> prj);

        void OnValidate(IGTProject<P, S, M, Lc, Ac> prj);

    }
}
