using System;
using System.IO;
using System.Linq;

using Shared;
using Shared.Util;

namespace GARDENOR.Shared.Util
{
    public static class GTEnvironmentUtil
    {
        /// <summary>
        /// Publishes the current unit to the process environment as GARDENOR_UNIT_NAME, GARDENOR_UNIT_DIR and
        /// GARDENOR_UNIT_DIR_NAME, each taken from the last entry of the current units and unit folders.
        /// </summary>
        public static void SetUnitEnvironmentVariables()
        {
            if (GTGlobals.UseUnits())
            {
                Environment.SetEnvironmentVariable("GARDENOR_UNIT_NAME", GTGlobals.CurrentUnits.Last()?.Unit?.TxtUnitName ?? string.Empty);
                Environment.SetEnvironmentVariable("GARDENOR_UNIT_DIR", GTAppUtil.GetCurrentUnitFolders().Last());
                Environment.SetEnvironmentVariable("GARDENOR_UNIT_DIR_NAME", Path.GetFileName(GTAppUtil.GetCurrentUnitFolders().Last()));
            }
            else
            {
                // An empty value removes the variable from this process, so processes started
                // afterwards see no unit from an earlier selection.
                Environment.SetEnvironmentVariable("GARDENOR_UNIT_NAME", string.Empty);
                Environment.SetEnvironmentVariable("GARDENOR_UNIT_DIR", string.Empty);
                Environment.SetEnvironmentVariable("GARDENOR_UNIT_DIR_NAME", string.Empty);
            }
        }
    }
}
