using Shared.DApp;
using Shared.DApp.Generic;

namespace GARDENOR.Shared.DApp.Generic
{
    /// <summary>
    /// Unlicenced process task
    /// </summary>
    public abstract class GTUnlicensedProcessTask<A, P, S, M> : GTGenericProcessTask<A, P, S, M, GTUnlicensedAutoProjectContext, GTAutoProjectActivatorContext>
        where A : IGTApp<P, S, M, GTUnlicensedAutoProjectContext, GTAutoProjectActivatorContext>
        where P : IGTProjectConfiguration
        where S : GTSystemConfiguration
        where M : GTAppViewModel
    {
        /// <summary>
        /// Dont validate this project for unlicensed
        /// </summary>
        /// <param name="prj"></param>
        /// <param name="app"></param>
        protected override void OnDoValidate(IGTBasicProject<P, S, GTUnlicensedAutoProjectContext> prj, A app)
        {
        }
    }
}
