/*
 * Parses the command line into a key-value dictionary of options and turns selected options into
 * process settings: app data folder, user home, network timeout and temp folder.
 * CreateCommandLineArgs must run first, since it fills both the dictionary and OriginalArgs, which
 * the other methods read. CommandArgsToString and CommandArgsToRegString rebuild an argument
 * string from the dictionary, while FilteredArgsAsString passes selected raw arguments on to a
 * launched app.
 */
using NLog;
using Shared.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;

namespace Shared;

/// <summary>
/// Because the class derives from Dictionary, it needs the protected serialization constructor
/// below to be deserialized under [Serializable].
/// </summary>
[Serializable]
public class GTCmdArgHandler : Dictionary<string, string>
{
    /// <summary>
    /// Holds the raw arguments without the first element, which CreateCommandLineArgs skips; it
    /// stays null until that method runs.
    /// </summary>
    public string[] OriginalArgs { get; private set; }
    protected GTCmdArgHandler(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }

    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    public GTCmdArgHandler()
    {
    }

    public string CommandArgsToRegString()
    {
        // The working dir is left out and a delay of 1500 is set. Backslashes are then collapsed
        // from pairs to singles and afterwards all doubled: a value C:\x\ becomes C:\x\\ in
        // CommandArgsToString, then C:\x\, then C:\\x\\.
        var cmdArgsStr = CommandArgsToString(true, delay: 1500).Replace("\\\\", "\\").Replace("\\", "\\\\");

        // Minimized start and no project autostart are added as true unless the caller already set
        // them.
        if (!ContainsKey("gardenor:minimized"))
            cmdArgsStr += " -gardenor:minimized=\"true\"";
        if (!ContainsKey("gardenor:noProjectAutostart"))
            cmdArgsStr += " -gardenor:noProjectAutostart=\"true\"";
        return cmdArgsStr;
    }

    public string CommandArgsToString(bool ignoreWorkingDir = false, int delay = -1)
    {
        var cmdArgsStrBuilder = new StringBuilder();
        // A given delay is written first, and any existing restartDelay entry is skipped below so
        // the key appears only once.
        if (delay != -1)
            cmdArgsStrBuilder.Append($"-{"gardenor:restartDelay"}=\"{delay}\" ");
        // Any exception ends the loop, and the arguments appended so far are returned.
        try
        {
            foreach (var cmdAr in this)
            {
                // gardenor:admin is never written back.
                if (cmdAr.Key == "gardenor:admin")
                    continue;
                if (ignoreWorkingDir && cmdAr.Key == "gardenor:workingDir")
                    continue;
                if (delay != -1 && cmdAr.Key == "gardenor:restartDelay")
                    continue;
                // A value ending in one backslash gets a second one so the backslash does not
                // escape the closing quote: C:\dir\ becomes C:\dir\\.
                var value = (!cmdAr.Value.EndsWith("\\\\") && cmdAr.Value.EndsWith("\\")) ? cmdAr.Value + "\\" : cmdAr.Value;
                cmdArgsStrBuilder.Append("-" + cmdAr.Key + "=\"" + value + "\" ");
            }
        }
        catch
        {
            // ignored
        }

        return cmdArgsStrBuilder.ToString().Trim();
    }

