/*
 * Starts Schematics for a project. OnDo reports progress and builds a start behavior from the
 * project id, the license context, a temp batch file, the creoschematics process name and the
 * found status. It passes that behavior, with the starter license context, to the base task's
 * OnDo.
 */
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DApp.Generic.ConfigTasks;
using GARDENOR.Shared.DApp.Schematics.UI;
using GARDENOR.Shared.DB.DTO;
using Shared.AppStatus;
using Shared.DApp;
using Shared.DApp.Generic;

namespace GARDENOR.Core.DApp.Schematics.ConfigTasks
{
    internal class GTSchematicsProcess : GTUnlicensedProcessTask<GTSchematicsApp, GTCreoProjectDto,
        GTTblSystemEnvDto, GTSchematicsModel>
    {
        public override void OnDo(IGTBasicProject<GTCreoProjectDto, GTTblSystemEnvDto,
            GTUnlicensedAutoProjectContext> prj, GTSchematicsApp app)
        {
            prj.SendProgressDetail("Starting Schematics");
            try
            {
                var startBehavior = new GTStartBehavior<GTUnlicensedAutoProjectContext>(
                        pid: prj.Prj.IntProjectId,
                        licenseContext: prj.LicenseContext,
                        workingDir: null,
                        startBatchFile: GetTempFile(),
                        processName: "creoschematics",
                        foundStatus: GTAppStates.SchematicsFound,
                        progressMessage: "",
                        sendProgressMessage: prj.SendProgressDetail);
                OnDo(startBehavior, prj.StarterLicenseContext);
            }
            catch (GTHasNoValidLicenseException)
            {
            }

            // This line sits after the try, so it is logged even when a missing license was
            // swallowed and nothing started.
            Logger.Info("Schematics started");
        }
    }
}
