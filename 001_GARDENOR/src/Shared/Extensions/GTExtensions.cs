/*
 * General extension methods used across the shared code: collection helpers, string tests and
 * rewrites, hashing, colour interpolation, and checks of the current Windows user's read and write
 * rights on a directory. IsWritable builds on IsReadable. When the access rules give no clear
 * allowance, it falls back to a drive-type query through GTDriveUtil that treats network and
 * unknown drives as writable.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Management;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using NLog;
using Shared.Sync;
using Shared.Util;

namespace Shared.Extensions
{
    public static class GTExtensions
    {
        public static void AddRange<T>(this ConcurrentQueue<T> @this, IEnumerable<T> toAdd)
        {
            if (@this == null)
                throw new ArgumentNullException("this");

            if (toAdd == null)
                throw new ArgumentNullException("toAdd");

            // Items are enqueued one by one in order, and other threads may enqueue their own
            // items in between.
            foreach (T item in toAdd)
                @this.Enqueue(item);
        }

        public static IEnumerable<GTFileInfo> AsGtFileInfo(this IEnumerable<FileInfo> infos)
        {
            // ToList creates every GTFileInfo immediately rather than during enumeration.
            return infos.Select(info => new GTFileInfo(info)).ToList();
        }

        public static string AsMd5Hash(this string s)
        {
            // Null or whitespace text gives the literal "empty". Other text is encoded with
            // Encoding.Default, so non-ASCII input can hash differently under different default
            // encodings. The result is the 16 digest bytes as uppercase hex pairs joined by
            // hyphens, 47 characters in all.
            return s.IsEmpty() ? "empty" : BitConverter.ToString(new MD5CryptoServiceProvider().ComputeHash(Encoding.Default.GetBytes(s)));
        }

        public static string AsPtcEnv(this string str)
        {
            // "HOME" gives "$HOME".
            return "$" + str;
        }

        public static string AsSystemEnv(this string str)
        {
            // "PATH" gives "%PATH%".
            return "%" + str + "%";
        }

        public static bool ContainsIgnoreCase(this IEnumerable<string> @this, string find)
        {
            if (find == null)
                throw new ArgumentNullException("find");

            if (@this == null)
                throw new ArgumentNullException("this");

            // Uses ordinal comparison that ignores case; null entries never match.
            return @this.Any(entry => find.Equals(entry, StringComparison.OrdinalIgnoreCase));
        }

        public static bool ContainsOne<T>(this List<T> @this, params T[] args)
        {
            if (@this == null)
                throw new ArgumentNullException("this");

            if (args == null)
                throw new ArgumentNullException("args");

            // True when at least one argument is in the list; passing no arguments gives false.
            return args.Any(@this.Contains);
        }

        public static bool HasNumberOrLetter(this string input)
        {
            // Null input makes Any throw ArgumentNullException.
            return input.Any(char.IsLetterOrDigit);
        }

        public static bool IsEmpty(this string str)
        {
            // Null, empty and whitespace-only strings all count as empty.
            return string.IsNullOrWhiteSpace(str);
        }

        public static bool IsReadable(this DirectoryInfo me)
        {
            bool readAllow = false;
            AuthorizationRuleCollection acl;
            WindowsIdentity identity;

            try
            {
                // Takes explicit and inherited rules keyed by security identifier, so they can be
                // compared with the current user's SID and token groups. Any failure to read them
                // counts as unreadable.
                acl = me.GetAccessControl().GetAccessRules(true, true, typeof(SecurityIdentifier));
                identity = WindowsIdentity.GetCurrent();
            }
            catch
            {
                return false;
            }

            string userSid = identity.User?.Value ?? string.Empty;
            // Only rules for the user or one of the user's groups are checked, in ACL order. If
            // the token has no group list, no rule matches and the result is false.
            foreach (FileSystemAccessRule rule in acl.Cast<FileSystemAccessRule>()
                .Where(rule => identity.Groups != null && (rule.IdentityReference.ToString() == userSid || identity.Groups.Contains(rule.IdentityReference))))
            {
                // FileSystemRights.Read is a combination, and HasFlag needs all of its bits. The
                // single read bits are listed as well, though, so a rule with any one of them
                // counts. The first matching deny rule ends the check with false.
                if ((rule.FileSystemRights.HasFlag(FileSystemRights.Read) ||
                     rule.FileSystemRights.HasFlag(FileSystemRights.ReadAndExecute) ||
                     rule.FileSystemRights.HasFlag(FileSystemRights.ReadAttributes) ||
                     rule.FileSystemRights.HasFlag(FileSystemRights.ReadData) ||
                     rule.FileSystemRights.HasFlag(FileSystemRights.ReadExtendedAttributes) ||
                     rule.FileSystemRights.HasFlag(FileSystemRights.ReadPermissions)) &&
                    rule.AccessControlType == AccessControlType.Deny)
                {
                    return false;
                }

                if ((rule.FileSystemRights.HasFlag(FileSystemRights.Read) ||
                     rule.FileSystemRights.HasFlag(FileSystemRights.ReadAndExecute) ||
                     rule.FileSystemRights.HasFlag(FileSystemRights.ReadAttributes) ||
                     rule.FileSystemRights.HasFlag(FileSystemRights.ReadData) ||
                     rule.FileSystemRights.HasFlag(FileSystemRights.ReadExtendedAttributes) ||
                     rule.FileSystemRights.HasFlag(FileSystemRights.ReadPermissions)) &&
                    rule.AccessControlType == AccessControlType.Allow)
                {
                    // An allow is remembered but does not stop the loop, so a later matching deny
                    // still returns false.
                    readAllow = true;
                }
            }

            return readAllow;
        }

        public static bool IsUncDrive(this string info)
        {
            try
            {
                // Path.Combine throws on characters it rejects, and that counts as not UNC.
                Path.Combine(info, "test");
            }
            catch
            {
                return false;
            }

            // \\server\share is a UNC path and gives true; C:\temp gives false.
            return (Uri.TryCreate(info, UriKind.Absolute, out Uri uri) && uri.IsUnc);
        }

        public static bool IsValidHttpUrl(this string url, bool httpsAllowed = true)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uriResult))
                return false;

            if (uriResult.Scheme == Uri.UriSchemeHttp)
                return true;

            return httpsAllowed && (uriResult.Scheme == Uri.UriSchemeHttps);
        }

        public static bool IsValidPath(this string pathString)
        {
            if (pathString == null)
                return false;

            // Forward slash is rejected along with the wildcard and quote characters. So "C:/temp"
            // fails while "C:\temp" passes, because backslash and colon are allowed.
            char[] invalidFilePathChars = { '/', '*', '?', '\"', '<', '>', '|' };

            // Splitting yields more than one part exactly when one of the rejected characters
            // occurs.
            if (pathString.Split(invalidFilePathChars).Length > 1)
                return false;

            Uri uri;
            return Uri.TryCreate(pathString, UriKind.RelativeOrAbsolute, out uri) && (uri != null);
        }

        public static bool IsWritable(this DirectoryInfo me, out bool writeAllow, out bool writeDeny)
        {
            writeAllow = false;
            writeDeny = false;

            AuthorizationRuleCollection acl;
            WindowsIdentity identity;

            try
            {
                acl = me.GetAccessControl().GetAccessRules(true, true, typeof(SecurityIdentifier));
                identity = WindowsIdentity.GetCurrent();
            }
            catch
            {
                return false;
            }

            // Selects rules the same way as IsReadable but checks write, attribute,
            // extended-attribute and append rights. The out parameters report what the rules said.
            string userSID = identity.User?.Value ?? string.Empty;
            foreach (FileSystemAccessRule rule in acl.Cast<FileSystemAccessRule>()
                .Where(rule => identity.Groups != null && (rule.IdentityReference.ToString() == userSID || identity.Groups.Contains(rule.IdentityReference))))
            {
                if ((rule.FileSystemRights.HasFlag(FileSystemRights.Write) ||
                     rule.FileSystemRights.HasFlag(FileSystemRights.WriteAttributes) ||
                     rule.FileSystemRights.HasFlag(FileSystemRights.WriteData) ||
                     rule.FileSystemRights.HasFlag(FileSystemRights.WriteExtendedAttributes) ||
                     rule.FileSystemRights.HasFlag(FileSystemRights.AppendData) ||
                     rule.FileSystemRights.HasFlag(FileSystemRights.WriteData)) &&
                    rule.AccessControlType == AccessControlType.Deny)
                {
                    // Deny usually overrides any Allow
                    writeDeny = true;

                    return false;
                }

                if ((rule.FileSystemRights.HasFlag(FileSystemRights.Write) ||
                     rule.FileSystemRights.HasFlag(FileSystemRights.WriteAttributes) ||
                     rule.FileSystemRights.HasFlag(FileSystemRights.WriteData) ||
                     rule.FileSystemRights.HasFlag(FileSystemRights.WriteExtendedAttributes) ||
                     rule.FileSystemRights.HasFlag(FileSystemRights.AppendData) ||
                     rule.FileSystemRights.HasFlag(FileSystemRights.WriteData)) &&
                    rule.AccessControlType == AccessControlType.Allow)
                {
                    writeAllow = true;
                }
            }

            // The single & evaluates IsReadable even when no write allowance was found. The method
            // returns true only when the directory is readable and a write allow matched.
            if (me.IsReadable() & writeAllow)
                return true;

            // Reached when no deny matched but the rules did not grant both reading and writing. A
            // network or unknown drive is then reported as writable, with writeAllow set.
            if (TestForMappedDrive(me.FullName))
            {
                writeAllow = true;
                writeDeny = false;

                return true;
            }

            return false;
        }

        public static float Lerp(this float start, float end, float amount)
        {
            // The amount is not clamped: from 10 to 20, amount 0.25 gives 12.5 and amount 1.5
            // gives 25.
            float difference = end - start;
            float adjusted = difference * amount;

            return start + adjusted;
        }

        /// <summary>
        /// Blends two colours channel by channel using the float Lerp.
        /// </summary>
        public static Color Lerp(this Color colour, Color to, float amount)
        {
            // start colours as lerp-able floats
            float sr = colour.R, sg = colour.G, sb = colour.B;

            // end colours as lerp-able floats
            float er = to.R, eg = to.G, eb = to.B;

            // lerp the colours to get the difference
            byte r = (byte)Lerp(sr, er, amount);
            // The byte cast truncates: a channel going from 0 to 255 at amount 0.5 gives 127.5,
            // stored as 127.
            byte g = (byte)Lerp(sg, eg, amount);
            // The three-argument FromArgb sets alpha to 255, so both inputs' alpha is ignored.
            // Channels stay within 0 to 255 only for amounts between 0 and 1.
            byte b = (byte)Lerp(sb, eb, amount);

            // return the new colour
            return Color.FromArgb(r, g, b);
        }

        public static string RemoveSpecialCharacters(this string str)
        {
            var sb = new StringBuilder();

            foreach (char c in str)
            {
                // Keeps ASCII digits, ASCII letters, dot, underscore and hyphen. Every other
                // character, including non-ASCII letters, becomes one space, so the length is
                // unchanged: "a/b é" gives "a b  ".
                if ((c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || c == '.' || c == '_' || c == '-')
                    sb.Append(c);
                else
                    sb.Append(" ");
            }

            return sb.ToString();
        }

        public static string RemoveSpecialCharactersWithReplace(this string str, char replace)
        {
            var sb = new StringBuilder();

            foreach (char c in str)
            {
                // Uses the same filter as RemoveSpecialCharacters, with the given character as the
                // replacement: '_' turns "a b" into "a_b".
                if ((c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || c == '.' || c == '_' || c == '-')
                    sb.Append(c);
                else
                    sb.Append(replace);
            }

            return sb.ToString();
        }

        public static bool StartsNotWith(this string @this, string value, StringComparison comparisonType)
        {
            return !@this.StartsWith(value, comparisonType);
        }

        public static bool StartsNotWith(this string @this, string value, bool ignoreCase, System.Globalization.CultureInfo culturee)
        {
            return !@this.StartsWith(value, ignoreCase, culturee);
        }

        public static bool StartsNotWith(this string @this, string value)
        {
            // Uses the culture-sensitive string.StartsWith of the current culture.
            return !@this.StartsWith(value);
        }

        public static bool StartsWith(this string s, IEnumerable<string> list)
        {
            // Null text or an empty list gives false. For a single string argument, string's own
            // StartsWith overload is chosen, so this extension applies only to sequences. Each
            // prefix check is culture-sensitive.
            return s != null && list.Any(s.StartsWith);
        }

        private static bool TestForMappedDrive(string fullName)
        {
            try
            {
                DriveType pathType = GTDriveUtil.GetPathDriveType(fullName);

                // An unknown drive type is treated the same as a network drive.
                return pathType == DriveType.Network || pathType == DriveType.Unknown;
            }
            catch(ManagementException ex)
            {
                // Only management errors are caught; they are logged at debug level and give
                // false. Other exceptions reach the caller.
                Logger.Debug(ex);
            }

            return false;
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
