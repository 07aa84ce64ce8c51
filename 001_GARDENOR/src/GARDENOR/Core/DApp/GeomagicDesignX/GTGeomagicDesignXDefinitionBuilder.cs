/*
 * Builds at most one GeomagicDesignX definition from the local-machine registry. It takes the last
 * subkey name under the product key, opens that subkey, and copies its version and install path
 * into a definition. A missing key, subkey or value, or any exception, yields an empty list.
 */
using GARDENOR.Shared.DApp.Generic;
using Shared.DApp.Generic;
using Shared.DApp.Generic.Interfaces;
using Shared.Util;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace GARDENOR.Core.DApp.GeomagicDesignX
{
    internal class GTGeomagicDesignXDefinitionBuilder : IGTDefinitionBuilder
    {
        private const string DisplayVersion = "DisplayVersion";
        private const string InstallPath = "InstallPath";
        private const string Key = @"SOFTWARE\3D Systems\Geomagic Design X";

        public List<IGTAppDefinition> Create()
        {
            return ReadRegistry();
        }

        private static List<IGTAppDefinition> ReadRegistry()
        {
            List<IGTAppDefinition> apps = new List<IGTAppDefinition>();

            try
            {
                RegistryKey key = GTRegistryReaderUtil.ReadLocalMachine(Key);
                string[] subKeys = key?.GetSubKeyNames();

                if (subKeys == null || subKeys.Length == 0) return apps;

                // This is the last name in the order GetSubKeyNames returns; nothing here sorts
                // the names.
                string lastSubKey = subKeys.Last();
                RegistryKey regKey = GTRegistryReaderUtil.ReadLocalMachine($@"{Key}\{lastSubKey}");

                if (lastSubKey == null) return apps;

                GTGeomagicDesignXAppDefinition app = new GTGeomagicDesignXAppDefinition();
                // If the subkey could not be opened, regKey is null and this call throws, and the
                // catch then returns the empty list.
                object version = regKey.GetValue(DisplayVersion);
                object installPath = regKey.GetValue(InstallPath);
                // Both values are required; without either one, no definition is added.
                if (version == null || installPath == null) return apps;

                app.InstallPath = installPath.ToString();
                app.GeomagicDesignXVersion = version.ToString();

                apps.Add(app);
            }
            catch
            {
                // ignored
            }

            return apps;
        }
    }
}
