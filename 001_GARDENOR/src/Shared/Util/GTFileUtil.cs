/*
 * Static helpers for file-system work: copying through a temporary file, guarded folder deletion,
 * existence checks that swallow errors or time out, path normalizing, shared reads and
 * write-permission checks. Copies first write "<destination>.~tmp" and only then overwrite the
 * destination from it. Permission checks read ACL rules for the Windows identity captured at class
 * load, and climb to the nearest existing parent when the target does not exist. Results go to
 * NLog, or, when a ConcurrentBag is passed, are collected as tab-prefixed strings.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using Shared.Extensions;

namespace Shared.Util {
    public static class GTFileUtil {
        public static bool CheckSafeFolder(string folder) {
            var parentFolder = new DirectoryInfo(folder).Parent;
            var path = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            // Rejects drive roots (no parent), anything under the Windows folder, and the exact
            // AppData, profile, Desktop and Program Files folders. Subfolders of those others
            // still pass, and the match ignores letter case and trailing separators.
            return parentFolder != null && !path.StartsWith(Environment.GetFolderPath(Environment.SpecialFolder.Windows), StringComparison.OrdinalIgnoreCase) &&
                   !string.Equals(path, Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), StringComparison.OrdinalIgnoreCase) &&
                   !string.Equals(path, Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), StringComparison.OrdinalIgnoreCase) && !string.Equals(path, Environment.GetFolderPath(Environment.SpecialFolder.Desktop), StringComparison.OrdinalIgnoreCase) &&
                   !string.Equals(path, Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), StringComparison.OrdinalIgnoreCase) && !string.Equals(path, Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Copies the whole stream from its start, whatever its current position, and closes the
        /// input stream in every case. A leftover temp file is deleted first, outside the try, so
        /// failure to delete it reaches the caller.
        /// </summary>
        public static void Copy(FileStream inputFileStream, string destinationFile) {
            var tmpFile = $"{destinationFile}.~tmp";
            if (File.Exists(tmpFile)) File.Delete(tmpFile);
            try {
                using (var fileStream = File.Create(tmpFile)) {
                    inputFileStream.Seek(0, SeekOrigin.Begin);
                    inputFileStream.CopyTo(fileStream);
                }
            } catch (Exception e) {
                // A failed write is logged, and the destination is left untouched.
                Logger.Debug(e);
                return;
            } finally {
                inputFileStream.Close();
            }

            // Only a fully written temp file is copied over the destination. Failure to delete the
            // temp file afterwards is ignored, so a .~tmp file can remain next to the destination.
            File.Copy(tmpFile, destinationFile, true);
            Thread.Sleep(10);
            try {
                File.Delete(tmpFile);
            } catch { }
        }

        /// <summary>
        /// Same temp-file sequence as the stream overload. The source is opened with
        /// FileShare.ReadWrite, so a file another process holds open for writing can still be read.
        /// Exceptions are not caught here.
        /// </summary>
        public static void Copy(string sourceFile, string destinationFile) {
            var tmpFile = $"{destinationFile}.~tmp";
            if (File.Exists(tmpFile)) File.Delete(tmpFile);
            using (var oldStream = File.Open(sourceFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var fileStream = File.Create(tmpFile)) {
                oldStream.Seek(0, SeekOrigin.Begin);
                oldStream.CopyTo(fileStream);
            }

            File.Copy(tmpFile, destinationFile, true);
            Thread.Sleep(10);
            try {
                File.Delete(tmpFile);
            } catch { }
        }

        /// <summary>
        /// Silently does nothing when the folder is missing or CheckSafeFolder rejects it. Without
        /// recursive, Directory.Delete throws for a non-empty folder.
        /// </summary>
        public static void DeleteFolder(string folder, bool recursive = false) {
            if (DirectoryExists(folder) && CheckSafeFolder(folder)) Directory.Delete(folder, recursive);
        }

        /// <summary>
        /// Any exception raised by an invalid path, such as an empty string or illegal characters,
        /// is turned into false.
        /// </summary>
        public static bool DirectoryExists(string dir) {
            try {
                var fileInfo = new DirectoryInfo(dir);
                return fileInfo.Exists;
            } catch {
                return false;
            }
        }

        /// <summary>
        /// Tries an exclusive read open and counts any IOException as locked. FileNotFoundException
        /// derives from IOException, so a missing file also returns true.
        /// UnauthorizedAccessException is not caught and propagates.
        /// </summary>
        public static bool IsFileLocked(string file) {
            var fileInfo = new FileInfo(file);
            try {
                using (fileInfo.Open(FileMode.Open, FileAccess.Read, FileShare.None)) {
                    return false;
                }
            } catch (IOException) {
                return true;
            }
        }

        /// <summary>
        /// Accepts non-empty paths without invalid characters whose root is more than a lone
        /// separator: "C:\data" and "\\server\share\x" pass, while "\data" (root "\") and the
        /// relative "data" fail.
        /// </summary>
        public static bool IsFullPath(string path) {
            return !path.IsEmpty() && path.IndexOfAny(Path.GetInvalidPathChars().ToArray()) == -1 && Path.IsPathRooted(path) &&
                   !Path.GetPathRoot(path).Equals(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal);
        }

        /// <summary>
        /// The existence check runs on its own task, so a slow network path blocks the caller for
        /// at most Timeout milliseconds. After a timeout the result is false while the check keeps
        /// running in the background.
        /// </summary>
        public static bool NetworkDirectoryExists(string dir) {
            try {
                var task = new Task<bool>(() => new DirectoryInfo(dir).Exists);
                task.Start();
                return task.Wait(Timeout) && task.Result;
            } catch (Exception e) {
                Logger.Debug(e);
                return false;
            }
        }

        public static string NormalizePath(string path) {
            try {
                return Path.GetFullPath(new Uri(path).LocalPath)
                    .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            } catch (Exception e) {
                Logger.Debug(e);
                Logger.Error("Error while normalizing path {0}. Reason {1}", path, e.GetBaseException());
                return path;
            }
        }

        /// <summary>
        /// The file is opened with FileShare.ReadWrite, so it can be read while another process
        /// writes to it. The encoding is never detected from the file; UTF-8 is used unless one is
        /// passed.
        /// </summary>
        public static string[] ReadNonBlocking(this string path, Encoding encoding = null) {
            if (encoding is null) encoding = Encoding.UTF8;
            var lines = new List<string>();
            const int BufferSize = 20480;
            using (var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, BufferSize, FileOptions.SequentialScan))
            using (var streamReader = new StreamReader(fileStream, encoding, false, BufferSize, false)) {
                string line;
                while ((line = streamReader.ReadLine()) != null) {
                    lines.Add(line);
                }

                return lines.ToArray();
            }
        }

        internal static bool Delete(string file, bool renameBeforeDelete = true, bool isDebugLevel = true) {
            try {
                if (renameBeforeDelete) {
                    var tmpFile = $"{file}.moved";
                    if (File.Exists(tmpFile)) File.Delete(tmpFile);
                    File.Move(file, tmpFile);
                    File.Delete(tmpFile);
                } else {
                    File.Delete(file);
                }

                return true;
            } catch (Exception e) {
                if (isDebugLevel)
                    Logger.Debug("Could not delete file {0}. Cause {1}", file, e);
                else
                    Logger.Error("Could not delete file {0}", file);
                return false;
            }
        }

        /// <summary>
        /// For a missing file, the answer is the write access of its folder. For an existing file,
        /// explicit and inherited ACL rules are scanned, and a Deny outweighs any Allow.
        /// </summary>
        internal static bool HasWriteAccessToFile(string file, ConcurrentBag<string> logMessages = null) {
            if (!File.Exists(file))
                return HasWriteAccessToFolder(Path.GetDirectoryName(file), logMessages);

            try {
                var allow = false;
                var deny = false;
                var acl = File.GetAccessControl(file);
                if (acl is null) return false;
                var accessRules = acl.GetAccessRules(true, true, typeof(SecurityIdentifier));
                IterateAccessRules(ref allow, ref deny, accessRules);

                if (deny)
                    LogMessage($"ERROR: Access to File {file} has been denied", logMessages, LogLevel.Error);
                else if (!allow)
                    LogMessage($"ERROR: File has no rwx {file}", logMessages, LogLevel.Error);
                else
                    LogMessage($"File has rwx {file}", logMessages, LogLevel.Debug);
                // When the ACL gives no allow, or gives a deny, the file still counts as writable
                // when GetPathDriveType reports Network or Unknown, and as not writable on every
                // other drive type.
                if (allow && !deny) return true;

                var driveType = file.GetPathDriveType();
                return driveType == DriveType.Network || driveType == DriveType.Unknown;
            } catch (UnauthorizedAccessException) {
                LogMessage($"ERROR: File has no rwx {file}", logMessages, LogLevel.Error);
                return false;
            }
        }

        /// <summary>
        /// Climbs to the nearest existing ancestor and judges write access there, while origPath
        /// keeps the first requested folder for the error message. Directory.GetParent returns null
        /// at a root; the resulting exception ends the climb with false.
        /// </summary>
        internal static bool HasWriteAccessToFolder(string folderPath, ConcurrentBag<string> logMessages = null,
            string origPath = "") {
            if (origPath.IsEmpty()) origPath = folderPath;
            if (DirectoryExists(folderPath)) {
                try {
                    new DirectoryInfo(folderPath).IsWritable(out var write, out var deny);
                    if (deny)
                        LogMessage($"ERROR: Access to directory {folderPath} has been denied", logMessages, LogLevel.Error);
                    else if (!write)
                        LogMessage($"ERROR: Directory has no rwx {folderPath}", logMessages, LogLevel.Error);
                    else
                        LogMessage($"Directory has rwx {folderPath}", logMessages, LogLevel.Debug);

                    return write && !deny;
                } catch (UnauthorizedAccessException) {
                    LogMessage($"ERROR: Directory has no rwx {folderPath}", logMessages, LogLevel.Error);
                    return false;
                }
            }

            try {
                return HasWriteAccessToFolder(Directory.GetParent(folderPath).FullName, logMessages, origPath);
            } catch (Exception e) {
                LogMessage($"ERROR: Checking permissions on folder {origPath} {e}", logMessages, LogLevel.Error);
                return false;
            }
        }

        /// <summary>
        /// Files count as different when their sizes differ or their UTC write times are more than
        /// one second apart. For example, 10:00:00.4 and 10:00:01.3 are 0.9 s apart and count as
        /// equal. The gap is taken as absolute, so it does not matter which side is newer.
        /// </summary>
        internal static bool IsDifferent(FileInfo remoteFileInfo, FileInfo clientFileInfo) => remoteFileInfo.Length != clientFileInfo.Length ||
                                                                                              Math.Abs((clientFileInfo.LastWriteTimeUtc - remoteFileInfo.LastWriteTimeUtc).TotalSeconds) >
                                                                                              1;

        /// <summary>
        /// Only rules whose rights include every bit of FileSystemRights.Write, and whose identity
        /// is the current user's SID or one of its group SIDs, are considered. Flags are only ever
        /// set here, never cleared, so callers start both at false.
        /// </summary>
        private static void IterateAccessRules(ref bool writeAllow, ref bool writeDeny, IEnumerable accessRules) {
            foreach (var rule in accessRules.Cast<FileSystemAccessRule>()
                                            .Where(rule => (rule.FileSystemRights & FileSystemRights.Write) == FileSystemRights.Write)
                                            .Where(rule => Identity.User != null && (rule.IdentityReference.ToString() == Identity.User.Value || (Identity.Groups?.Contains(rule.IdentityReference) ?? false))))
                switch (rule.AccessControlType) {
                    case AccessControlType.Allow:
                        writeAllow = true;
                        break;
                    case AccessControlType.Deny:
                        writeDeny = true;
                        break;
                }
        }

        private static void LogMessage(string message, ConcurrentBag<string> logMessages, LogLevel logLevel) {
            // Without a bag, the message goes straight to NLog at the given level; any level other
            // than Debug or Error is logged as Info.
            if (logMessages is null) {
                if (logLevel == LogLevel.Debug) Logger.Debug(message);
                else if (logLevel == LogLevel.Error) Logger.Error(message);
                else Logger.Info(message);
            } else {
                // With a collecting bag, Debug messages are kept only when the "gardenor:debug"
                // argument is present.
                if (!GTAbstractGlobals.CmdArgs.ContainsKey("gardenor" + ":debug") && logLevel == LogLevel.Debug) return;
                logMessages.Add("\t" + message);
            }
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Captured once when the class is first used, so every later ACL check matches against
        /// this same identity.
        /// </summary>
        private static readonly WindowsIdentity Identity = WindowsIdentity.GetCurrent();

        /// <summary>
        /// Wait limit in milliseconds for NetworkDirectoryExists; the property is static, so a
        /// change applies to all callers.
        /// </summary>
        public static int Timeout { get; set; } = 1000;
    }
}
