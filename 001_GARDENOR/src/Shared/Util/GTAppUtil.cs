/*
 * Resolves every folder and file path the application uses from one install root, found by
 * climbing from the current, base or assembly directory until software\GARDENOR.exe exists beneath
 * a folder. The root and the folder name of that root (the "app system") are cached in static
 * fields on first success, and most other methods build paths from them, so later lookups never
 * search again. Remote variants take a server root and insert the app system folder under it.
 * APPDATA and HOME can be overridden for the process through SetAppData and SetUserHome, which
 * GetAppData and GetUserHome then prefer.
 */
using Shared.DB.DTO;
using Shared.DApp;
using Shared.Enums;
using Shared.Extensions;
using Shared.i18n;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Windows;

namespace Shared.Util
{
    public static class GTAppUtil
    {
        public const string GT = "GENIUS_TOOLS";
        public const string Gardenor = "GARDENOR";
        public const string Galrora = "GALRORA";
        private const string ExportDll = "exportToSQLite.exe";
        private const string AllUsers = "allusers";
        private const string Configuration = "configuration";
        private const string Database = "database";
        private const string DefaultDatabase = "sut.db";
        private const string Executable = "GARDENOR.exe";
        private const string ExitLogger = "exitLogger";
        private const string GlobalizeDir = "i18N";
        private const string Projects = "projects";
        private const string ServerOnly = "serveronly";
        private const string Software = "software";
        private const string UserData = "userdata";
        private const string Images = "_Images";
        private const string InstallDepot = "installdepot";
        private const string DataLib = "datalib";
        private const string MessageFolder = "_Information";
        private const string Standard = "standard";
        private const string Users = "users";
        private static readonly string TempSubFolder = "gardenor";
        /// <summary>
        /// Cached by GetAppSystem once the root is known; it stays null while no root is found.
        /// </summary>
        private static string _appSystem;
        /// <summary>
        /// Cached only for the parameterless GetRootDir; a null result is not cached, so the search
        /// repeats on the next call.
        /// </summary>
        private static string _rootDir;
        private static string _userHome;
        private static string _appData;
        /// <summary>
        /// Created lazily by GetHelpFile(int) or ReadIds, whichever runs first.
        /// </summary>
        private static GTHelpIdFinder _helpIdFinder;

        public static string AppName
        {
            get => "GENIUS TOOLS Starter " + GetAppSystemCapitalized();
        }

        /// <summary>
        ///     Replaces images in the image folders by newly delivered ones (*.new, *.~tmp) if present.
        /// </summary>
        public static void CheckNewUserOrEnvImages()
        {
            CheckNewImages(Path.Combine(GetUserData(), Environment.UserName));
            CheckNewImages(Path.Combine(GetRootDir(), Images, GetAppSystem()));
            var projectDir = Path.Combine(GetRootDir(), Configuration, Projects, Images);
            if (GTFileUtil.DirectoryExists(projectDir))
            {
                // Each image file yields its base name without the last extension, e.g. A.jpg
                // gives base A, which is then checked for A.jpg.new and the other pending forms.
                foreach (var file in Directory.GetFiles(projectDir))
                {
                    CheckNewImages(Path.Combine(GetRootDir(), Configuration, Projects, Images,
                        Path.GetFileNameWithoutExtension(file)));
                }
            }

            if (!GTFileUtil.DirectoryExists(GetUnitsFolder())) return;

            foreach (var file in Directory.EnumerateDirectories(GetUnitsFolder()))
            {
                // Each unit folder X is checked under X\_Images\X.
                CheckNewImages(Path.Combine(file, Images, Path.GetFileName(file) ?? string.Empty));
            }
        }

        public static string GetAppSystem()
        {
            // Path.GetFileName returns null for a null root, so the field stays unset until a root
            // exists.
            return _appSystem ?? (_appSystem = Path.GetFileName(GetRootDir()));
        }

