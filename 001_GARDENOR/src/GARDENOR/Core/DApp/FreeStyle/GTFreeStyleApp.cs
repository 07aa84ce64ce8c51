/*
 * Adapts a free-style application definition to the generic DApp lifecycle. GTFreeStyleApp takes
 * its executable directory and file from its definition, with environment variables expanded. It
 * forwards each lifecycle hook (validate, before start, start, after start) to its Process object,
 * passing the project and itself. GTFreeStyleDefinitionBuilder implements IGTDefinitionBuilder,
 * the interface whose implementations the definition scan instantiates, and yields exactly one
 * free-style definition.
 */
using System;
using System.Collections.Generic;
using GARDENOR.Core.DApp.FreeStyle.ConfigTasks;
using GARDENOR.Shared.DApp.FreeStyle.UI;
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DApp.Generic.App;
using GARDENOR.Shared.DB.DTO;
using Shared;
using Shared.DApp.Generic;
using Shared.Extensions;

namespace GARDENOR.Core.DApp.FreeStyle
{
    public class GTFreeStyleApp : GTAbstractDApp<GTFreeStyleApp, GTFreeStyleAppDefinition, GTFreeStyleProcess, GTFreeStyleProjectDto, GTTblSystemEnvDto, GTFreeStyleInfoViewModel, GTUnlicensedAutoProjectContext, GTAutoProjectActivatorContext>
    {
        public GTFreeStyleApp(GTFreeStyleAppDefinition appDefinition) : base(appDefinition)
        {
        }

        /// <summary>
        /// ExpandEnvironmentVariables replaces %NAME% tokens with their values and leaves unknown
        /// names untouched, so a stored path such as %ProgramFiles%\Tool resolves on each machine.
        /// </summary>
        public override string GetExecutionDir()
        {
            return Environment.ExpandEnvironmentVariables(AppDefinition.GetExecutionDir());
        }

        public override string GetExecutionFile()
        {
            return Environment.ExpandEnvironmentVariables(AppDefinition.GetExecFile());
        }

        /// <summary>
        /// The hooks hold no logic of their own; all lifecycle behaviour lives in Process.
        /// </summary>
        public override void OnAfterStart(IGTProject<GTFreeStyleProjectDto, GTTblSystemEnvDto, GTFreeStyleInfoViewModel, GTUnlicensedAutoProjectContext, GTAutoProjectActivatorContext> prj)
        {
            Process.OnAfterDo(prj, this);
        }

        public override void OnBeforeStart(IGTProject<GTFreeStyleProjectDto, GTTblSystemEnvDto, GTFreeStyleInfoViewModel, GTUnlicensedAutoProjectContext, GTAutoProjectActivatorContext> prj)
        {
            Process.OnBeforeDo(prj, this);
        }

        public override void OnStart(IGTProject<GTFreeStyleProjectDto, GTTblSystemEnvDto, GTFreeStyleInfoViewModel, GTUnlicensedAutoProjectContext, GTAutoProjectActivatorContext> prj)
        {
            Process.OnDo(prj, this);
        }

        public override void OnValidate(IGTProject<GTFreeStyleProjectDto, GTTblSystemEnvDto, GTFreeStyleInfoViewModel, GTUnlicensedAutoProjectContext, GTAutoProjectActivatorContext> prj)
        {
            Process.OnValidate(prj, this);
        }
    }

    internal class GTFreeStyleDefinitionBuilder : IGTDefinitionBuilder
    {
        public List<IGTAppDefinition> Create()
        {
            return new List<IGTAppDefinition>
                {
                    new GTFreeStyleAppDefinition()
                };
        }
    }
}
