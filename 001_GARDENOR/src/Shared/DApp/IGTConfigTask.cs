/*
 * A configuration task with validate and before, during and after hooks, each given the basic
 * project and the app; all type parameters are contravariant.
 */
using Shared.DApp.Generic;

namespace Shared.DApp {
    public interface IGTConfigTask<in A, in P, in S, in M, in Lc, in Ac> where A : IGTApp<P, S, M, Lc, Ac> where P : IGTProjectConfiguration where S : GTSystemConfiguration where M : IGTAppViewModel where Lc : IGTLicenseContext where Ac : IGTActivatorContext {

        void OnAfterDo(IGTBasicProject<P, S, Lc> prj, A app);

        void OnBeforeDo(IGTBasicProject<P, S, Lc> prj, A app);

        void OnDo(IGTBasicProject<P, S, Lc> prj, A app);

        void OnValidate(IGTBasicProject<P, S, Lc> prj, A app);

    }
}