        public static string GetAppSystemCapitalized()
        {
            try
            {
                // First() throws on an empty string and GetAppSystem() on a null one; the catch
                // turns both into "". Example: "gardenor" becomes "Gardenor".
                var first = GetAppSystem().First();
                return (first.ToString().ToUpper() + GetAppSystem().Substring(1)).Trim();
            }
            catch
            {
                return "";
            }
        }

        public static string GetAppSystemImage()
        {
            // PNG is preferred over JPG; string.Empty means neither exists.
            var appSystemImage = Path.Combine(GetRootDir(), Images, GetAppSystem() + ".png");
            if (File.Exists(appSystemImage)) return appSystemImage;
            appSystemImage = Path.Combine(GetRootDir(), Images, GetAppSystem() + ".jpg");
            return File.Exists(appSystemImage) ? appSystemImage : string.Empty;
        }

        /// <param name="syncServer">Root if is Remote</param>
        internal static string GetConfigFolder(string syncServer = null)
        {
            // Local configuration lives under APPDATA\GALRORA\GENIUS_TOOLS\GARDENOR; a remote server
            // uses the per-user serveronly folder instead.
            return syncServer == null ? Path.Combine(GetAppData(), Galrora, GT, Gardenor) : GetRemoteUserFolder(syncServer);
        }

        public static string GetCurrentUserFolder()
        {
            return Path.Combine(GetRootDir(), Configuration, Users, Environment.UserName);
        }

        public static string GetDatabaseBackupFolder(string rootDir = null, bool isRemote = false)
        {
            // Remote layout puts the app system folder under the server root, e.g.
            // \\srv\share\gardenor\configuration\database\BackupBeforeUpgrade; the local branch
            // always uses the cached root.
            var backupBeforeUpgrade = isRemote
                ? Path.Combine(rootDir ?? GetRootDir(), GetAppSystem(), Configuration, Database, "BackupBeforeUpgrade")
                : Path.Combine(GetRootDir(), Configuration, Database, "BackupBeforeUpgrade");
            if (!GTFileUtil.DirectoryExists(backupBeforeUpgrade)) Directory.CreateDirectory(backupBeforeUpgrade);
            return backupBeforeUpgrade;
        }

        public static string GetDatabaseFolder(string rootDir = null, bool isRemote = false)
        {
            return isRemote
                ? Path.Combine(rootDir ?? GetRootDir(), GetAppSystem(), Configuration, Database)
                : Path.Combine(rootDir ?? GetRootDir(), Configuration, Database);
        }

        public static string GetExportUtil()
        {
            // Each candidate directory is tried first for software\exportToSQLite.exe, then for
            // the file directly; null when none has it.
            return SearchExportUtil(Environment.CurrentDirectory) ??
                   SearchExportUtil(AppContext.BaseDirectory) ??
                   SearchExportUtil(GetRootDir());
        }

        public static string GetGlobalHelpFile(string file)
        {
            var check = GetRootDir();
            // Unlike GetHelpFile, help is looked up directly under the root, not under software,
            // with the assembly folder and then "." as fallbacks.
            var root = check ??
                       Path.GetDirectoryName(Assembly.GetAssembly(typeof(GTAppUtil)).Location) ??
                       ".";

            var path = Path.Combine(root, "help", GTLangUtil.CurrentLang ?? "en", file);
            // Falls back to the English file without checking that it exists, so callers may get a
            // path to a missing file.
            return File.Exists(path) ? path : Path.Combine(root, "help", "en", file);
        }

        public static string GetGtsaConfigFolder()
        {
            var sb = new StringBuilder();
            // MD5 yields 16 bytes, so the folder name is always 32 lowercase hex characters, one
            // per entry executable location; "unknown" is hashed when there is no entry assembly.
            var hash = new MD5CryptoServiceProvider().ComputeHash(
                Encoding.ASCII.GetBytes(Assembly.GetEntryAssembly()?.Location ?? "unknown"));
            foreach (var b in hash)
            {
                sb.Append(b.ToString("x2"));
            }

            return Path.Combine(GetConfigFolder(), "GTSA", sb.ToString());
        }

