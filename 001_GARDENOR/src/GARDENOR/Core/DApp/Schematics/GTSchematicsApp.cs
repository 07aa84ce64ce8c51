/*
 * Ties schematics projects to their process task. Each lifecycle hook of the app (validate, before
 * start, start and after start) is forwarded to the matching Process method, together with the
 * project and this app. The execution directory and file come straight from the app definition, so
 * the app holds no paths of its own.
 */
using GARDENOR.Core.DApp.Schematics.ConfigTasks;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DApp.Generic.App;
using GARDENOR.Shared.DApp.Schematics.UI;
using Shared.DApp;
using Shared.DApp.Generic;

namespace GARDENOR.Core.DApp.Schematics
{
    internal class GTSchematicsApp : GTAbstractDApp<GTSchematicsApp, GTSchematicsAppDefinition,
        GTSchematicsProcess, GTCreoProjectDto, GTTblSystemEnvDto, GTSchematicsModel, GTUnlicensedAutoProjectContext, GTAutoProjectActivatorContext>
    {
        public GTSchematicsApp(GTSchematicsAppDefinition appDefinition) : base(appDefinition)
        {
        }

        /// <summary>
        /// Returns the definition's directory unchanged; no settings are resolved here.
        /// </summary>
        public override string GetExecutionDir()
        {
            return AppDefinition.GetExecutionDir();
        }

        public override string GetExecutionFile()
        {
            return AppDefinition.GetExecFile();
        }

        /// <summary>
        /// Hook and process method names differ: OnBeforeStart calls OnBeforeDo, OnStart calls
        /// OnDo, and OnAfterStart calls OnAfterDo.
        /// </summary>
        public override void OnAfterStart(
            IGTProject<GTCreoProjectDto, GTTblSystemEnvDto, GTSchematicsModel, GTUnlicensedAutoProjectContext, GTAutoProjectActivatorContext> prj)
        {
            Process.OnAfterDo(prj, this);
        }

        public override void OnBeforeStart(
            IGTProject<GTCreoProjectDto, GTTblSystemEnvDto, GTSchematicsModel, GTUnlicensedAutoProjectContext, GTAutoProjectActivatorContext> prj)
        {
            Process.OnBeforeDo(prj, this);
        }

        public override void OnStart(
            IGTProject<GTCreoProjectDto, GTTblSystemEnvDto, GTSchematicsModel, GTUnlicensedAutoProjectContext, GTAutoProjectActivatorContext> prj)
        {
            Process.OnDo(prj, this);
        }

        public override void OnValidate(
            IGTProject<GTCreoProjectDto, GTTblSystemEnvDto, GTSchematicsModel, GTUnlicensedAutoProjectContext, GTAutoProjectActivatorContext> prj)
        {
            Process.OnValidate(prj, this);
        }
    }
}
