using System.Collections.Generic;
using GARDENOR.Shared.Util;
using Shared;
using Shared.DApp;
using Shared.DApp.Generic;
using Shared.Extensions;
using Shared.License;

namespace GARDENOR.Shared.DApp.Generic
{
    /// <summary>
    /// Abstract project builder
    /// </summary>
    public abstract class GTAbstractProjectBuilder<Lc, Ac, Pc> : IGTProjectBuilder<Pc>, IGTGenericProjectBuilder
        where Lc : GTAbstractLicenseContext 
        where Ac : GTAbstractActivatorContext 
        where Pc : IGTProjectConfiguration
    {
        /// <summary>
        /// Activator context
        /// </summary>
        protected readonly Ac ActivatorContext;

        /// <summary>
        /// Licensing context
        /// </summary>
        protected readonly Lc LicContext;

        /// <summary>
        /// Protected constructor
        /// </summary>
        /// <param name="licContext"></param>
        /// <param name="activatorContext"></param>
        protected GTAbstractProjectBuilder(Lc licContext, Ac activatorContext)
        {
            LicContext = licContext;
            ActivatorContext = activatorContext;
        }

        /// <summary>
        /// Create all possible projects
        /// </summary>
        /// <returns></returns>
        public abstract List<IGTGenericProject> DoCreate(bool force);

        /// <summary>
        /// Create one project
        /// </summary>
        /// <param name="prj"></param>
        /// <returns></returns>
        public abstract IGTGenericProject DoCreateOne(Pc prj);

        #region Settings for switching project management

        /// <summary>
        /// Create all possible projects when active and licensed
        /// </summary>
        /// <param name="force"></param>
        /// <returns></returns>
        public IEnumerable<IGTGenericProject> Create(bool force)
        {
            // The license is only checked when the activator is active. When either check fails,
            // the caller gets an empty list rather than null, so it can enumerate the result
            // without a null check.
            return ActivatorContext.IsActive() && CheckLicense() ? DoCreate(force) : new List<IGTGenericProject>();
        }

        /// <summary>
        /// Create one project
        /// </summary>
        /// <param name="prj"></param>
        /// <returns></returns>
        public IGTGenericProject CreateOne(Pc prj) => ActivatorContext.IsActive() && CheckLicense() ? DoCreateOne(prj) : null;

        #endregion

        /// <summary>
        /// Get the project from cmdline
        /// </summary>
        /// <returns></returns>
        protected static string GetProjectFromCmdArgs()
        {
            // The prefixed argument wins. The short name is only read when the prefixed one is
            // empty.
            var cmdProj = GTAbstractGlobals.CmdArgs.GetCmdArg("gardenor:p");
            if (cmdProj.IsEmpty()) cmdProj = GTAbstractGlobals.CmdArgs.GetCmdArg("p");
            return cmdProj;
        }

        /// <summary>
        /// Get the project ui from cmdline
        /// </summary>
        /// <returns></returns>
        protected static string GetProjectUiFromCmdArgs()
        {
            // Same lookup order as for the project: the prefixed name first, then the short name.
            var cmdProj = GTAbstractGlobals.CmdArgs.GetCmdArg("gardenor:pui");
            if (cmdProj.IsEmpty()) cmdProj = GTAbstractGlobals.CmdArgs.GetCmdArg("pui");
            return cmdProj;
        }

        /// <summary>
        /// Nothing provided means not same project was given in cmdargs
        /// </summary>
        /// <returns></returns>
        protected static bool IsProjectGivenInCmdArgs() => !GTAbstractGlobals.CmdArgs.ContainsKey("p") &&
                                                         !GTAbstractGlobals.CmdArgs.ContainsKey("gardenor:p");

        /// <summary>
        /// Check if the user is able to see this project
        /// </summary>
        /// <param name="prjId"></param>
        /// <param name="prjType"></param>
        /// <returns></returns>
        protected static bool UserHasProjectRights(long prjId, GTProjectType prjType) =>
            GTRightUtil.EveryoneHasProjectRights(prjId, prjType) || GTRightUtil.UserHasProjectRights(prjId, prjType) ||
            GTRightUtil.ComputerHasProjectRights(prjId, prjType) || GTRightUtil.LdapHasProjectRights(prjId, prjType);

        /// <summary>
        /// Check the license
        /// </summary>
        /// <returns></returns>
        private bool CheckLicense()
        {
            // The license is asked again on every create call and the answer is not cached, so a
            // change in license state takes effect on the next call.
            return GTGlobals.LicenseManager.CheckLicense(LicContext);
        }
    }
}
