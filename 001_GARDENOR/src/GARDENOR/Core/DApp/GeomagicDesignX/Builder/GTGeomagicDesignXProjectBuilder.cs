/*
 * Produces the auto project for the highest registered GeomagicDesignX definition. It asks the
 * shared definition registry for that definition, announces progress, builds an app and a project
 * around it, and returns them in a list. The list holds one project when a definition exists, and
 * none when there is no definition or anything throws.
 */
using GalaSoft.MvvmLight.Messaging;
using GARDENOR.Core.DApp.CoCreate;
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

namespace GARDENOR.Core.DApp.GeomagicDesignX.Builder
{
    [GTProjectBuilder]
    internal class GTGeomagicDesignXProjectBuilder : GTAutoProjectBuilder<GTUnlicensedAutoProjectContext,
        GTAutoProjectActivatorContext, GTCreoProjectDto>
    {
        public GTGeomagicDesignXProjectBuilder() : base(new GTUnlicensedAutoProjectContext(), new GTAutoProjectActivatorContext())
        {
        }

        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        protected override List<IGTGenericProject> DoCreateAutoProject(bool force)
        {
            GTAppDefinitionRegistry r = GTAppDefinitionRegistry.GetRegistry();
            List<IGTGenericProject> allProjects = new List<IGTGenericProject>();

            try
            {
                // The registry returns a general definition. If it is of another type, this cast
                // throws and the catch below yields an empty list.
                GTGeomagicDesignXAppDefinition appDefinition =
                    (GTGeomagicDesignXAppDefinition)r.GetHighestByNameAndRelease(typeof(GTGeomagicDesignXAppDefinition),
                        "GeomagicDesignX");

                if (appDefinition != null)
                {
                    Messenger.Default.Send(new GTShowProgressDialogMessage(GTShowMessageConst.Project, "GeomagicDesignX"));

                    GTGeomagicDesignXApp app = new GTGeomagicDesignXApp(appDefinition);
                    // The DTO argument is null; the project constructor builds its own DTO with a
                    // fresh auto-project id.
                    GTGeomagicDesignXProject p = new GTGeomagicDesignXProject(app, null, GTGlobals.SystemEnv,
                        new GTUnlicensedAutoProjectContext());
                    allProjects.Add(p);
                }
            }
            catch (Exception e)
            {
                // Add is the last step in the try, so after any exception the returned list is
                // empty. Only the message is logged at error level; the full exception goes to
                // debug.
                Logger.Error(e.Message);
                Logger.Debug(e);
            }

            return allProjects;
        }

        public override IGTGenericProject DoCreateOne(GTCreoProjectDto prj)
        {
            // Returns null for any DTO, so this builder yields projects only through
            // DoCreateAutoProject.
            return null;
        }
    }
}
