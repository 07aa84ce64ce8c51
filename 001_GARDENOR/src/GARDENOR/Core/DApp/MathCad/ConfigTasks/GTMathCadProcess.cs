/*
 * Starts MathCad for a project. OnDo reports progress and bundles the project id, the license
 * context, a temp batch file, the process name to look for and its found status into a start
 * behavior. It then hands that behavior, with the starter license context, to the base task's
 * OnDo.
 */
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DApp.Generic.ConfigTasks;
using GARDENOR.Shared.DApp.MathCad.UI;
using GARDENOR.Shared.DB.DTO;
using Shared.AppStatus;
using Shared.DApp;
using Shared.DApp.Generic;

namespace GARDENOR.Core.DApp.MathCad.ConfigTasks
{
    internal class GTMathCadProcess : GTUnlicensedProcessTask<GTMathCadApp, GTCreoProjectDto,
        GTTblSystemEnvDto, GTMathCadModel>
    {
        public override void OnDo(IGTBasicProject<GTCreoProjectDto, GTTblSystemEnvDto,
            GTUnlicensedAutoProjectContext> prj, GTMathCadApp app)
        {
            prj.SendProgressDetail("Starting MathCad");
            try
            {
                var startBehavior = new GTStartBehavior<GTUnlicensedAutoProjectContext>(
                        prj.Prj.IntProjectId, 
                        prj.LicenseContext, 
                        null,  
                        GetTempFile(), 
                        "MathcadPrime", 
                        GTAppStates.MathcadFound, 
                        "",
                        prj.SendProgressDetail);
                OnDo(startBehavior, prj.StarterLicenseContext);
                // Reached only when the start did not throw; a missing license is swallowed by the
                // catch without this log line.
                Logger.Info("MathCad started");
            }
            catch (GTHasNoValidLicenseException)
            {
            }
        }
    }
}
