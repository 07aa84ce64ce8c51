/*
 * Settable snapshot of file details, filled either from a FileInfo on disk or from a GTMetaData
 * entry resolved against a source directory.
 */
using System;
using System.IO;

namespace Shared.Sync
{
    public class GTFileInfo
    {
        /// <summary>
        /// Reading info.Length throws FileNotFoundException when the file does not exist.
        /// </summary>
        public GTFileInfo(FileInfo info)
        {
            FullName = info.FullName;
            Length = info.Length;
            LastAccessTime = info.LastAccessTime;
            Name = info.Name;
            DirectoryName = info.DirectoryName;
            LastAccessTimeUtc = info.LastAccessTimeUtc;
            LastWriteTime = info.LastWriteTime;
            LastWriteTimeUtc = info.LastWriteTimeUtc;
        }

        /// <summary>
        /// Paths are rooted at source: source C:\sync, metadata directory docs and name a.txt give
        /// DirectoryName C:\sync\docs and FullName C:\sync\docs\a.txt; a rooted metadata directory
        /// makes Path.Combine drop source.
        /// </summary>
        public GTFileInfo(GTMetaData metaData, string source)
        {
            DirectoryName = Path.Combine(source, metaData.DirectoryName);
            FullName = Path.Combine(DirectoryName, metaData.Name);
            Length = metaData.Size;
            // LastWriteTime ends up as the metadata's LastWriteTime, because that assignment comes
            // after ChangeDate; LastAccessTime is not set here.
            LastWriteTime = metaData.ChangeDate;
            Name = metaData.Name;
            LastAccessTimeUtc = metaData.LastAccessTimeUtc;
            LastWriteTime = metaData.LastWriteTime;
            LastWriteTimeUtc = metaData.LastWriteTimeUtc;
        }

        public string DirectoryName { get; set; }
        public string FullName { get; set; }
        public DateTime LastAccessTime { get; set; }
        public DateTime LastAccessTimeUtc { get; set; }
        public DateTime LastWriteTime { get; set; }
        public DateTime LastWriteTimeUtc { get; set; }
        public long Length { get; set; }
        public string Name { get; set; }
    }
}
