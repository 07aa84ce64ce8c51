/*
 * Builds at most one MathCad definition from the local machine registry. It lists the subkeys of
 * the MathCad Prime key, opens the first one and uses its InstallPath value. A missing key, a
 * missing subkey or any exception leaves the list empty.
 */
using System.Collections.Generic;
using Shared.DApp.Generic;
using Shared.Util;

namespace GARDENOR.Core.DApp.MathCad
{
    internal class GTMathCadDefinitionBuilder : IGTDefinitionBuilder
    {
        private const string InstallPath = "InstallPath";
        private const string Key = @"SOFTWARE\PTC\Mathcad Prime";

        public List<IGTAppDefinition> Create()
        {
            return ReadRegistry();
        }

        private static List<IGTAppDefinition> ReadRegistry()
        {
            var result = new List<IGTAppDefinition>();
            try
            {
                var subK = GTRegistryReaderUtil.ReadLocalMachine(Key)?.GetSubKeyNames();
                if (subK == null || subK.Length == 0) return result;
                var mathCadAppDefinition = new GTMathCadAppDefinition();
                // Only subK[0] is read, so when several subkeys exist the first name returned
                // wins.
                var key = GTRegistryReaderUtil.ReadLocalMachine(Key + @"\" + subK[0]);
                if (key == null) return result;
                // A missing InstallPath value makes ToString throw before Add, so nothing is
                // returned.
                mathCadAppDefinition.InstallPath = key.GetValue(InstallPath).ToString();
                result.Add(mathCadAppDefinition);
            }
            catch
            {
                // ignored
            }
            return result;
        }
    }
}
