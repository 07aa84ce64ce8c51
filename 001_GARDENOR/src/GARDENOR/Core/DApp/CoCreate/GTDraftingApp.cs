/*
 * Adapts a drafting app definition to the generic app base. The execution directory and file come
 * straight from the definition. Each lifecycle hook passes the project and this app to the Process
 * task, which does the actual work. Besides inherited state, the class holds only a working
 * directory that code in the same assembly can set.
 */
using GARDENOR.Core.DApp.CoCreate;
using GARDENOR.Core.DApp.Creo;
using GARDENOR.Shared.DApp.Creo.UI;
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DApp.Generic.App;
using GARDENOR.Shared.DB.DTO;
using Shared.DApp.Generic.Interfaces;
using Shared.DApp.Generic;

namespace GARDENOR.Core.DApp.CoCreate
{
    public class GTDraftingApp : GTAbstractDApp<GTDraftingApp, GTAbstractDraftingAppDefinition, GTDraftingProcess,
        GTCreoProjectDto, GTTblSystemEnvDto, GTDraftingViewModel, GTUnlicensedAutoProjectContext, GTAutoProjectActivatorContext>
    {
        /// <summary>
        /// Anyone can read it, but only code in this assembly can set it; nothing in this class
        /// reads it.
        /// </summary>
        public string WorkingDir { get; internal set; }

        public GTDraftingApp(GTAbstractDraftingAppDefinition appDefinition) : base(appDefinition)
        {
        }

        public override string GetExecutionDir()
        {
            return AppDefinition.GetExecutionDir();
        }

        public override string GetExecutionFile()
        {
            return AppDefinition.GetExecFile();
        }

        public override void OnAfterStart(IGTProject<GTCreoProjectDto, GTTblSystemEnvDto, GTDraftingViewModel,
            GTUnlicensedAutoProjectContext, GTAutoProjectActivatorContext> prj)
        {
            Process.OnAfterDo(prj, this);
        }

        /// <summary>
        /// The start hooks map onto the Process's Do hooks: OnBeforeStart to OnBeforeDo, OnStart to
        /// OnDo and OnAfterStart to OnAfterDo. OnValidate keeps its name.
        /// </summary>
        public override void OnBeforeStart(IGTProject<GTCreoProjectDto, GTTblSystemEnvDto, GTDraftingViewModel,
            GTUnlicensedAutoProjectContext, GTAutoProjectActivatorContext> prj)
        {
            Process.OnBeforeDo(prj, this);
        }

        public override void OnStart(IGTProject<GTCreoProjectDto, GTTblSystemEnvDto, GTDraftingViewModel, GTUnlicensedAutoProjectContext,
            GTAutoProjectActivatorContext> prj)
        {
            Process.OnDo(prj, this);
        }

        public override void OnValidate(IGTProject<GTCreoProjectDto, GTTblSystemEnvDto, GTDraftingViewModel,
            GTUnlicensedAutoProjectContext, GTAutoProjectActivatorContext> prj)
        {
            Process.OnValidate(prj, this);
        }
    }
}
