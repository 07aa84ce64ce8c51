/*
 * Binds the KeyShot definition to GTKeyShotProcess for KeyShot projects. Execution directory and
 * file come from the definition. The four lifecycle hooks forward the project and this app to the
 * matching process-task method.
 */
using GARDENOR.Core.DApp.KeyShot.ConfigTasks;
using GARDENOR.Shared.DApp.KeyShot.UI;
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DApp.Generic.App;
using GARDENOR.Shared.DB.DTO;
using Shared.DApp.Generic;
using Shared.i18n;

namespace GARDENOR.Core.DApp.KeyShot;

internal class
    GTKeyShotApp : GTAbstractDApp<GTKeyShotApp, GTGenericKeyShotAppDefinition, GTKeyShotProcess, GTCreoProjectDto,
        GTTblSystemEnvDto, GTKeyShotModel, GTUnlicensedAutoProjectContext, GTAutoProjectActivatorContext>
{
    /// <summary>
    /// The definition is stored by the base class and read back as AppDefinition by the getters
    /// below.
    /// </summary>
    public GTKeyShotApp(GTGenericKeyShotAppDefinition appDefinition) : base(appDefinition)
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

    public override void OnAfterStart(
        IGTProject<GTCreoProjectDto, GTTblSystemEnvDto, GTKeyShotModel, GTUnlicensedAutoProjectContext,
            GTAutoProjectActivatorContext> prj)
    {
        Process.OnAfterDo(prj, this);
    }

    public override void OnBeforeStart(
        IGTProject<GTCreoProjectDto, GTTblSystemEnvDto, GTKeyShotModel, GTUnlicensedAutoProjectContext,
            GTAutoProjectActivatorContext> prj)
    {
        Process.OnBeforeDo(prj, this);
    }

    public override void OnStart(
        IGTProject<GTCreoProjectDto, GTTblSystemEnvDto, GTKeyShotModel, GTUnlicensedAutoProjectContext,
            GTAutoProjectActivatorContext> prj)
    {
        // The start hook reaches GTKeyShotProcess.OnDo, which sends the "Starting KeyShot"
        // progress text and launches the program.
        Process.OnDo(prj, this);
    }

    public override void OnValidate(
        IGTProject<GTCreoProjectDto, GTTblSystemEnvDto, GTKeyShotModel, GTUnlicensedAutoProjectContext,
            GTAutoProjectActivatorContext> prj)
    {
        // GTKeyShotProject calls this from its constructor, and a GTValidationException thrown
        // here marks that project invalid.
        Process.OnValidate(prj, this);
    }
}
