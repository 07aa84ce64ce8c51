/*
 * Copies and deletes files during a sync run and decides whether a file needs copying, reporting
 * each outcome through the MVVM Light default messenger instead of throwing. Copy picks a path by
 * source name: GARDENOR.exe becomes GARDENOR_Update.exe, user data and image files fall back to a
 * .new copy, and other files go through GTFileUtil.Copy with their timestamps carried over.
 */
using System;
using System.Globalization;
using System.IO;
using System.Security.AccessControl;
using GalaSoft.MvvmLight.Messaging;
using NLog;
using Shared.Sync;
using Shared.Sync.Result;
using Shared.Util;

namespace GARDENOR.Sync
{
	public static class GTSyncFileUtil
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		private static readonly System.Security.Principal.SecurityIdentifier Everyone = new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null);

		public const string GardenorUpdateExe = "GARDENOR_Update.exe";

		public static void CreateDirectory(string path)
		{
			Directory.CreateDirectory(path);
			var directorySecurity = Directory.GetAccessControl(path);
			var everyone = new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null);
			// Because the rule is inherited by both files and subfolders, anything created in the
			// new directory later also gives Everyone full control.
			directorySecurity.AddAccessRule(new FileSystemAccessRule(everyone,
				FileSystemRights.FullControl, InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit, PropagationFlags.None, AccessControlType.Allow));
			Directory.SetAccessControl(path, directorySecurity);
		}

		/// <summary>
		/// A failure is logged and sent as a GTSyncError tagged with syncerName. It is not
		/// rethrown, so the caller carries on with the next file.
		/// </summary>
		public static void Delete(string fileToDelete, string syncerName)
		{
			try
			{
				File.Delete(fileToDelete);
			}
			catch (Exception e)
			{
				Logger.Error("Can not delete file {0}. Cause: {1}", fileToDelete, e.Message);
				Logger.Debug(e);
				Messenger.Default.Send(new GTAddSyncResultMessage(new GTSyncError(syncerName, fileToDelete, e)));
			}
		}

		public static string GetSizeWithUnit(long bytes)
		{
			// Zero or negative sizes return "0" early, which also keeps Math.Log10 off
			// non-positive input.
			if (bytes <= 0) return "0";
			var suffix = new[] { "b", "kb", "MB", "GB", "TB" };
			// The power of 1024 is truncated: for 1536 bytes, log10(1536)/log10(1024) is about
			// 1.06, which gives place 1 and num 1.5, so the result is "1.5 kb".
			var place = (int)(Math.Log10(bytes) / Math.Log10(1024));
			var num = Convert.ToDecimal(bytes / Math.Pow(1024, place));

			// A fixed "." separator keeps the text the same in every culture, and the format
			// rounds to one decimal place.
			var provider = new NumberFormatInfo { NumberDecimalSeparator = "." };
			return num.ToString("#,##0.#", provider) + " " + suffix[place];
		}

		internal static void Copy(string sourceFile, string destinationFile, string syncerName)
		{
			try
			{
				// The destination folder is created first, even for the SQLite interop file that
				// the next line skips.
				if (!GTFileUtil.DirectoryExists(Path.GetDirectoryName(destinationFile))) Directory.CreateDirectory(Path.GetDirectoryName(destinationFile) ?? throw new InvalidOperationException());
				if (sourceFile.EndsWith("software\\x64\\SQLite.Interop.dll")) return;
				Logger.Info("Copy file {0} to {1}", sourceFile, destinationFile);
				// The executable is not overwritten in place. The copy is written as
				// GARDENOR_Update.exe in the destination folder.
				if (Path.GetFileName(sourceFile) == "GARDENOR.exe")
				{
					var destination = Path.Combine(Path.GetDirectoryName(destinationFile) ?? throw new InvalidOperationException(), GardenorUpdateExe);
					File.Copy(sourceFile, destination, true);

					Logger.Debug("Setting file infos to {0}", destinationFile);
					var fromInfo = new FileInfo(sourceFile);
					File.SetCreationTime(destination, fromInfo.CreationTime);
					File.SetCreationTime(destination, fromInfo.CreationTimeUtc);
					File.SetLastWriteTime(destination, fromInfo.LastWriteTime);
					File.SetLastWriteTime(destination, fromInfo.LastWriteTimeUtc);

					Messenger.Default.Send(new GTAddSyncResultMessage(new GTSyncSuccess(syncerName, sourceFile, fromInfo.Length)));
				}
				else if (sourceFile.Contains("userdata\\" + Environment.UserName + "\\" + Environment.UserName + ".") || sourceFile.IndexOf("_Images\\", StringComparison.OrdinalIgnoreCase) >= 0)
				{
					// For the current user's own data files and for _Images files, a failed
					// overwrite writes the source beside the target with a .new suffix, and the
					// copy is still reported as a success.
					try
					{
						File.Copy(sourceFile, destinationFile, true);
					}
					catch
					{
						var destination = Path.Combine(Path.GetDirectoryName(destinationFile) ?? throw new InvalidOperationException(), Path.GetFileName(sourceFile) + ".new");
						File.Copy(sourceFile, destination, true);
					}
					Messenger.Default.Send(new GTAddSyncResultMessage(new GTSyncSuccess(syncerName, sourceFile, new FileInfo(sourceFile).Length)));
				}
				else
				{
					try
					{
						GTFileUtil.Copy(sourceFile, destinationFile);

						Logger.Debug("Setting file infos to {0}", destinationFile);
						var fromInfo = new FileInfo(sourceFile);
						var destinationInfo = new FileInfo(destinationFile);
						destinationInfo.GetAccessControl()
							.AddAccessRule(new FileSystemAccessRule(Everyone, FileSystemRights.FullControl, AccessControlType.Allow));

						// A failure to copy timestamps is only logged at debug level, so the file
						// still counts as copied.
						try
						{
							File.SetCreationTime(destinationFile, fromInfo.CreationTime);
							File.SetCreationTime(destinationFile, fromInfo.CreationTimeUtc);
							File.SetLastWriteTime(destinationFile, fromInfo.LastWriteTime);
							File.SetLastWriteTime(destinationFile, fromInfo.LastWriteTimeUtc);
						}
						catch (Exception e)
						{
							Logger.Debug(e);
						}

						Messenger.Default.Send(new GTAddSyncResultMessage(new GTSyncSuccess(syncerName, sourceFile, fromInfo.Length)));
					}
					catch (IOException ex)
					{
						// Temporary .~tmp files, Thumbs.db and the interop DLLs fail quietly. Any
						// other IOException is reported as a warning rather than an error.
						if (ex.Message.Contains(".~tmp") || destinationFile.EndsWith(".~tmp") ||
							  sourceFile.EndsWith(".~tmp") || sourceFile.EndsWith("Thumbs.db")) return;
						if (sourceFile.Contains("Interop.dll") || sourceFile.Contains("gt_user_x86e_win64.dll")) return;
						Messenger.Default.Send(new GTAddSyncResultMessage(new GTSyncWarning(syncerName, sourceFile, ex)));
						Logger.Error("Error: can not copy file {0}. Cause: {1}", sourceFile, ex.Message);
						Logger.Debug(ex);
					}
				}
			}
			catch (Exception e)
			{
				if (sourceFile.Contains("Interop.dll") || sourceFile.Contains("gt_user_x86e_win64.dll") ||
					sourceFile.EndsWith(".~tmp") || destinationFile.EndsWith(".~tmp") ||
					destinationFile.EndsWith("Thumbs.db")) return;
				Messenger.Default.Send(new GTAddSyncResultMessage(new GTSyncError(syncerName, sourceFile, e)));
				Logger.Error(e);
			}
		}

		internal static bool IsDifferent(string remoteFile, string clientFile)
		{
			// If the file is missing on either side, it counts as different and gets copied.
			if (!File.Exists(remoteFile) || !File.Exists(clientFile)) return true;
			return IsDifferent(new GTFileInfo(new FileInfo(remoteFile)), new GTFileInfo(new FileInfo(clientFile)));
		}

		internal static bool IsDifferent(GTFileInfo remoteFileInfo, GTFileInfo clientFileInfo)
		{
			// Example: files of the same length whose write times are 0.8 s apart count as
			// unchanged, while 1.5 s apart counts as different.
			var isDifferent = remoteFileInfo.Length != clientFileInfo.Length ||
			                  Math.Abs((clientFileInfo.LastWriteTimeUtc - remoteFileInfo.LastWriteTimeUtc).TotalSeconds) > 1;

			Logger.Debug(isDifferent ? "File {0} is different. Mark for copy" : "File {0} has not changed.", remoteFileInfo.FullName);
			return isDifferent;
		}
	}
}
