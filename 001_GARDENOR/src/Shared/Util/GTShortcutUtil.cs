/*
 * Creates a desktop shortcut for the application and manages its autostart entry in the current
 * user's Run registry key. CreateShortcut writes nothing when a link of the same name already
 * exists on the public or common desktop. Otherwise it builds the link on the user's desktop
 * through the Windows Script Host shell and points it at the executable resolved from rootDir.
 * SetStartup writes or removes one Run value, then deletes prefixed values whose stored executable
 * path no longer exists on disk.
 */
using Shared.Enums.SUT;
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using NLog;

namespace Shared.Util
{
	internal static class GTShortcutUtil
	{
		/// <summary>
		/// Path under HKEY_CURRENT_USER; SetStartup opens it writable so values can be set and
		/// deleted.
		/// </summary>
		private const string Run = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";

		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		public static void CreateShortcut(String linkName, String description, String rootDir, String workingDir, String hotkey,
			params String[] args)
		{
			// PUBLIC can be unset; then only the common-desktop check below guards against an
			// existing link.
			var publicHome = Environment.GetEnvironmentVariable("PUBLIC");

			if (publicHome != null)
			{
				String publicDesktopPath = Path.Combine(publicHome, "Desktop", linkName + ".lnk");

				if (File.Exists(publicDesktopPath))
				{
					Logger.Warn("Warning: Desktop link can not be changed or created, already exists on Public Desktop");

					return;
				}
			}

			String commonDesktopPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory);

			String commonFile = Path.Combine(commonDesktopPath, linkName + ".lnk");

			if (File.Exists(commonFile))
			{
				Logger.Warn("Warning: Desktop link can not be changed or created, already exists on Public Desktop");

				return;
			}

			// The WSH SpecialFolders lookup takes its key by ref as an object; "Desktop" resolves
			// to the current user's own desktop folder.
			object externalNames = "Desktop";
			var shell = new IWshRuntimeLibrary.WshShell();
			string shortCutLinkFilePath = shell.SpecialFolders.Item(ref externalNames) + "\\" + linkName + ".lnk";
			var windowsApplicationShortcut = (IWshRuntimeLibrary.IWshShortcut) shell.CreateShortcut(shortCutLinkFilePath);

			if (description != null)
				windowsApplicationShortcut.Description = description;

			if (hotkey != null)
				windowsApplicationShortcut.Hotkey = hotkey;

			windowsApplicationShortcut.TargetPath = GTAppUtil.GetExecutable(rootDir);
			windowsApplicationShortcut.WorkingDirectory = workingDir ?? GTAppUtil.GetUserHome();

			// The pattern is false for null or empty args. Example: {"-a",
			// "-gardenor:noProjectAutostart=true"} joins to "-a -gardenor:noProjectAutostart=true"
			// and leaves "-a " after the replace.
			if (args is {Length: > 0})
				windowsApplicationShortcut.Arguments = string.Join(" ", args).Replace("-gardenor:noProjectAutostart=true", "");

			// The icon file is named after the app system; when it is missing, the shortcut keeps
			// the executable's own icon.
			var icon = Path.Combine(rootDir, "_Images", $"{GTAppUtil.GetAppSystem()}.ico");

			if (File.Exists(icon))
				windowsApplicationShortcut.IconLocation = icon;

			windowsApplicationShortcut.Save();
		}


		public static void SetStartup(String appName, String appPath, GTYesNo active)
		{
			// OpenSubKey returns null when the key is missing, and then nothing is written or
			// pruned.
			RegistryKey startKey = Registry.CurrentUser.OpenSubKey(Run, true);

			if (startKey == null)
				return;

			if (active == GTYesNo.Yes)
			{
				Logger.Info("Setting Autostart");

				String args = GTAbstractGlobals.CmdArgs.CommandArgsToRegString();

				Logger.Info("Setting Entry {0} - '{1}'", appName, "\"" + appPath + "\" -gardenor:workingDir=\"" + Environment.CurrentDirectory.Replace(@"\", @"\\") + "\"  " + args);

				// Backslashes in the current directory are doubled, so C:\x is stored as
				// workingDir="C:\\x", followed by two spaces and the registry form of the
				// command-line args.
				startKey.SetValue(appName, "\"" + appPath + "\" -gardenor:workingDir=\"" + Environment.CurrentDirectory.Replace(@"\", @"\\") + "\"  " + args);
			}
			else
			{
				Logger.Info("Removing Autostart");
				// Passing false means an absent value raises no exception.
				startKey.DeleteValue(appName, false);
			}

			String[] valueNames = startKey.GetValueNames();

			// Removes entries starting with the starter prefix whose executable no longer exists.
			// The path runs from after the opening quote to the end of "gardenor.exe": the length is
			// index + 11, which ends at index + 12.
			foreach (var value in valueNames.Where(value => value.StartsWith("GENIUS TOOLS Starter")).Where(value => !File.Exists(((String) startKey.GetValue(value)).Substring(1, ((String) startKey.GetValue(value)).IndexOf("gardenor.exe", StringComparison.OrdinalIgnoreCase) + 11))))
			{
				startKey.DeleteValue(value, false);
			}

			// This value is removed on every call, whether autostart was switched on or off.
			startKey.DeleteValue("GENIUS TOOLS Starter", false);
		}
	}
}
