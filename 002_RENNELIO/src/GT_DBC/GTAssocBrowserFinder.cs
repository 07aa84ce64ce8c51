/*
 * Asks the Windows shell, through Shlwapi's AssocQueryString, for the string registered for a file
 * or extension, such as the path of its executable. The public wrapper calls the native function
 * twice. The first call passes no buffer and only learns the needed length. The second call passes
 * a buffer of that size. If either call returns a code other than the one expected, the wrapper
 * throws InvalidOperationException.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace GT_DBC
{
    /// <summary>
    /// Looks up the program associated with a file type (e.g. the browser for html help)
    /// </summary>
    internal class GTAssocBrowserFinder
    {

        #region enums

        /// <summary>
        /// Bit flags for the native flags argument; Init_ByExeName and Open_ByExeName share 0x2.
        /// The wrapper always passes None.
        /// </summary>
        [Flags]
        public enum AssocF
        {
            None = 0,
            Init_NoRemapCLSID = 0x1,
            Init_ByExeName = 0x2,
            Open_ByExeName = 0x2,
            Init_DefaultToStar = 0x4,
            Init_DefaultToFolder = 0x8,
            NoUserSettings = 0x10,
            NoTruncate = 0x20,
            Verify = 0x40,
            RemapRunDll = 0x80,
            NoFixUps = 0x100,
            IgnoreBaseClass = 0x200,
            Init_IgnoreUnknown = 0x400,
            Init_Fixed_ProgId = 0x800,
            Is_Protocol = 0x1000,
            Init_For_File = 0x2000
        }

        /// <summary>
        /// Selects which associated string to query; numbering starts at 1 and counts up, so
        /// Executable is 2 and Max, 24, marks the end.
        /// </summary>
        public enum AssocStr
        {
            Command = 1,
            Executable,
            FriendlyDocName,
            FriendlyAppName,
            NoOpen,
            ShellNewValue,
            DDECommand,
            DDEIfExec,
            DDEApplication,
            DDETopic,
            InfoTip,
            QuickTip,
            TileInfo,
            ContentType,
            DefaultIcon,
            ShellExtension,
            DropTarget,
            DelegateExecute,
            Supported_Uri_Protocols,
            ProgID,
            AppID,
            AppPublisher,
            AppIconReference,
            Max
        }

        #endregion


        #region interface

        /// <summary>
        /// Unicode marshaling passes the strings as UTF-16; pcchOut carries the buffer size in
        /// characters in and the written or needed length out.
        /// </summary>
        [DllImport("Shlwapi.dll", EntryPoint = "AssocQueryString", CharSet = CharSet.Unicode)]
        public static extern uint AssocQueryString(AssocF flags, AssocStr str, string pszAssoc, string pszExtra, [Out] StringBuilder pszOut, ref uint pcchOut);

        /// <summary>
        /// Returns the associated string (e.g. executable) for the given file or extension
        /// </summary>
        /// <param name="association"></param>
        /// <param name="extension"></param>
        /// <returns></returns>
        public static string AssocQueryString(AssocStr association, string extension)
        {
            // HRESULT codes the two calls must return: S_FALSE from the size query and S_OK from
            // the fill.
            const uint S_OK = 0;
            const uint S_FALSE = 1;

            uint length = 0;

            // first call only asks for the needed buffer size
            if (AssocQueryString(AssocF.None, association, extension, null, null, ref length) != S_FALSE)
            {
                throw new InvalidOperationException("Could not determine associated string");
            }

            // The length from the size query already counts the terminating null, so this capacity
            // fits the whole result.
            StringBuilder builder = new StringBuilder((int)length);

            if (AssocQueryString(AssocF.None, association, extension, null, builder, ref length) != S_OK)
            {
                throw new InvalidOperationException("Could not determine associated string");
            }

            return builder.ToString();
        }

        #endregion

    }
}
