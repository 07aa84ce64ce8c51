/*
 * Detects a Creo Illustrate installation in the local-machine registry and turns it into at most
 * one app definition. Create returns whatever ReadRegistry finds. A missing key, a missing
 * executable, install path or version value, or any exception gives an empty list instead of an
 * error.
 */
using System.Collections.Generic;
using Microsoft.Win32;
using Shared.DApp.Generic;
using Shared.Util;

namespace GARDENOR.Core.DApp.Illustrate;

internal class GTIllustrateDefinitionBuilder : IGTDefinitionBuilder
{
    //Configuration keys
    private const string Executable = "Executable";
    private const string InstallPath = "InstallationPath";
    /// <summary>
    /// Only the local-machine hive is read; no current-user lookup is made for Illustrate.
    /// </summary>
    private const string Key = @"SOFTWARE\PTC\Creo Illustrate";
    private const string Version = "Version";

    public List<IGTAppDefinition> Create()
    {
        return ReadRegistry();
    }

    /// <summary>
    ///     Finds the provisioned key in the configuration file and then tries to fetch the installation directory and
    ///     executable
    /// </summary>
    public static List<IGTAppDefinition> ReadRegistry()
    {
        var appDefinitions = new List<IGTAppDefinition>();

        try
        {
            // LM for illustrate
            var autoVariables =
                GTRegistryReaderUtil.ReadLocalMachine(Key);
            if (autoVariables is null) return appDefinitions;

            var illustrateDefinition = new GTIllustrateAppDefinition();
            var executable = autoVariables.GetValue(Executable);
            var dir = autoVariables.GetValue(InstallPath);
            var version = autoVariables.GetValue(Version);

            // All three values are required; if any is absent, the partly built definition is
            // dropped and the list stays empty.
            if (executable is null || dir is null || version is null) return appDefinitions;

            illustrateDefinition.InstallPath = dir.ToString();
            illustrateDefinition.Executable = executable.ToString();
            illustrateDefinition.IllustrateVersion = version.ToString();

            appDefinitions.Add(illustrateDefinition);
        }
        catch
        {
            // ignored
        }

        return appDefinitions;
    }
}
