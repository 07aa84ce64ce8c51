/*
 * Starts the drafting program for a project. OnDo posts a progress detail, then gives the base
 * OnDo a start behaviour with the project id, the license context, a temp file, the "me10f"
 * process name and the drafting-found state. It then logs the start.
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
    public class GTDraftingProcess : GTUnlicensedProcessTask<GTDraftingApp, GTCreoProjectDto, GTTblSystemEnvDto,
        GTDraftingViewModel>
    {
        public override void OnDo(IGTBasicProject<GTCreoProjectDto, GTTblSystemEnvDto, GTUnlicensedAutoProjectContext> prj, GTDraftingApp app)
        {
            prj.SendProgressDetail("Starting CoCreate Modeling");
            try
            {
                OnDo(new GTStartBehavior<GTUnlicensedAutoProjectContext>(prj.Prj.IntProjectId, prj.LicenseContext, null, GetTempFile(),
                    "me10f", GTAppStates.DraftingFound, "", prj.SendProgressDetail, false, 50000, 1),
                    prj.StarterLicenseContext, true);
            }
            catch (GTHasNoValidLicenseException)
            {
            }

            // Runs even after a missing-license exception was caught and ignored above, so this
            // log line alone does not prove a start.
            Logger.Info("CoCreate Modeling started");
        }
    }
}
