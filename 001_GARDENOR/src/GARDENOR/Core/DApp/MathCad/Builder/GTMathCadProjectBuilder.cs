/*
 * Creates the automatic MathCad project. It asks the definition registry for the highest MathCad
 * definition and, when one exists, announces progress and wraps the definition in a GTMathCadApp
 * and a GTMathCadProject. Any failure, including one thrown while the project constructor
 * validates, is logged and yields an empty list.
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

namespace GARDENOR.Core.DApp.MathCad.Builder
{
    [GTProjectBuilder]
    internal class GTMathCadProjectBuilder : GTAutoProjectBuilder<GTUnlicensedAutoProjectContext,
        GTAutoProjectActivatorContext, GTCreoProjectDto>
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();


        public GTMathCadProjectBuilder()
            : base(new GTUnlicensedAutoProjectContext(), new GTAutoProjectActivatorContext())
        {
        }

        protected override List<IGTGenericProject> DoCreateAutoProject(bool force)
        {
            var projects = new List<IGTGenericProject>();
            try
            {
                // A definition of another type makes the cast throw; the catch below logs it and
                // the empty list is returned.
                var def = (GTMathCadAppDefinition) GTAppDefinitionRegistry.GetRegistry()
                    .GetHighestByNameAndRelease(typeof(GTMathCadAppDefinition), "MathCad");
                if (def != null)
                {
                    Messenger.Default.Send(new GTShowProgressDialogMessage(GTShowMessageConst.Project, "MathCad"));
                    var prj = new GTMathCadProject(new GTMathCadApp(def), null, GTGlobals.SystemEnv, new GTUnlicensedAutoProjectContext());
                    projects.Add(prj);
                }
            }
            catch (Exception e)
            {
                // The message goes to Error, and the full exception with its stack trace goes only
                // to Debug.
                Logger.Error(e.Message);
                Logger.Debug(e);
            }

            return projects;
        }

        public override IGTGenericProject DoCreateOne(GTCreoProjectDto prj)
        {
            return null;
        }
    }
}
