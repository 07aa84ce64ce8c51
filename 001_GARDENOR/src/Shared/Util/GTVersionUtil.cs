using System.Diagnostics;

namespace Shared.Util {
    public static class GTVersionUtil {
        public static long FileVersionFromExeToLong(string executable) => VersionToLong(GetFileVersionInfo(executable).FileVersion);

        public static long ProductVersionFromExeToLong(string executable) => VersionToLong(GetFileVersionInfo(executable).ProductVersion);

        public static long VersionToLong(string productVersion) {
            var splitted = productVersion.Split('.');
            return 10_000_000_000_000L * int.Parse(splitted[0]) + 1_000_000_000L * int.Parse(splitted[1]) + 100_000L * int.Parse(splitted[2]) +
                   int.Parse(splitted[3]);
        }

        private static FileVersionInfo GetFileVersionInfo(string executable) {
            // ReSharper disable once AssignNullToNotNullAttribute
            return FileVersionInfo.GetVersionInfo(executable);
        }
    }
}
