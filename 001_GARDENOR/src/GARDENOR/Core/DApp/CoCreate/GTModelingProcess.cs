/*
 * Launches the modeling program for a project. OnDo posts a progress detail, then calls the base
 * OnDo with a start behaviour holding the project id, the license context, a temp file, the
 * "SolidDesigner" process name and the modeling-found state. It then logs the start.
 */
using GARDENOR.Shared.DApp.Creo.UI;
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DApp.Generic.ConfigTasks;
using GARDENOR.Shared.DB.DTO;
using Shared.AppStatus;
using Shared.DApp;
using Shared.DApp.Generic;

namespace GARDENOR.Core.DApp.CoCreate
{
    public class GTModelingProcess : GTUnlicensedProcessTask<GTModelingApp, GTCreoProjectDto, GTTblSystemEnvDto,
        GTModelingViewModel>
    {
        public override void OnDo(IGTBasicProject<GTCreoProjectDto, GTTblSystemEnvDto, GTUnlicensedAutoProjectContext> prj, GTModelingApp app)
        {
            prj.SendProgressDetail("Starting CoCreate Modeling");
            try
            {
                OnDo(new GTStartBehavior<GTUnlicensedAutoProjectContext>(prj.Prj.IntProjectId, prj.LicenseContext, null, GetTempFile(),
                    "SolidDesigner", GTAppStates.ModelingFound, "", prj.SendProgressDetail, false, 50000, 1),
                    prj.StarterLicenseContext, true);
            }
            catch (GTHasNoValidLicenseException)
            {
            }

            // Also runs when the missing-license exception was caught and ignored above.
            Logger.Info("CoCreate Modeling started");
        }

    }
}