    public void CreateCommandLineArgs(string[] args)
    {
            OriginalArgs = args.Skip(1).ToArray();
            var argAssigner = new[] { '/', '-' };
            var splitChar = new[] { '=' };

            for (int i = 1; i < args.Length; i++)
            {
                try
                {
                    // Trimming removes every leading slash or dash, so --key=v, /key=v and -key=v
                    // all yield the key "key".
                    var value = args[i].Trim().TrimStart(argAssigner);
                    if (value.Contains("="))
                    {
                        // Only the first two pieces are kept, so a=b=c stores b under a; a
                        // repeated key overwrites the earlier value.
                        var splitted = value.Split(splitChar);
                        this[splitted[0].Trim()] = splitted[1].Trim();
                    }
                    else
                    {
                        // Without '=', an argument with exactly one space becomes a key and a
                        // value; any other, such as a bare flag verbose, maps to itself.
                        var splitted = value.Split(' ');
                        if (splitted.Length == 2)
                            this[splitted[0].Trim()] = splitted[1].Trim();
                        else
                            this[value.Trim()] = value.Trim();
                    }
                }
                catch
                {
                    Logger.Debug("Unknown format, ignoring command arg {0}", args[i]);
                }
            }

            try
            {
                if (ContainsKey("gardenor:appdata"))
                {
                    var appHomeDir = this["gardenor:appdata"];
                    GTAppUtil.SetAppData(appHomeDir);
                }
            }
            catch (Exception e)
            {
                Logger.Warn("Can not change APPDATA, using standard");
                Logger.Debug(e);
            }

            try
            {
                if (ContainsKey("gardenor:home"))
                {
                    var homedir = this["gardenor:home"];
                    GTAppUtil.SetUserHome(homedir);
                    Directory.CreateDirectory(GTAppUtil.GetUserHome());
                }
                else
                {
                    // Without gardenor:home, HOME is used only when it differs from the user profile;
                    // otherwise HOMEDRIVE plus HOMEPATH is used.
                    if (Environment.GetEnvironmentVariables().Contains("HOME") && !string.Equals(
                            Environment.GetEnvironmentVariable("HOME"),
                            Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
                            StringComparison.OrdinalIgnoreCase))
                    {
                        GTAppUtil.SetUserHome(Environment.GetEnvironmentVariable("HOME"));
                        Directory.CreateDirectory(GTAppUtil.GetUserHome());
                    }
                    else
                    {
                        GTAppUtil.SetUserHome(Environment.GetEnvironmentVariable("HOMEDRIVE") + Environment.GetEnvironmentVariable("HOMEPATH"));
                        Directory.CreateDirectory(GTAppUtil.GetUserHome());
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error("Can not set home dir");
                Logger.Debug(e);
                Logger.Warn("Will use standard user home");
            }

            if (ContainsKey("gardenor:networkTimeout"))
            {
                // An unparsable or zero value leaves the current timeout unchanged; any other
                // integer, negative included, replaces it.
                _ = int.TryParse(this["gardenor:networkTimeout"], out var timeoutMs);
                GTFileUtil.Timeout = timeoutMs == 0 ? GTFileUtil.Timeout : timeoutMs;
            }

            // Temp handling comes last because this return skips the rest when gardenor:temp is
            // absent.
            if (!ContainsKey("gardenor:temp"))
                return;
            try
            {
                // Environment variables in the value are expanded, and TEMP and TMP are changed
                // for this process only.
                var tempDir = Environment.ExpandEnvironmentVariables(this["gardenor:temp"]);
                Directory.CreateDirectory(tempDir);
                Environment.SetEnvironmentVariable("TEMP", tempDir);
                Environment.SetEnvironmentVariable("TMP", tempDir);
            }
            catch (Exception e)
            {
                Logger.Error("Can not set temp dir {0}", this["gardenor:temp"]);
                Logger.Debug(e);
                Logger.Warn("Will use standard temp dir");
            }
    }

    /// <summary>
    /// Passes through only original arguments that contain include and carry no gardenor:, -p or -pui
    /// option; returns empty when there are no arguments.
    /// </summary>
    public string FilteredArgsAsString(string include)
    {
        if (OriginalArgs == null || OriginalArgs.Length == 0)
            return string.Empty;
        // An empty include matches every argument, since Contains with an empty string is true.
        var args = OriginalArgs.Where(x => x.Contains(include) && !x.Contains("gardenor:") && !x.Contains("-p=") && !x.Contains("-p:") && x != "gardenor:admin" && !x.Contains("-pui:") && !x.Contains("-pui="));
        var argString = string.Join(" ", args);
        Logger.Info("Arguments for app {0}", argString);
        return argString;
    }

    /// <summary>
    /// Returns an empty string instead of throwing when the key is missing.
    /// </summary>
    public string GetCmdArg(string key)
    {
        return ContainsKey(key) ? this[key] : "";
    }

    public void SetCommandArg(string key, string value)
    {
        this[key] = value;
    }
}
