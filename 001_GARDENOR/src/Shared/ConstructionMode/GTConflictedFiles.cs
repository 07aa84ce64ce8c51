/*
 * Holds a local and a remote version of a conflicting file. When the local one looks like text,
 * both files are loaded as line lists in parallel. Binary detection scans only the local file, and
 * when it counts as binary both line lists stay empty.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Shared.ConstructionMode
{
    internal class GTConflictedFiles
    {
        #region Constants

        private const char Bs = '\x0008';
        private const char Cr = '\r';
        private const char Nul = '\0';
        private const char Sub = '\x001A';

        #endregion


        #region Properties

        public List<string> LeftFileTxT { get; } = new List<string>();

        public bool HasBinaryContent { get; }

        public FileInfo LeftFile { get; }

        public List<string> RightFileTxT { get; } = new List<string>();

        public FileInfo RightFile { get; }

        #endregion


        #region Construction and Destruction

        public GTConflictedFiles(FileInfo localFile, FileInfo remoteFile)
        {
            LeftFile = localFile;
            RightFile = remoteFile;

            HasBinaryContent = IsBinary(localFile);

            if (HasBinaryContent)
                return;

            // Each file is read on its own task into its own list, so no list is written by two
            // tasks. Both waits finish before the constructor returns, and a read failure surfaces
            // from Wait as an AggregateException.
            Task l = Task.Run(() => LeftFileTxT.AddRange(File.ReadAllLines(localFile.FullName)));
            Task r = Task.Run(() => RightFileTxT.AddRange(File.ReadAllLines(remoteFile.FullName)));

            l.Wait();

            r.Wait();
        }

        #endregion


        private static bool IsBinary(FileInfo file)
        {
            long length = file.Length;

            // An empty file counts as text.
            if (length == 0L)
                return false;

            using (var stream = new StreamReader(file.FullName))
            {
                int ch;

                // Reads one character at a time with the reader's detected encoding and stops at
                // the first control character.
                while ((ch = stream.Read()) != -1)
                {
                    if (IsControlChar(ch))
                        return true;
                }
            }

            return false;
        }

        private static bool IsControlChar(int ch)
        {
            // Matches codes 1 to 7 and 14 to 25, excluding the named bounds themselves. NUL and
            // backspace through carriage return, which include tab and line feed, do not mark a
            // file as binary.
            return (ch > Nul && ch < Bs) || (ch > Cr && ch < Sub);
        }
    }
}
