using System.Collections.Generic;
using Microsoft.Win32;
using Shared.DApp;
using Shared.DApp.Generic;
using Shared.Enums;
using Shared.Util;

namespace GARDENOR.Core.DApp.KeyShot;

/// <summary>
///     This is the first pass to reading the registry.
///     The definitions will get merged with the ones defined in
///     /GARDENOR.Config/Software.cfg to possibly overwrite or add new ones.
///     The final list of definitions will be populated into GTAppDefinitionRegistry
/// </summary>
internal class GTKeyShotDefinitionBuilder : IGTDefinitionBuilder
{
    //=======Folder=======
    private const string BinFolder = "BinFolder";
    private const string BinName = "BinName";

    //Configuration keys
    private const string CurrentVersion = "CurrentVersion";
    private const string Key = @"Software\Luxion";
    private const string KeyShotVersion = "KeyShotVersion";
    private const string LiveLinkMaxPort = "LiveLinkMaxPort";
    private const string LiveLinkPort = "LiveLinkPort";
    private const string ResourceFolder = "ResourceFolder";
    private const string Resources = "Resources";

    public List<IGTAppDefinition> Create()
    {
        return ReadRegistry();
    }

    /// <summary>
    ///     Finds the provisioned key in the configuration file and then tries to fetch the installation directory and
    ///     executable
    /// </summary>
    private static List<IGTAppDefinition> ReadRegistry()
    {
        var appDefinitions = new List<IGTAppDefinition>();

        // Any registry or conversion exception is swallowed, and the list may still be empty.
        try
        {

            // Get version of keyshot, try user then fallback localmachine
            var keyshotVersion =
                GTRegistryReaderUtil.ReadCurrentUser(Key)?.GetValue(KeyShotVersion)?.ToString() ??
                GTRegistryReaderUtil.ReadLocalMachine(Key)?.GetValue(KeyShotVersion)?.ToString();
            // Nothing is built when the version value is missing.
            if (keyshotVersion is null) return appDefinitions;

            var keyShotAppDefinition = new GTGenericKeyShotAppDefinition();
            //A path of Software\Luxion\KeyShot4.0\Configuration exists. Same data though.
            var autoVariables =
                GTRegistryReaderUtil.ReadCurrentUser(Key + "\\" + keyshotVersion) ?? // TRY US
                GTRegistryReaderUtil.ReadLocalMachine(Key + "\\" + keyshotVersion); // FALLBACK LM
            if (autoVariables is null) return appDefinitions;

            //Installpath into BinFolder-Executable=BinName Path= BinFolder/BinName
            keyShotAppDefinition.BinFolder = autoVariables.GetValue(BinFolder)?.ToString();
            keyShotAppDefinition.BinName = autoVariables.GetValue(BinName)?.ToString();
            keyShotAppDefinition.CurrentVersion = autoVariables.GetValue(CurrentVersion)?.ToString();
            keyShotAppDefinition.LiveLinkMaxPort = autoVariables.GetValue(LiveLinkMaxPort)?.ToString();
            keyShotAppDefinition.LiveLinkPort = autoVariables.GetValue(LiveLinkPort)?.ToString();
            keyShotAppDefinition.ResourceFolder = autoVariables.GetValue(ResourceFolder)?.ToString();
            keyShotAppDefinition.Resources = autoVariables.GetValue(Resources)?.ToString();

            // Only these three values are required. The LiveLink and resource values may stay
            // null.
            if (keyShotAppDefinition.BinFolder is null
                || keyShotAppDefinition.BinName is null
                || keyShotAppDefinition.CurrentVersion is null) return appDefinitions;

            // At most one KeyShot definition is added per pass.
            appDefinitions.Add(keyShotAppDefinition);
        }
        catch
        {
            // ignored
        }

        return appDefinitions;
    }
}
