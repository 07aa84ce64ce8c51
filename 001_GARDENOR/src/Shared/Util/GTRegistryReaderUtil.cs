using Microsoft.Win32;
using System;
using System.Collections.Generic;

namespace Shared.Util {
    public static class GTRegistryReaderUtil {
        /// <summary>
        /// Gives "" when the key exists but the value does not, and null when the key path itself
        /// is missing. A non-string value makes the cast throw.
        /// </summary>
        public static string GetKeyValue(string regPath, string keyName) => (string)Registry.GetValue(regPath, keyName, "");

        public static IEnumerable<string> GetSubKeyNames(RegistryKey key) => key?.GetSubKeyNames() ?? Array.Empty<string>();

        public static RegistryKey Read32BitHiveLocalMachine(string regPath) {
            // Opens the 64-bit view of HKEY_LOCAL_MACHINE and returns null when the subkey is
            // absent.
            var localMachineHive = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            return localMachineHive.OpenSubKey(regPath);
        }

        /// <summary>
        /// Falls back to the process's default HKLM view when the 64-bit view lacks the key.
        /// </summary>
        public static RegistryKey ReadLocalMachine(string regPath) => Read32BitHiveLocalMachine(regPath) ?? Registry.LocalMachine.OpenSubKey(regPath);

        internal static RegistryKey ReadCurrentUser(string regPath) => Registry.CurrentUser.OpenSubKey(regPath);
    }
}
