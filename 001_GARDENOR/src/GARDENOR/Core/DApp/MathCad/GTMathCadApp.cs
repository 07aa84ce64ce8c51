/*
 * Adapts MathCad to the generic app base by pairing a GTMathCadAppDefinition with the
 * GTMathCadProcess task. Paths come from the definition. Each lifecycle hook passes the project
 * and this app to the process method of matching name, with OnStart mapping to OnDo.
 * GTMathCadProject's constructor calls OnValidate, and only a GTValidationException from it marks
 * the project invalid.
 */
using GARDENOR.Core.DApp.MathCad.ConfigTasks;
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DApp.Generic.App;
using GARDENOR.Shared.DB.DTO;
using Shared.DApp.Generic;

namespace GARDENOR.Core.DApp.MathCad
{
    internal class GTMathCadApp : GTAbstractDApp<GTMathCadApp, GTMathCadAppDefinition, GTMathCadProcess,
        GTCreoProjectDto, GTTblSystemEnvDto, GARDENOR.Shared.DApp.MathCad.UI.GTMathCadModel,
        GTUnlicensedAutoProjectContext, GTAutoProjectActivatorContext>
    {
        public GTMathCadApp(GTMathCadAppDefinition appDefinition) : base(appDefinition)
        {
        }

        public override string GetExecutionDir()
        {
            // The working directory is the install folder itself, because the definition's
            // GetExecutionDir returns InstallPath.
            return AppDefinition.GetExecutionDir();
        }

        public override string GetExecutionFile()
        {
            // Resolves to MathcadPrime.exe directly inside the install folder.
            return AppDefinition.GetExecFile();
        }

        public override void OnAfterStart(IGTProject<GTCreoProjectDto, GTTblSystemEnvDto, GARDENOR.Shared.DApp.MathCad.UI.GTMathCadModel, GTUnlicensedAutoProjectContext, GTAutoProjectActivatorContext> prj)
        {
            Process.OnAfterDo(prj, this);
        }

        public override void OnBeforeStart(IGTProject<GTCreoProjectDto, GTTblSystemEnvDto, GARDENOR.Shared.DApp.MathCad.UI.GTMathCadModel, GTUnlicensedAutoProjectContext, GTAutoProjectActivatorContext> prj)
        {
            Process.OnBeforeDo(prj, this);
        }

        public override void OnStart(IGTProject<GTCreoProjectDto, GTTblSystemEnvDto, GARDENOR.Shared.DApp.MathCad.UI.GTMathCadModel, GTUnlicensedAutoProjectContext, GTAutoProjectActivatorContext> prj)
        {
            Process.OnDo(prj, this);
        }

        public override void OnValidate(IGTProject<GTCreoProjectDto, GTTblSystemEnvDto, GARDENOR.Shared.DApp.MathCad.UI.GTMathCadModel, GTUnlicensedAutoProjectContext, GTAutoProjectActivatorContext> prj)
        {
            Process.OnValidate(prj, this);
        }

    }
}
