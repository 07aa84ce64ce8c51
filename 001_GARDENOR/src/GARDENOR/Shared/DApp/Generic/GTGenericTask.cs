/*
 * Base for configuration tasks where only OnDo must be implemented; OnBeforeDo, OnAfterDo and
 * OnValidate are empty by default, so a subclass overrides just the steps it needs. Each hook
 * receives the project and the app as arguments.
 */
using Shared.DApp;
using Shared.DApp.Generic;

namespace GARDENOR.Shared.DApp.Generic
{
    public abstract class GTGenericTask<A, P, S, M, Lc, Ac> : IGTConfigTask<A, P, S, M, Lc, Ac>
        where A : IGTApp<P, S, M, Lc, Ac>
        where P : IGTProjectConfiguration
        where S : GTSystemConfiguration
        where M : GTAppViewModel
        where Lc : global::Shared.License.GTAbstractLicenseContext
        where Ac : GTAbstractActivatorContext
    {
        public abstract void OnDo(IGTBasicProject<P, S, Lc> prj, A app);

        public virtual void OnAfterDo(IGTBasicProject<P, S, Lc> prj, A app)
        {
            // nothing to do
        }

        public virtual void OnBeforeDo(IGTBasicProject<P, S, Lc> prj, A app)
        {
            // nothing to do
        }

        public virtual void OnValidate(IGTBasicProject<P, S, Lc> prj, A app)
        {
            // nothing to do
        }
    }
}