        public static string GetGtsaDbWorkFolder(string db)
        {
            var sb = new StringBuilder();
            // The database string is hashed as given, so two spellings of the same path, differing
            // in case for instance, get separate work folders under the per-executable GTSA
            // folder.
            var hash = new MD5CryptoServiceProvider().ComputeHash(Encoding.ASCII.GetBytes(db));
            foreach (var b in hash)
            {
                sb.Append(b.ToString("x2"));
            }

            return Path.Combine(GetGtsaConfigFolder(), sb.ToString());
        }

        public static string GetHelpFile(string file)
        {
            // Null returns an empty string instead of a path.
            if (file == null) return string.Empty;
            file = file.Trim();
            var check = GetRootDir();
            // Without a root, help is resolved relative to the current directory.
            var root = check != null ? Path.Combine(check, Software) : Environment.CurrentDirectory;
            var path = Path.Combine(root, "help", GTLangUtil.CurrentLang ?? "en", file);
            return File.Exists(path) ? path : Path.Combine(root, "help", "en", file);
        }

        public static string GetHelpFile(int id)
        {
            // Shares the lazily created finder with ReadIds.
            if (_helpIdFinder == null) _helpIdFinder = new GTHelpIdFinder();

            return _helpIdFinder.Resolve(id);
        }

        public static string GetHelpRootFolder()
        {
            var check = GetRootDir();
            var root = check != null
                ? Path.Combine(check, Software)
                : Environment.CurrentDirectory;
            return Path.Combine(root, "help");
        }

        public static string GetProjectsFolder()
        {
            try
            {
                // Path.Combine throws when no root was found; the catch turns that into an empty
                // string.
                return Path.Combine(GetRootDir(), Configuration, Projects);
            }
            catch
            {
                return string.Empty;
            }
        }

        public static string GetProjectsImageFolder(string rootDir = null, bool isRemote = false)
        {
            return isRemote
                ? Path.Combine(rootDir ?? GetRootDir(), GetAppSystem(), Configuration, Projects, Images)
                : Path.Combine(rootDir ?? GetRootDir(), Configuration, Projects, Images);
        }

        public static string GetRandomBatchFile()
        {
            // Creates an empty file with a GUID name, e.g. <temp>\gardenor\<guid>.bat, so each
            // call gets a new existing file.
            return CreateFile(".bat");
        }

        public static string GetRandomTempFile()
        {
            return CreateFile(".tmp");
        }

        public static string GetRootInformationDir()
        {
            return Path.Combine(GetRootDir(), MessageFolder);
        }

        public static string GetTempFolder()
        {
            // The gardenor subfolder is created on every call; CreateDirectory does nothing if it
            // already exists.
            var tempPath = Path.Combine(Path.GetTempPath(), TempSubFolder);
            Directory.CreateDirectory(tempPath);
            return tempPath;
        }

        public static string GetUnitsFolder(string dir = null)
        {
            // Passing dir searches upward from it without touching the cached root.
            return Path.Combine(GetRootDir(dir), Configuration, "units");
        }

        public static void ReadIds()
        {
            // The first call only constructs the finder; later calls ask the existing instance to
            // read its ids again.
            if (_helpIdFinder == null)
                _helpIdFinder = new GTHelpIdFinder();
            else
                _helpIdFinder.ReadIds();
        }

        public static void SetAppData(string newAppData)
        {
            // Environment variables such as %LOCALAPPDATA% are expanded before the folder is
            // created.
            var gtAppData = Environment.ExpandEnvironmentVariables(newAppData);
            if (!Directory.Exists(gtAppData)) Directory.CreateDirectory(gtAppData);
            // Changes APPDATA for this process only, so later GetFolderPath calls and child
            // processes see the new value.
            Environment.SetEnvironmentVariable("APPDATA", gtAppData);
            _appData = gtAppData;
        }

