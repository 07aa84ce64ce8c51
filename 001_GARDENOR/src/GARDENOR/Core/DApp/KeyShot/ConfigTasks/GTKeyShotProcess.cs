/*
 * Starts KeyShot for a project. It builds a start behaviour and hands it, with the project's
 * starter licence context, to the inherited OnDo.
 */
using GARDENOR.Shared.DApp.Creo.UI;
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DApp.Generic.ConfigTasks;
using GARDENOR.Shared.DApp.KeyShot.UI;
using GARDENOR.Shared.DB.DTO;
using Shared.AppStatus;
using Shared.DApp;
using Shared.DApp.Generic;

namespace GARDENOR.Core.DApp.KeyShot.ConfigTasks;

internal class
    GTKeyShotProcess : GTUnlicensedProcessTask<GTKeyShotApp, GTCreoProjectDto, GTTblSystemEnvDto, GTKeyShotModel>
{
    public override void OnDo(
        IGTBasicProject<GTCreoProjectDto, GTTblSystemEnvDto, GTUnlicensedAutoProjectContext> prj, GTKeyShotApp app)
    {
        prj.SendProgressDetail("Starting KeyShot");

        try
        {
            // The arguments are the project id, the licence context, the temp file from
            // GetTempFile, the "keyshot" name, the KeyshotFound state and the progress callback.
            var startBehavior = new GTStartBehavior<GTUnlicensedAutoProjectContext>(prj.Prj.IntProjectId,
                prj.LicenseContext, null,
                GetTempFile(), "keyshot", GTAppStates.KeyshotFound, "",
                prj.SendProgressDetail);
            // A GTHasNoValidLicenseException from here ends the start silently and skips the
            // success log; any other exception reaches the caller.
            OnDo(startBehavior, prj.StarterLicenseContext);
            Logger.Info("KeyShot started");
        }
        catch (GTHasNoValidLicenseException)
        {
            //Ignored
        }
    }
}
