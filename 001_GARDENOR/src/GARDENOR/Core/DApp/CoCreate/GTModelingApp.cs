/*
 * Wraps a modeling application definition as a runnable app. The execution directory and file come
 * straight from the definition. The before-start, start, after-start and validate hooks each pass
 * the project and this app to the matching method of Process.
 */
using GARDENOR.Core.DApp.CoCreate;
using GARDENOR.Shared.DApp.Creo.UI;
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DApp.Generic.App;
using GARDENOR.Shared.DB.DTO;
using Shared.DApp.Generic;

namespace GARDENOR.Core.DApp.CoCreate
{
    public class GTModelingApp : GTAbstractDApp<GTModelingApp, GTAbstractModelingAppDefinition, GTModelingProcess,
            GTCreoProjectDto, GTTblSystemEnvDto, GTModelingViewModel, GTUnlicensedAutoProjectContext, GTAutoProjectActivatorContext>
    {
        /// <summary>
        /// Only code in this assembly can set it, and nothing in this class does.
        /// </summary>
        public string WorkingDir { get; internal set; }

        public GTModelingApp(GTAbstractModelingAppDefinition appDefinition) : base(appDefinition)
        {
        }

        /// <summary>
        /// Asks the definition on every call, so a change to the definition shows up the next time
        /// this is called.
        /// </summary>
        public override string GetExecutionDir()
        {
            return AppDefinition.GetExecutionDir();
        }


        public override string GetExecutionFile()
        {
            return AppDefinition.GetExecFile();
        }

        public override void OnAfterStart(IGTProject<GTCreoProjectDto, GTTblSystemEnvDto, GTModelingViewModel, GTUnlicensedAutoProjectContext, GTAutoProjectActivatorContext> prj)
        {
            Process.OnAfterDo(prj, this);
        }

        public override void OnBeforeStart(IGTProject<GTCreoProjectDto, GTTblSystemEnvDto, GTModelingViewModel, GTUnlicensedAutoProjectContext, GTAutoProjectActivatorContext> prj)
        {
            Process.OnBeforeDo(prj, this);
        }

        /// <summary>
        /// Passes this app along, so the process receives the app whose definition supplies the
        /// executable.
        /// </summary>
        public override void OnStart(IGTProject<GTCreoProjectDto, GTTblSystemEnvDto, GTModelingViewModel, GTUnlicensedAutoProjectContext, GTAutoProjectActivatorContext> prj)
        {
            Process.OnDo(prj, this);
        }

        public override void OnValidate(IGTProject<GTCreoProjectDto, GTTblSystemEnvDto, GTModelingViewModel, GTUnlicensedAutoProjectContext, GTAutoProjectActivatorContext> prj)
        {
            Process.OnValidate(prj, this);
        }
    }
}