        public static void SetUserHome(string userHome)
        {
            _userHome = Environment.ExpandEnvironmentVariables(userHome);
            // Guarantees a trailing separator, e.g. D:\home becomes D:\home\.
            _userHome = _userHome.EndsWith(Path.DirectorySeparatorChar.ToString())
                ? _userHome
                : _userHome + Path.DirectorySeparatorChar;
            Environment.SetEnvironmentVariable("HOME", _userHome);
        }

        public static Visibility ShowAppSystemImage()
        {
            // ShowAppSystemImage and ShowAppSystemText are opposites: exactly one of them is
            // Visible for any state of the image folder.
            return GetAppSystemImage().IsEmpty() ? Visibility.Collapsed : Visibility.Visible;
        }

        public static Visibility ShowAppSystemText()
        {
            return GetAppSystemImage().IsEmpty() ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        ///     Gets the current configuration path as defined in the environment variable 'APPDATA'
        /// </summary>
        internal static string GetAppData()
        {
            // IsPath only checks that a FileInfo can be built from the string; an unset or
            // rejected value falls back to the system ApplicationData folder.
            return !_appData.IsEmpty() && IsPath(_appData)
                ? _appData
                : Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        }

        internal static IEnumerable<string> GetCurrentUnitFolders()
        {
            if (GTAbstractGlobals.CurrentUnits.Count == 0) return new List<string>(0);
            var paths = new List<string>(GTAbstractGlobals.CurrentUnits.Count);
            paths.AddRange(GTAbstractGlobals.CurrentUnits.Select(u => Path.Combine(GetUnitsFolder(), u.Unit.TxtConfigPath)));
            return paths;
        }

        internal static string GetDatabaseFile(string dbFileName = DefaultDatabase, string rootFolder = null,
            bool isRemote = false)
        {
            return Path.Combine(GetDatabaseFolder(rootFolder, isRemote), dbFileName);
        }

        internal static string GetDataLib()
        {
            // The datalib folder is a sibling of the install root, not inside it.
            return Path.Combine(Directory.GetParent(GetRootDir()).FullName, DataLib);
        }

        internal static string GetExecutable(string rootDir = null)
        {
            return Path.Combine(rootDir ?? GetRootDir(), Software, Executable);
        }

        internal static string GetExitLoggerFolder()
        {
            return Path.Combine(GetRootDir(), UserData, ExitLogger);
        }

        internal static string GetInstallDepot()
        {
            string dir;
            try
            {
                // Looks two levels above the current directory, e.g. C:\Apps\Gardenor\software
                // gives C:\Apps\installdepot, and returns that folder when it exists.
                dir = GTFileUtil.DirectoryExists(Path.Combine(Directory.GetParent(Directory.GetParent(Environment.CurrentDirectory).FullName).FullName, InstallDepot))
                ? Path.Combine(Directory.GetParent(Directory.GetParent(Environment.CurrentDirectory).FullName).FullName, InstallDepot)
                : null;
                if (dir != null) return dir;
                // Then looks two levels above the base directory and likewise returns the
                // installdepot folder itself, matching the first branch.
                dir = GTFileUtil.DirectoryExists(Path.Combine(Directory.GetParent(Directory.GetParent(AppContext.BaseDirectory).FullName).FullName, InstallDepot))
                ? Path.Combine(Directory.GetParent(Directory.GetParent(AppContext.BaseDirectory).FullName).FullName, InstallDepot)
                : null;
            }
            catch
            {
                // Reached when a parent lookup fails, e.g. at a drive root where GetParent returns
                // null; the install root, or else the base directory's parent, is used.
                dir = GetRootDir() ?? Directory.GetParent(AppContext.BaseDirectory).FullName;
            }

            return dir;
        }

        internal static string GetLocalizationDir()
        {
            return Path.Combine(AppContext.BaseDirectory, GlobalizeDir);
        }

        internal static string GetProjectFolder(this string projectDir)
        {
            return Path.Combine(GetProjectsFolder(), projectDir);
        }

        internal static string GetRootDir(string dir = null)
        {
            if (dir != null) return SearchForRootDir(dir);

            if (_rootDir != null) return _rootDir;

            // Tried in order: current directory, application base directory, then the folder of
            // this assembly; the first hit wins and is cached.
            _rootDir = SearchForRootDir(Environment.CurrentDirectory) ??
                         SearchForRootDir(AppContext.BaseDirectory) ??
                         SearchForRootDir(Path.GetDirectoryName(Assembly.GetAssembly(typeof(GTAppUtil)).Location));

            return _rootDir;
        }

        internal static string GetStandardFolder()
        {
            return Path.Combine(GetRootDir(), Configuration, Standard);
        }

        internal static string GetUserData(string syncServerDir = null)
        {
            return Path.Combine(syncServerDir ?? GetRootDir(), UserData, Environment.UserName);
        }

        internal static string GetUserFolder(bool allUsers = false)
        {
            // allUsers selects the shared userdata\allusers folder instead of the per-user one.
            return allUsers
                ? Path.Combine(GetRootDir(), UserData, AllUsers)
                : Path.Combine(GetRootDir(), UserData, Environment.UserName);
        }

        internal static string GetUserHome()
        {
            // Same rule as GetAppData: the value from SetUserHome wins unless unset or rejected,
            // otherwise the user profile folder.
            return !_userHome.IsEmpty() && IsPath(_userHome)
                ? _userHome
                : Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        }

        static void CheckNewImages(string imagePathWithoutExtension)
        {
            try
            {
                // The .~tmp files are applied before the .new ones, so when both exist for one
                // extension the .new file ends up as the final image; an exception stops the
                // remaining steps.
                CopyNewImage(imagePathWithoutExtension, ".jpg.~tmp", ".jpg");
                CopyNewImage(imagePathWithoutExtension, ".png.~tmp", ".png");
                CopyNewImage(imagePathWithoutExtension, ".gif.~tmp", ".gif");
                CopyNewImage(imagePathWithoutExtension, ".jpg.new", ".jpg");
                CopyNewImage(imagePathWithoutExtension, ".jpg.new", ".jpg");
                CopyNewImage(imagePathWithoutExtension, ".png.new", ".png");
                CopyNewImage(imagePathWithoutExtension, ".gif.new", ".gif");
            }
            catch
            {
                // ignored
            }
        }

        static void CopyNewImage(string file,string newFile,string fileext)
        {
            if (!File.Exists(file + newFile)) return;
            // The old image is deleted first because File.Move fails when the destination exists;
            // File.Delete does nothing when the target is missing.
            File.Delete(file + fileext);
            File.Move(file + newFile, file + fileext);
        }

        static string CreateFile(string extension)
        {
            Directory.CreateDirectory(GetTempFolder());
            var file = Path.Combine(GetTempFolder(), Guid.NewGuid().ToString() + extension);
            using (File.Create(file))
            {
                return file;
            }
        }

        static string GetRemoteUserFolder(string syncServerDir = null)
        {
            return Path.Combine(syncServerDir ?? GetRootDir(), GetAppSystem(), ServerOnly, UserData, Environment.UserName);
        }

        static bool IsPath(string path)
        {
            try
            {
                var info = new FileInfo(path);
                return info != null;
            }
            catch
            {
                return false;
            }
        }

        static string SearchExportUtil(string dir)
        {
            if (dir == null) return null;

            // The software subfolder is checked before the directory itself.
            if (File.Exists(Path.Combine(dir,  Software, ExportDll))) return Path.Combine(dir,  Software, ExportDll);

            return File.Exists(Path.Combine(dir, ExportDll)) ? Path.Combine(dir, ExportDll) : null;
        }

        static string SearchForRootDir(string dir)
        {
            // Climbs toward the drive root until a folder containing software\GARDENOR.exe is found;
            // returns null when none is.
            while (dir != null)
            {
                if (File.Exists(Path.Combine(dir, Software, Executable)))
                {
                    break;
                }

                dir = Directory.GetParent(dir)?.FullName;
            }

            return dir;
        }
    }
}
