/*
 * Starts KeyVR for a project. It builds a start behaviour and runs it through the inherited OnDo
 * with the project's starter licence context.
 */
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DApp.Generic.ConfigTasks;
using GARDENOR.Shared.DApp.KeyVR.UI;
using GARDENOR.Shared.DB.DTO;
using Shared.AppStatus;
using Shared.DApp;
using Shared.DApp.Generic;

namespace GARDENOR.Core.DApp.KeyVR.ConfigTasks;

internal class GTKeyVrProcess : GTUnlicensedProcessTask<GTKeyVrApp, GTCreoProjectDto, GTTblSystemEnvDto, GTKeyVrModel>
{
    public override void OnDo(
        IGTBasicProject<GTCreoProjectDto, GTTblSystemEnvDto, GTUnlicensedAutoProjectContext> prj, GTKeyVrApp app)
    {
        prj.SendProgressDetail("Starting KeyVR");

        try
        {
            // Uses the "keyVR" name but the same KeyshotFound state as the KeyShot process, plus
            // the temp file from GetTempFile and the progress callback.
            var startBehavior = new GTStartBehavior<GTUnlicensedAutoProjectContext>(prj.Prj.IntProjectId,
                prj.LicenseContext, null,
                GetTempFile(), "keyVR", GTAppStates.KeyshotFound, "",
                prj.SendProgressDetail);
            // A GTHasNoValidLicenseException ends the start quietly, and "KeyVR started" is then
            // not logged.
            OnDo(startBehavior, prj.StarterLicenseContext);
            Logger.Info("KeyVR started");
        }
        catch (GTHasNoValidLicenseException)
        {
            //Ignored
        }
    }
}
