/*
 * Mutable description of a sync entry with size, times, a hash string and a type; child entries in
 * Data let entries form a tree.
 */
using System;
using System.Collections.Generic;

namespace Shared.Sync
{
    public class GTMetaData
    {
        public DateTime ChangeDate { get; set; }
        /// <summary>
        /// Starts as an empty list, so an entry without children still has a non-null Data.
        /// </summary>
        public List<GTMetaData> Data { get; set; } = new List<GTMetaData>();
        public string DirectoryName { get; set; }
        public string FullName { get; set; }
        public DateTime LastAccessTime { get; set; }
        public DateTime LastAccessTimeUtc { get; set; }
        public DateTime LastWriteTime { get; set; }
        public DateTime LastWriteTimeUtc { get; set; }
        public string Md5Hash { get; set; }
        public string Name { get; set; }
        public long Size { get; set; }
        public GTSyncItemType Type { get; set; }
    }
}
