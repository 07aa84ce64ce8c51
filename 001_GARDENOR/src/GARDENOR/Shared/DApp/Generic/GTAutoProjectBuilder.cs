using System.Collections.Generic;
using Shared.DApp;
using Shared.DApp.Generic;
using Shared.License;

namespace GARDENOR.Shared.DApp.Generic
{
    /// <summary>
    /// Abstract project builder
    /// </summary>
    public abstract class GTAutoProjectBuilder<Lc, Ac, Pc> : GTAbstractProjectBuilder<Lc, Ac, Pc>
        where Lc : GTAbstractLicenseContext
        where Ac : GTAbstractActivatorContext
        where Pc : IGTProjectConfiguration
    {
        /// <summary>
        /// Protected constructor
        /// </summary>
        /// <param name="licContext"></param>
        /// <param name="activatorContext"></param>
        protected GTAutoProjectBuilder(Lc licContext, Ac activatorContext) : base(licContext, activatorContext)
        {
        }

        #region Auto project

        /// <summary>
        /// Create auto project
        /// </summary>
        /// <param name="force"></param>
        /// <returns></returns>
        protected abstract List<IGTGenericProject> DoCreateAutoProject(bool force);

        #endregion

        #region Settings for switching project management

        /// <summary>
        /// Create the auto projects when the user may see them
        /// </summary>
        /// <param name="force"></param>
        /// <returns></returns>
        public override List<IGTGenericProject> DoCreate(bool force) =>
            GTGlobals.UserRights.CanSeeAutoProject ? DoCreateAutoProject(force) : new List<IGTGenericProject>();

        #endregion
    }
}
