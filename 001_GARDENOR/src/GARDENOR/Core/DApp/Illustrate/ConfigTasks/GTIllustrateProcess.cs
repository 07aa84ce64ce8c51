/*
 * Starts Illustrate for an auto project. It reports progress, builds a start behavior from the
 * project's id and license context, a temp file, the process name and the found-state shown, and
 * runs it through the base task with the starter license context.
 */
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DApp.Generic.ConfigTasks;
using GARDENOR.Shared.DApp.Illustrate.UI;
using GARDENOR.Shared.DB.DTO;
using Shared.AppStatus;
using Shared.DApp;
using Shared.DApp.Generic;

namespace GARDENOR.Core.DApp.Illustrate.ConfigTasks
{
    internal class GTIllustrateProcess : GTUnlicensedProcessTask<GTIllustrateApp, GTCreoProjectDto, GTTblSystemEnvDto, GTIllustrateViewModel>
    {
        public override void OnDo(IGTBasicProject<GTCreoProjectDto, GTTblSystemEnvDto, GTUnlicensedAutoProjectContext> prj, GTIllustrateApp app)
        {
            prj.SendProgressDetail("Starting Illustrate");

            try
            {
                GTStartBehavior<GTUnlicensedAutoProjectContext> sb = new GTStartBehavior<GTUnlicensedAutoProjectContext>(prj.Prj.IntProjectId, prj.LicenseContext, null, GetTempFile(), "illustrate", GTAppStates.IllustrateFound, "", prj.SendProgressDetail);

                OnDo(sb, prj.StarterLicenseContext, true);

                // This line is skipped when the start throws GTHasNoValidLicenseException, which
                // is swallowed.
                Logger.Info("Illustrate started");
            }
            catch (GTHasNoValidLicenseException)
            {
            }
        }
    }
}
