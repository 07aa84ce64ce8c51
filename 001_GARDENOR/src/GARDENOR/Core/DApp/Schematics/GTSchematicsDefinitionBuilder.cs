/*
 * Builds at most one Creo Schematics definition from the local machine registry. ReadRegistry
 * picks a layout. When the 64-bit key opens, NewStrategy reads the last version subkey under it.
 * Otherwise OldStrategy reads the key under WOW6432Node, which nests one level deeper. Both copy
 * the install dir, release and shipcode into the definition. Any exception, such as a version key
 * that cannot be opened, is caught in ReadRegistry and leaves the list empty.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using Shared.DApp.Generic;
using Shared.Util;

namespace GARDENOR.Core.DApp.Schematics
{
    internal class GTSchematicsDefinitionBuilder : IGTDefinitionBuilder
    {
        /// <summary>
        /// These are the value names read from the chosen version key.
        /// </summary>
        private const string InstallDir = "InstallDir";
        private const string Key = @"SOFTWARE\WOW6432Node\PTC\PTC Creo Schematics";
        private const string Key64 = @"SOFTWARE\PTC\PTC Creo Schematics";
        private const string Release = "Release";
        private const string Shipcode = "Shipcode";

        public List<IGTAppDefinition> Create()
        {
            return ReadRegistry();
        }

        private static void NewStrategy(List<IGTAppDefinition> list)
        {
            var reader = GTRegistryReaderUtil.ReadLocalMachine(Key64);
            if (reader == null) return;
            var subKeyNames = reader.GetSubKeyNames();
            if (subKeyNames.Length == 0) return;
            // Last takes the final name in the order GetSubKeyNames returns it, and only that
            // version is read.
            var version = subKeyNames.Last();
            // A null result here makes GetValue throw, and ReadRegistry's catch then returns an
            // empty list.
            var registryKey = GTRegistryReaderUtil.ReadLocalMachine(@"SOFTWARE\PTC\PTC Creo Schematics\" + version);
            var schematicsAppDefinition = new GTSchematicsAppDefinition();
            var installDirObj = registryKey.GetValue(InstallDir);
            var releaseObj = registryKey.GetValue(Release);
            // Without a Shipcode value the release stands in, which GetComparableVersion parses.
            var shipcodeObj = registryKey.GetValue(Shipcode) ?? releaseObj;
            // A definition is added only when the install dir and release exist; otherwise the
            // list stays empty.
            if (installDirObj == null || releaseObj == null || shipcodeObj == null) return;
            schematicsAppDefinition.InstallPath = installDirObj.ToString();
            schematicsAppDefinition.Shipcode = shipcodeObj.ToString();
            schematicsAppDefinition.SchematicsRelease = releaseObj.ToString();
            list.Add(schematicsAppDefinition);
        }

        private static void OldStrategy(ICollection<IGTAppDefinition> list)
        {
            var reader = GTRegistryReaderUtil.ReadLocalMachine(Key);
            if (reader == null) return;
            var subKeyNames = reader.GetSubKeyNames();
            if (subKeyNames.Length == 0) return;
            var version = subKeyNames.Last();
            // In this layout the version key holds one more subkey level, and the last of those
            // subkeys carries the values.
            var subNames = GTRegistryReaderUtil.ReadLocalMachine(@"SOFTWARE\WOW6432Node\PTC\PTC Creo Schematics\" + version).GetSubKeyNames();
            if (subNames.Length == 0) return;
            var registryKey = GTRegistryReaderUtil.ReadLocalMachine(@"SOFTWARE\WOW6432Node\PTC\PTC Creo Schematics\" + version + @"\" + subNames.Last());
            var schematicsAppDefinition = new GTSchematicsAppDefinition();
            var installDirObj = registryKey.GetValue(InstallDir);
            var releaseObj = registryKey.GetValue(Release);
            var shipcodeObj = registryKey.GetValue(Shipcode);
            // Unlike the 64-bit layout, a missing Shipcode is not replaced by the release here, so
            // the definition is dropped.
            if (installDirObj == null || releaseObj == null || shipcodeObj == null) return;
            schematicsAppDefinition.InstallPath = installDirObj.ToString();
            schematicsAppDefinition.Shipcode = shipcodeObj.ToString();
            schematicsAppDefinition.SchematicsRelease = releaseObj.ToString();
            list.Add(schematicsAppDefinition);
        }

        private static List<IGTAppDefinition> ReadRegistry()
        {
            var result = new List<IGTAppDefinition>();
            try
            {
                var reader = GTRegistryReaderUtil.ReadLocalMachine(Key64);
                // The presence of the 64-bit key alone selects the layout, so when it exists the
                // WOW6432Node key is never read.
                if (reader == null) OldStrategy(result);
                else NewStrategy(result);
            }
            catch
            {
                // ignored
            }
            return result;
        }
    }
}
