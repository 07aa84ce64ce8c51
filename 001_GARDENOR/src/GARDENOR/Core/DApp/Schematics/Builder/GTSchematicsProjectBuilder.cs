/*
 * Creates the automatic Schematics project. It asks the definition registry for the highest
 * Schematics definition and, when one exists, sends a progress dialog message and wraps the
 * definition in a GTSchematicsApp and a GTSchematicsProject. Any exception, including one from the
 * project constructor, is logged and leaves the list empty.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Messaging;
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.Messages;
using NLog;
using Shared.Const;
using Shared.DApp.Generic;
using Shared.DApp.Generic.Interfaces;
using Shared.DB.Model;

namespace GARDENOR.Core.DApp.Schematics.Builder
{
    [GTProjectBuilder]
    internal class GTSchematicsProjectBuilder : GTAutoProjectBuilder<GTUnlicensedAutoProjectContext,
        GTAutoProjectActivatorContext, GTCreoProjectDto>
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();


        public GTSchematicsProjectBuilder()
            : base(new GTUnlicensedAutoProjectContext(), new GTAutoProjectActivatorContext())
        {
        }

        protected override List<IGTGenericProject> DoCreateAutoProject(bool force)
        {
            var projects = new List<IGTGenericProject>();
            try
            {
                var def = (GTSchematicsAppDefinition) GTAppDefinitionRegistry.GetRegistry()
                    .GetHighestByNameAndRelease(typeof(GTSchematicsAppDefinition), "Schematics");
                if (def != null)
                {
                    Messenger.Default.Send(new GTShowProgressDialogMessage(GTShowMessageConst.Project, "Schematics"));
                    // The DTO argument is null; GTSchematicsProject's constructor creates its own
                    // DTO with a fresh automatic id.
                    var prj = new GTSchematicsProject(new GTSchematicsApp(def), null, GTGlobals.SystemEnv, new GTUnlicensedAutoProjectContext());
                    projects.Add(prj);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.Message);
                Logger.Debug(e);
            }
            return projects;
        }

        /// <summary>
        /// Returns null, so no Schematics project is created from a stored project DTO.
        /// </summary>
        public override IGTGenericProject DoCreateOne(GTCreoProjectDto prj)
        {
            return null;
        }
    }
}
