/*
 * Starts GeomagicDesignX for an auto project. It reports progress, builds a start behavior from
 * the project's id and license context, a temp file, the process name and the found-state shown,
 * and runs it through the base task with the starter license context.
 */
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DApp.Generic.ConfigTasks;
using GARDENOR.Shared.DApp.GeomagicDesignX.UI;
using GARDENOR.Shared.DB.DTO;
using Shared.AppStatus;
using Shared.DApp;
using Shared.DApp.Generic;

namespace GARDENOR.Core.DApp.GeomagicDesignX.ConfigTasks
{
    internal class GTGeomagicDesignXProcess : GTUnlicensedProcessTask<GTGeomagicDesignXApp, GTCreoProjectDto, GTTblSystemEnvDto, GTGeomagicDesignXViewModel>
    {
        public override void OnDo(IGTBasicProject<GTCreoProjectDto, GTTblSystemEnvDto, GTUnlicensedAutoProjectContext> prj, GTGeomagicDesignXApp app)
        {
            prj.SendProgressDetail("Starting GeomagicDesignX");

            try
            {
                GTStartBehavior<GTUnlicensedAutoProjectContext> sb = new GTStartBehavior<GTUnlicensedAutoProjectContext>(prj.Prj.IntProjectId, prj.LicenseContext, null, GetTempFile(), "RapidformMain", GTAppStates.GeomoagicFound, "", prj.SendProgressDetail);

                OnDo(sb, prj.StarterLicenseContext, true);

                // This line is reached only when the start did not throw. A
                // GTHasNoValidLicenseException is swallowed and skips it.
                Logger.Info("GeomagicDesignX started");
            }
            catch (GTHasNoValidLicenseException)
            {
            }
        }
    }
}
