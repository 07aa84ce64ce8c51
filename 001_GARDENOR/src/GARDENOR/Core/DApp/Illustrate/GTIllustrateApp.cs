/*
 * Binds a Creo Illustrate definition to its process task. Path queries are answered by the app
 * definition. The validate, before-start, start and after-start hooks each hand the project and
 * this app to the matching method on Process, so the work for each stage lives in the process
 * task.
 */
using GARDENOR.Core.DApp.Illustrate.ConfigTasks;
using GARDENOR.Shared.DApp.Illustrate.UI;
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DApp.Generic.App;
using GARDENOR.Shared.DB.DTO;
using Shared.DApp.Generic;

namespace GARDENOR.Core.DApp.Illustrate;

internal class GTIllustrateApp : GTAbstractDApp<GTIllustrateApp, GTIllustrateAppDefinition, GTIllustrateProcess,
    GTCreoProjectDto, GTTblSystemEnvDto, GTIllustrateViewModel, GTUnlicensedAutoProjectContext,
    GTAutoProjectActivatorContext>
{
    /// <summary>
    /// The definition goes to the base constructor, and the path getters below read it back through
    /// AppDefinition.
    /// </summary>
    public GTIllustrateApp(GTIllustrateAppDefinition appDefinition) : base(appDefinition)
    {
    }

    public override string GetExecutionDir()
    {
        return AppDefinition.GetExecutionDir();
    }

    public override string GetExecutionFile()
    {
        // The file name comes from the definition separately from the directory, so a caller that
        // needs the full path combines the two.
        return AppDefinition.GetExecFile();
    }

    public override void OnAfterStart(
        IGTProject<GTCreoProjectDto, GTTblSystemEnvDto, GTIllustrateViewModel, GTUnlicensedAutoProjectContext,
            GTAutoProjectActivatorContext> prj)
    {
        // Each hook passes this app as well as the project, so the process task can reach the
        // definition behind it.
        Process.OnAfterDo(prj, this);
    }

    public override void OnBeforeStart(
        IGTProject<GTCreoProjectDto, GTTblSystemEnvDto, GTIllustrateViewModel, GTUnlicensedAutoProjectContext,
            GTAutoProjectActivatorContext> prj)
    {
        Process.OnBeforeDo(prj, this);
    }

    public override void OnStart(
        IGTProject<GTCreoProjectDto, GTTblSystemEnvDto, GTIllustrateViewModel, GTUnlicensedAutoProjectContext,
            GTAutoProjectActivatorContext> prj)
    {
        Process.OnDo(prj, this);
    }

    public override void OnValidate(
        IGTProject<GTCreoProjectDto, GTTblSystemEnvDto, GTIllustrateViewModel, GTUnlicensedAutoProjectContext,
            GTAutoProjectActivatorContext> prj)
    {
        Process.OnValidate(prj, this);
    }
}
