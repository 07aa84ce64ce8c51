/*
 * Maps network shares to local drive letters by running "net use", driven by settings in
 * GTGlobals.SystemEnv. Each public entry point checks its mapping flag, reads a UNC path, a drive
 * letter and a persistence choice, and passes them to DoConnect. DoConnect stops on an empty path,
 * an unreachable host or a missing directory before calling ConnectLw. ConnectLw asks Windows what
 * the letter points at now, deletes and remaps it when the target differs, and logs an error when
 * the drive is still absent afterwards.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using NLog;
using Shared.Enums.SUT;
using Shared.Extensions;
using Shared.Util;

namespace GARDENOR.Shared
{
    internal static class GTConnectStoolsLw
    {
        /// <summary>
        /// A full path in the system directory, so the executable is not looked up through the
        /// search path.
        /// </summary>
        private static readonly string NetExe = Path.Combine(Environment.SystemDirectory, "net.exe");

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Fills remoteName with the remote name that a local device such as "Z:" is connected to,
        /// and returns 0 on success.
        /// </summary>
        [DllImport("mpr.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int WNetGetConnection([MarshalAs(UnmanagedType.LPTStr)] string localName,
            [MarshalAs(UnmanagedType.LPTStr)] StringBuilder remoteName, ref int length);

        /// <summary>
        /// Maps the configured tools share, and only logs when StoolsLwMapping is not Yes.
        /// </summary>
        public static void ConnectStoolsLw()
        {
            if (GTGlobals.SystemEnv.StoolsLwMapping == GTYesNo.Yes)
            {
                Logger.Info("Start connecting net share...");
                var unc = GTGlobals.SystemEnv.StoolsLwPath;
                var lw = GTGlobals.SystemEnv.StoolsCfgLw;
                var persistent = GTGlobals.SystemEnv.PersistentStoolsLws;
                DoConnect(unc, lw, persistent);
                Logger.Info("Finished connecting net share...");
            }
            else
            {
                Logger.Info("Connecting net share disabled");
            }
        }

        public static void ConnectUserLw()
        {
            if (GTGlobals.SystemEnv.UserLwMapping == GTYesNo.Yes)
            {
                Logger.Info("Start connecting user server...");
                var unc = GTGlobals.SystemEnv.UserServer;
                var lw = GTGlobals.SystemEnv.UserLw;
                var persistent = GTGlobals.SystemEnv.PersistentUserLws;
                DoConnect(unc, lw, persistent);
                Logger.Info("Finished connecting user server...");
            }
            else
            {
                Logger.Info("Connecting user server disabled");
            }
        }

        /// <summary>
        /// True only when the letter is connected and its remote name equals newUnc, ignoring case
        /// and surrounding whitespace. For example, a stored "\\srv\tools" matches "\\SRV\Tools ",
        /// while any API error, including an unconnected letter, gives false.
        /// </summary>
        private static bool CheckUncPath(string newUnc, string lw)
        {
            var sb = new StringBuilder(512);
            var size = sb.Capacity;
            var error = WNetGetConnection(lw, sb, ref size);
            return error == 0 && string.Equals(sb.ToString().Trim(), newUnc.Trim(), StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// The exit code of net.exe is not checked, so ConnectLw judges success afterwards with
        /// IsDriveExists.
        /// </summary>
        private static void Connect(string unc, string lw, GTYesNo persistent)
        {
            Logger.Info("Connecting net drives");

            // This is only logged: an existing drive does not stop the mapping, and the /Y switch
            // makes net.exe answer its own prompts.
            if (GTFileUtil.DirectoryExists(lw)) Logger.Info("Connecting drive {0} already exists", lw);

            var persist = persistent == GTYesNo.Yes ? "/PERSISTENT:YES" : "/PERSISTENT:NO";

            Logger.Info("Connecting net share enabled");

            // For example, unc "%SRV%\tools\" with SRV set to "\\host" and lw "Z:" gives: use
            // /PERSISTENT:NO Z: "\\host\tools" /Y. The trailing backslash is trimmed before
            // quoting.
            var arg = $"use {persist} {lw} \"{Environment.ExpandEnvironmentVariables(unc).TrimEnd('\\')}\" /Y";
            Logger.Debug("command: net.exe {0}", arg);

            var process = new Process
            {
                StartInfo = {Arguments = arg}
            };
            process.StartInfo.WorkingDirectory = GTAppUtil.GetUserHome();
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.FileName = NetExe;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardError = true;
            process.Start();
            // Standard output is read to the end before WaitForExit, so this call returns only
            // after net.exe has closed its output.
            var output = process.StandardOutput;
            var outputString = output.ReadToEnd();
            Logger.Info("Process: {0}", outputString.Trim());
            

            process.WaitForExit();
        }

        /// <summary>
        /// A letter that points elsewhere, or at nothing, is deleted first so net use can take it.
        /// A letter already pointing at unc is mapped again only when Windows does not list it as a
        /// drive.
        /// </summary>
        private static void ConnectLw(string unc, string lw, GTYesNo persistent)
        {
            try
            {
                if (!CheckUncPath(unc, lw))
                {
                    Disconnect(lw);
                    Connect(unc, lw, persistent);
                }
                else
                {
                    if (IsDriveExists(lw))
                    {
                        Logger.Info("Net share already exists.");
                        return;
                    }

                    Connect(unc, lw, persistent);
                }
            }
            catch (Exception e)
            {
                // Failures are logged only at debug level, and the drive check below still reports
                // a letter that ended up missing.
                Logger.Debug(e);
            }

            if (!IsDriveExists(lw))
                Logger.Error("Can not connect " + lw + ". Please check permissions and unc path " + unc);
        }

        /// <summary>
        /// Runs "net use /DELETE" for the letter. It is also called when lw has no mapping at all,
        /// because CheckUncPath returns false in that case.
        /// </summary>
        private static void Disconnect(string lw)
        {
            Logger.Info("Start disconnecting old net share.");
            try
            {
                var process = new Process
                {
                    StartInfo = {Arguments = "use /DELETE " + lw + " /Y"}
                };
                process.StartInfo.WorkingDirectory = GTAppUtil.GetTempFolder();
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.FileName = NetExe;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.RedirectStandardError = true;
                process.Start();
                var output = process.StandardOutput;
                var outputString = output.ReadToEnd();
                Logger.Info("Process: {0}", outputString.Trim());
                process.WaitForExit();
                Logger.Info("Finished disconnecting old net share.");
            }
            catch (Exception e)
            {
                Logger.Debug(e);
            }

            if (IsDriveExists(lw)) Logger.Error("Can not disconnect " + lw + ".");
        }

        private static void DoConnect(string unc, string lw, GTYesNo persistent)
        {
            if (unc.IsEmpty())
            {
                Logger.Info("No UNC path given. Aborting net share connect.");
                return;
            }

            // For example, "\\fileserver\tools" splits into "fileserver" and "tools", so the host
            // probed is "fileserver". A path made only of backslashes yields no parts.
            var splitUnc = unc.Split(new[] {'\\'}, StringSplitOptions.RemoveEmptyEntries);

            if (splitUnc.Length == 0)
            {
                Logger.Info("No valid UNC path given. Aborting net share connect.");
                return;
            }

            if (!GTDriveUtil.HostExists(splitUnc[0]))
            {
                Logger.Info("Host not reachable. Aborting net share connect.");
                return;
            }

            // The share must already be reachable as a directory, so a wrong share name stops here
            // before the drive letter is touched.
            if (!GTFileUtil.DirectoryExists(unc))
            {
                Logger.Info("Path does not exists. Aborting net share connect.");
                return;
            }

            ConnectLw(unc, lw, persistent);
        }

        /// <summary>
        /// Expects a letter with a colon, such as "Z:", because DriveInfo names end in a backslash,
        /// as in "Z:\". The comparison is case-sensitive.
        /// </summary>
        private static bool IsDriveExists(string driveLetterWithColon)
        {
            return DriveInfo.GetDrives().Any(x => x.Name == driveLetterWithColon + "\\");
        }
    }
}
