/*
 * Produces the auto project for the highest registered Illustrate definition. It asks the
 * definition registry for that definition, announces progress, builds an app and a project around
 * it, and returns them in a list. The list holds one project, or none when no definition exists or
 * anything throws.
 */
using GalaSoft.MvvmLight.Messaging;
using GARDENOR.Core.DApp.Creo;
using GARDENOR.Shared.DApp.Creo;
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.Messages;
using Shared.Const;
using Shared.DApp.Generic;
using Shared.DApp.Generic.Interfaces;
using Shared.DB.DTO;
using Shared.Enums;
using Shared.i18n;
using System;
using System.Collections.Generic;

namespace GARDENOR.Core.DApp.Illustrate.Builder
{
    [GTProjectBuilder]
    internal class GTIllustrateProjectBuilder : GTAutoProjectBuilder<GTUnlicensedAutoProjectContext,
        GTAutoProjectActivatorContext, GTCreoProjectDto>
    {
        public GTIllustrateProjectBuilder() : base(new GTUnlicensedAutoProjectContext(), new GTAutoProjectActivatorContext())
        {
        }

        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        protected override List<IGTGenericProject> DoCreateAutoProject(bool force)
        {
            List<IGTGenericProject> allProjects = new List<IGTGenericProject>();

            try
            {
                // If the registry returns a definition of another type, this cast throws and the
                // catch below yields an empty list.
                GTIllustrateAppDefinition appDefinition =
                    (GTIllustrateAppDefinition)GTAppDefinitionRegistry.GetRegistry()
                        .GetHighestByNameAndRelease(typeof(GTIllustrateAppDefinition), "Illustrate");

                if (appDefinition != null)
                {
                    Messenger.Default.Send(new GTShowProgressDialogMessage(GTShowMessageConst.Project, "Illustrate"));

                    GTIllustrateApp app = new GTIllustrateApp(appDefinition);
                    // The DTO argument is null; the project constructor creates its own DTO with a
                    // fresh auto-project id.
                    GTIllustrateProject p = new GTIllustrateProject(app, null, GTGlobals.SystemEnv, new GTUnlicensedAutoProjectContext());
                    allProjects.Add(p);
                }
            }
            catch (Exception e)
            {
                // Add is the last step in the try, so after any exception the returned list is
                // empty.
                Logger.Error(e.Message);
                Logger.Debug(e);
            }

            return allProjects;
        }

        public override IGTGenericProject DoCreateOne(GTCreoProjectDto prj)
        {
            // Returns null for any DTO, so projects come only from DoCreateAutoProject.
            return null;
        }
    }
}
