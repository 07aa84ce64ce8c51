using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using Shared.DApp.Generic;
using Shared.Util;

namespace GARDENOR.Core.DApp.KeyVR;

/// <summary>
/// Builds the KeyVR definition from the 32-bit view of HKLM, keeping only the highest numbered
/// release.
/// </summary>
internal class GTKeyVrDefinitionBuilder : IGTDefinitionBuilder
{
    //Folders and stuff
    private const string BinFolder = "BinFolder";

    //Configuration keys

    private const string BinName = "BinName";
    private const string InstallDir = "InstallDir";
    private const string Key = @"Software\Luxion";
    private const string ResourceFolder = "ResourceFolder";
    private const string Resources = "Resources";

    public List<IGTAppDefinition> Create()
    {
        // Returns an empty list rather than throwing when nothing usable is found.
        return ReadRegistry();
    }

    /// <summary>
    ///     Finds the provisioned key in the configuration file and then tries to fetch the installation directory and executable
    /// </summary>
    private static List<IGTAppDefinition> ReadRegistry()
    {
        var appDefinitions = new List<IGTAppDefinition>();

        try
        {
            // List all keyvr installed in the system
            var installedReleases = GTRegistryReaderUtil.Read32BitHiveLocalMachine(Key)?.GetSubKeyNames()
                .Where(x => x.StartsWith("KeyVR", StringComparison.OrdinalIgnoreCase)).ToArray();
            // Returns an empty list when the Luxion key or any KeyVR subkey is missing.
            if (installedReleases is null || installedReleases.Length == 0) return appDefinitions;

            // Get the highest version installed
            var keyVrDefinition = new GTGenericKeyVrAppDefinition();
            // If no subkey name parses as a number, this stays 0 and the lookup below uses "KeyVR
            // 0".
            var highestVersion = 0;
            foreach (var installedRelease in installedReleases)
                try
                {
                    // "KeyVR" is five characters, so "KeyVR 11" gives " 11", which trims to 11.
                    // Names that do not parse are skipped by the empty catch.
                    var version = int.Parse(installedRelease.Substring(5).Trim());
                    if (version > highestVersion) highestVersion = version;
                }
                catch
                {
                }

            // The name is rebuilt with a single space, so it only matches subkeys written as
            // "KeyVR <number>".
            var subKeyName = $@"KeyVR {highestVersion}";
            // The integer is stored as text. The definition's release and version both read it
            // back.
            keyVrDefinition.CurrentVersion = highestVersion.ToString();

            // Set the key acording to the version to get the keyvr parameters
            var keyVrTree = GTRegistryReaderUtil.Read32BitHiveLocalMachine(Key + "\\" + subKeyName);
            // Returns an empty list if the release subkey cannot be opened.
            if (keyVrTree is null) return appDefinitions;
            keyVrDefinition.BinFolder = keyVrTree.GetValue(BinFolder)?.ToString();
            keyVrDefinition.BinName = keyVrTree.GetValue(BinName)?.ToString();
            keyVrDefinition.InstallDir = keyVrTree.GetValue(InstallDir)?.ToString();
            keyVrDefinition.ResourceFolder = keyVrTree.GetValue(ResourceFolder)?.ToString();
            keyVrDefinition.Resources = keyVrTree.GetValue(Resources)?.ToString();


            // Validate if there's enough data to be valid
            if (keyVrDefinition.BinFolder is null
                || keyVrDefinition.BinName is null
                || keyVrDefinition.InstallDir is null
                || keyVrDefinition.ResourceFolder is null
                || keyVrDefinition.Resources is null) return appDefinitions;

            // At most one KeyVR definition is ever added.
            appDefinitions.Add(keyVrDefinition);
        }
        catch
        {
            // ignored
        }

        return appDefinitions;
    }
}
