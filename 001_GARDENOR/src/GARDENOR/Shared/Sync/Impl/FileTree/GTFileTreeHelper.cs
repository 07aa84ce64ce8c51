/*
 * Loads a zipped JSON description of a file tree and flattens it into the static Folders and Files
 * lists. The zip is copied from the given folder into a local folder when it is missing there or
 * GTFileUtil.IsDifferent reports a difference. The first entry of the local copy is then decoded
 * and walked recursively. The lists are shared static state, so callers read them after a Read
 * call returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Newtonsoft.Json;
using Shared.Sync;
using Shared.Util;

namespace GARDENOR.Shared.Sync.Impl.FileTree
{
    public static class GTFileTreeHelper
    {
        public static List<GTFileInfo> Files { get; private set; }
        public static List<string>     Folders      { get; private set; }

        private const string GardenorFileTreeStructure = "gardenor_filetree_structure.zip";

        /// <summary>
        /// Unlike ReadMetaFile, this method does not recreate Files and Folders, so results are
        /// appended to the current lists, which must already exist. It also returns before creating
        /// the local folder when the source zip is absent.
        /// </summary>
        public static void ReadDataLibMetaFile(string path, string local)
        {
            var localeZip  = Path.Combine(local, GardenorFileTreeStructure);
            var configFile = Path.Combine(path, GardenorFileTreeStructure);
            if (!File.Exists(configFile)) return;

            if(!GTFileUtil.DirectoryExists(local)) Directory.CreateDirectory(local);
            if (!File.Exists(localeZip) || (File.Exists(localeZip) && GTFileUtil.IsDifferent(new FileInfo(configFile), new FileInfo(localeZip))))
                File.Copy(configFile, localeZip, true);

            var metaData = JsonConvert.DeserializeObject<GTMetaData>(ReadZipFile(localeZip));
            GetAllFilesAndFolders(metaData, Path.GetDirectoryName(path), Directory.GetParent(path).FullName);
        }

        public static void ReadMetaFile(string path, string local)
        {
            // The lists are reset before the existence check, so a missing zip leaves them empty
            // rather than holding an earlier result.
            Folders     = new List<string>();
            Files       = new List<GTFileInfo>();


            if (!GTFileUtil.DirectoryExists(local)) Directory.CreateDirectory(local);
            var localeZip = Path.Combine(local, GardenorFileTreeStructure);
            var configFile = Path.Combine(path, GardenorFileTreeStructure);
            if (!File.Exists(configFile)) return;
            
            if(!File.Exists(localeZip) || (File.Exists(localeZip) && GTFileUtil.IsDifferent(new FileInfo(configFile), new FileInfo(localeZip))))
                File.Copy(configFile, localeZip, true);

            var metaData= JsonConvert.DeserializeObject<GTMetaData>(ReadZipFile(localeZip));
            // The root's name is combined with the parent of path: for path C:\lib\proj and root
            // name "proj", the first folder is C:\lib\proj and file entries get C:\lib as their
            // root.
            GetAllFilesAndFolders(metaData, Path.GetDirectoryName(path), Directory.GetParent(path).FullName);
        }

        /// <summary>
        /// Every item that is not a File is treated as a folder and recursed into with its own path
        /// as the new source, while root stays the same for files at any depth.
        /// </summary>
        private static void GetAllFilesAndFolders(GTMetaData metaData, string source, string root)
        {

            var content = Path.Combine(source, metaData.Name);
            Folders.Add(content);
            foreach (var data in metaData.Data)
            {
                switch (data.Type)
                {
                    case GTSyncItemType.File:
                        Files.Add(new GTFileInfo(data, root));
                        break;
                    default:
                        GetAllFilesAndFolders(data, content, root);
                        break;
                }
            }
        }

        /// <summary>
        /// Reads the whole archive into memory and returns the UTF-8 text of its first entry only.
        /// An empty file or an archive without entries gives an empty string.
        /// </summary>
        private static string ReadZipFile(string file)
        {
            using (var fs = File.OpenRead(file))
            {
                var data = new byte[fs.Length];
                var bytesRead = fs.Read(data, 0, (int)fs.Length);
                if (bytesRead <= 0) return string.Empty;
                using (var stream = new MemoryStream(data))
                {
                    using (var zip = new ZipArchive(stream))
                    {
                        var entry = zip.Entries.FirstOrDefault();
                        if(entry == null) return string.Empty;

                        using (var entrystream = entry.Open())
                        {
                            using (MemoryStream ms = new MemoryStream())
                            {
                                entrystream.CopyTo(ms);
                                byte[] outBytes = ms.ToArray();
                                return System.Text.Encoding.UTF8.GetString(outBytes);
                            }
                        }
                    }
                }
            }
        }
    }
}
