/*
 * Builds automatic drafting projects. For each class derived from the drafting definition base,
 * the registry is asked for its highest definition under the drafting display name. Each hit is
 * announced with a progress-dialog message and wrapped in a GTDraftingApp and a GTDraftingProject
 * bound to the global system environment.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Messaging;
using GARDENOR.Core.DApp.CoCreate;
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.Messages;
using NLog;
using Shared.Const;
using Shared.DApp.Generic;
using Shared.DApp.Generic.Interfaces;
using Shared.Util;

namespace GARDENOR.Core.DApp.CoCreate
{
    [GTProjectBuilder]
    // ReSharper disable once UnusedMember.Global
    internal class GTDraftingProjectBuilder :
        GTAutoProjectBuilder<GTUnlicensedAutoProjectContext, GTAutoProjectActivatorContext, GTCreoProjectDto>
    {
        /// <summary>
        /// Fetched once when the builder is created and reused for every loop pass.
        /// </summary>
        private readonly GTAppDefinitionRegistry _appRegistry = GTAppDefinitionRegistry.GetRegistry();
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public GTDraftingProjectBuilder() : base(new GTUnlicensedAutoProjectContext(), new GTAutoProjectActivatorContext())
        {
        }

        protected override List<IGTGenericProject> DoCreateAutoProject(bool force)
        {
            var res = new List<IGTGenericProject>();

            var oldProcesses = GTClassUtil.GetClassesOfType(typeof(GTAbstractDraftingAppDefinition));
            foreach (var definitionClass in oldProcesses)
            {
                try
                {
                    var dfnToAdd = (GTAbstractDraftingAppDefinition) _appRegistry.GetHighestByNameAndRelease(definitionClass, "Creo Elements / Direct Drafting");
                    // A class with no registered definition is skipped without sending a message
                    // or creating a project.
                    if (dfnToAdd == null) continue;

                    Messenger.Default.Send(new GTShowProgressDialogMessage(GTShowMessageConst.Project, "Creo Elements / Direct Drafting"));
                    var prj = new GTDraftingProject(new GTDraftingApp(dfnToAdd), null, GTGlobals.SystemEnv, new GTUnlicensedAutoProjectContext());
                    res.Add(prj);
                }
                catch (Exception e)
                {
                    // A failure for one class is logged, with the message at error level and the
                    // full exception at debug level. The loop then continues, so the remaining
                    // classes can still yield projects.
                    Logger.Error(e.Message);
                    Logger.Debug(e);
                }
            }

            return res;
        }

        /// <summary>
        /// Always returns null, whatever DTO is passed in.
        /// </summary>
        public override IGTGenericProject DoCreateOne(GTCreoProjectDto prj)
        {
            return null;
        }
    }
}
