/*
 * Binds the generic task base to the Creo app, project, environment, view-model, license and
 * context types used by the Creo config tasks.
 */
using GARDENOR.Shared.DApp.Creo;
using GARDENOR.Shared.DApp.Creo.UI;
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DB.DTO;

namespace GARDENOR.Core.DApp.Creo.ConfigTasks
{
    internal abstract class
        GTGenericCreoTask : GTGenericTask<GTCreoApp, GTCreoProjectDto, GTTblSystemEnvDto, GTCreoInfoViewModel,
            GTCreoLicenseContext, GTAlwaysActiveContext>
    {
    }
}
