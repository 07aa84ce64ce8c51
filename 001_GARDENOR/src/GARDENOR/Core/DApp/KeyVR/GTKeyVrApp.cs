/*
 * Adapts the KeyVR application to the generic app base. The definition passed to the constructor
 * supplies the executable directory and file. Each lifecycle hook forwards the project, together
 * with this app, to the GTKeyVrProcess method of matching name, with OnStart mapping to OnDo. The
 * app keeps no state of its own beyond what the base holds.
 */
using GARDENOR.Core.DApp.KeyVR.ConfigTasks;
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DApp.Generic.App;
using GARDENOR.Shared.DApp.KeyVR.UI;
using GARDENOR.Shared.DB.DTO;
using Shared.DApp.Generic;

namespace GARDENOR.Core.DApp.KeyVR
{
    /// <summary>
    /// The generic arguments fix the definition, process task, DTO, system environment, model and
    /// context types that every hook signature below uses.
    /// </summary>
    internal class GTKeyVrApp : GTAbstractDApp<GTKeyVrApp, GTGenericKeyVrAppDefinition, GTKeyVrProcess, 
        GTCreoProjectDto, GTTblSystemEnvDto, GTKeyVrModel, GTUnlicensedAutoProjectContext, GTAutoProjectActivatorContext>
    {
        public GTKeyVrApp(GTGenericKeyVrAppDefinition appDefinition) : base(appDefinition)
        {
        }

        /// <summary>
        /// Both path getters ask the definition on each call instead of caching, so they reflect
        /// its current values.
        /// </summary>
        public override string GetExecutionDir()
        {
            return AppDefinition.GetExecutionDir();
        }

        public override string GetExecutionFile()
        {
            return AppDefinition.GetExecFile();
        }

        public override void OnAfterStart(IGTProject<
            GTCreoProjectDto, 
            GTTblSystemEnvDto, 
            GTKeyVrModel, 
            GTUnlicensedAutoProjectContext, 
            GTAutoProjectActivatorContext
        > prj)
        {
            Process.OnAfterDo(prj, this);
        }

        public override void OnBeforeStart(IGTProject<
            GTCreoProjectDto, 
            GTTblSystemEnvDto, 
            GTKeyVrModel, 
            GTUnlicensedAutoProjectContext, 
            GTAutoProjectActivatorContext
        > prj)
        {
            Process.OnBeforeDo(prj, this);
        }

        public override void OnStart(IGTProject<
            GTCreoProjectDto,
            GTTblSystemEnvDto, 
            GTKeyVrModel,
            GTUnlicensedAutoProjectContext,
            GTAutoProjectActivatorContext
        > prj)
        {
            Process.OnDo(prj, this);
        }

        public override void OnValidate(IGTProject<
            GTCreoProjectDto,
            GTTblSystemEnvDto,
            GTKeyVrModel,
            GTUnlicensedAutoProjectContext,
            GTAutoProjectActivatorContext
        > prj)
        {
            Process.OnValidate(prj, this);
        }
    }
}
