/*
 * Adapts a GeomagicDesignX definition to the generic app base. The executable path and directory
 * come straight from the definition. Each lifecycle hook passes the project and this app to the
 * Process task, which does the actual work, so the class adds no state beyond what it inherits.
 */
using GARDENOR.Core.DApp.GeomagicDesignX.ConfigTasks;
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DApp.Generic.App;
using GARDENOR.Shared.DApp.GeomagicDesignX.UI;
using GARDENOR.Shared.DB.DTO;
using Shared.DApp.Generic;

namespace GARDENOR.Core.DApp.GeomagicDesignX
{
    internal class GTGeomagicDesignXApp : GTAbstractDApp<GTGeomagicDesignXApp, GTGeomagicDesignXAppDefinition, GTGeomagicDesignXProcess,
        GTCreoProjectDto, GTTblSystemEnvDto, GTGeomagicDesignXViewModel, GTUnlicensedAutoProjectContext, GTAutoProjectActivatorContext>
    {
        public GTGeomagicDesignXApp(GTGeomagicDesignXAppDefinition appDefinition) : base(appDefinition)
        {
        }

        /// <summary>
        /// Both paths derive from the definition's InstallPath, so they are only as valid as the
        /// registry value it was filled from.
        /// </summary>
        public override string GetExecutionDir()
        {
            return AppDefinition.GetExecutionDir();
        }

        public override string GetExecutionFile()
        {
            return AppDefinition.GetExecFile();
        }

        public override void OnAfterStart(IGTProject<GTCreoProjectDto, GTTblSystemEnvDto, GTGeomagicDesignXViewModel,
            GTUnlicensedAutoProjectContext, GTAutoProjectActivatorContext> prj)
        {
            Process.OnAfterDo(prj, this);
        }

        /// <summary>
        /// The start hooks map onto the Process's Do hooks: OnBeforeStart to OnBeforeDo, OnStart to
        /// OnDo and OnAfterStart to OnAfterDo.
        /// </summary>
        public override void OnBeforeStart(IGTProject<GTCreoProjectDto, GTTblSystemEnvDto, GTGeomagicDesignXViewModel,
            GTUnlicensedAutoProjectContext, GTAutoProjectActivatorContext> prj)
        {
            Process.OnBeforeDo(prj, this);
        }

        public override void OnStart(IGTProject<GTCreoProjectDto, GTTblSystemEnvDto, GTGeomagicDesignXViewModel, GTUnlicensedAutoProjectContext,
            GTAutoProjectActivatorContext> prj)
        {
            Process.OnDo(prj, this);
        }

        public override void OnValidate(IGTProject<GTCreoProjectDto, GTTblSystemEnvDto, GTGeomagicDesignXViewModel,
            GTUnlicensedAutoProjectContext, GTAutoProjectActivatorContext> prj)
        {
            Process.OnValidate(prj, this);
        }
    }
}
