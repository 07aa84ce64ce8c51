/*
 * Stores the settings as a binary file: an Int32 entry count followed by that many pairs of
 * length-prefixed strings from BinaryWriter. Read loads the file when both its folder and the file
 * exist. Otherwise it sets lang to the current UI culture and theme to LightTheme, and a failure
 * while reading gives the same two defaults. GetConfigFile works out the path on each call, so
 * Read, Write and the shutdown save all use one location. WriteFile logs failures at debug level
 * and then goes on.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using NLog;
using Shared.Extensions;
using Shared.Messages;
using Shared.Util;

namespace Shared.Config
{
    /// <summary>
    /// Per-user launcher settings. The file is gardenor.config under the stage-specific user app
    /// folder, in a "Configurator" subfolder when started with gardenor:admin, otherwise in
    /// "Starter".
    /// </summary>
    public class GTConfig : GTAbstractConfig
    {
        private const string GardenorConfig = "gardenor.config";

        protected override void Read()
        {
            try
            {
                GetConfigFile(out var configPath, out var file);
                // flag is true when either the folder or the file is missing; in that case only
                // the two defaults are set.
                bool flag = !GTFileUtil.DirectoryExists(configPath) || !File.Exists(file);
                if (flag)
                {
                    this.Config["lang"] = CultureInfo.CurrentUICulture.Name;
                    this.Config["theme"] = "LightTheme";
                }
                else
                {
                    // Clearing first leaves only the file's entries. A key repeated in the file
                    // keeps its last value.
                    this.Config.Clear();
                    using (FileStream input = File.OpenRead(file))
                    {
                        using (BinaryReader binaryReader = new BinaryReader(input))
                        {
                            // If the file ends before count pairs are read, ReadString throws. The
                            // catch then sets lang and theme and keeps the pairs already read.
                            int num = binaryReader.ReadInt32();
                            for (int index = 0; index < num; ++index)
                            {
                                string key = binaryReader.ReadString();
                                string str = binaryReader.ReadString();
                                this.Config[key] = str;
                            }
                        }
                    }

                    // A command-line language overrides the stored one, but only after a file was
                    // read. gardenor:CL wins over gardenor:lang. "de" and "fr" are matched
                    // ignoring case; any other value gives "en-EN".
                    if (GTAbstractGlobals.CmdArgs.ContainsKey("gardenor:lang") || GTAbstractGlobals.CmdArgs.ContainsKey("gardenor:CL"))
                    {
                        // When gardenor:CL's value is empty, the gardenor:lang value is used.
                        // Example: gardenor:lang=DE with no gardenor:CL gives de-DE, and
                        // gardenor:CL=it gives en-EN.
                        string cmd = GTAbstractGlobals.CmdArgs.GetCmdArg("gardenor:CL").IsEmpty()
                            ? GTAbstractGlobals.CmdArgs.GetCmdArg("gardenor:lang")
                            : GTAbstractGlobals.CmdArgs.GetCmdArg("gardenor:CL");
                        if (string.Equals("de", cmd, StringComparison.OrdinalIgnoreCase))
                            this.Config["lang"] = "de-DE";
                        else if (string.Equals("fr", cmd, StringComparison.OrdinalIgnoreCase))
                            this.Config["lang"] = "fr-FR";
                        else
                            this.Config["lang"] = "en-EN";
                    }
                }
            }
            catch
            {
                this.Config["lang"] = CultureInfo.CurrentUICulture.Name;
                this.Config["theme"] = "LightTheme";
            }
        }

        /// <summary>
        /// The shutdown save writes the current dictionary again through the same path that Set and
        /// Remove use.
        /// </summary>
        protected override void SaveAtEnd(GTPreShutdownMessage obj) => this.Write();

        protected override void Write()
        {
            GetConfigFile(out var configPath, out var file);
            this.WriteFile(configPath, file);
        }

        private static void GetConfigFile(out string configPath, out string file)
        {
            configPath = GARDENOR.Shared.Util.GTStageUtil.GetUserAppFolderWithStage();
            GTCmdArgHandler cmdArgs = GTAbstractGlobals.CmdArgs;
            // Only the presence of gardenor:admin matters, not its value.
            file = Path.Combine(configPath, cmdArgs.ContainsKey("gardenor:admin") ? "Configurator" : "Starter", "gardenor.config");
        }

        private void WriteFile(string configPath, string file)
        {
            try
            {
                // path2 rebuilds the subfolder from GetConfigFile so the folder can be created
                // before the file is opened.
                string path2 = Path.Combine(configPath,
                    GTAbstractGlobals.CmdArgs.ContainsKey("gardenor:admin") ? "Configurator" : "Starter");
                if (!GTFileUtil.DirectoryExists(path2))
                    Directory.CreateDirectory(path2);
                using (FileStream output = File.OpenWrite(file))
                {
                    using (BinaryWriter binaryWriter = new BinaryWriter(output))
                    {
                        // The count is written first, then each pair in dictionary order. This is
                        // the layout Read expects.
                        binaryWriter.Write(this.Config.Count);
                        foreach (KeyValuePair<string, string> keyValuePair in this.Config)
                        {
                            binaryWriter.Write(keyValuePair.Key);
                            binaryWriter.Write(keyValuePair.Value);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors inside WriteFile end here, so Set and Remove get no sign that a write
                // failed.
                GTAbstractConfig.Logger.Debug(ex);
            }
        }
    }
}
