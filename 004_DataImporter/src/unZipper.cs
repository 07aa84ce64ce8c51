/*
 * Extracts every .zip file in the configured polling directory into its own new subfolder there,
 * then deletes each archive whether or not extraction succeeded. The returned flag is overwritten
 * for each archive, so it reflects only the last one processed and is false when no archive is
 * found.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace DataImporter
{
    class unZipper
    {
        public bool zipParser()
        {
            bool extract = false;
            var filesToExtract = Directory.GetFiles(CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_polling_dir"), "*.zip");
            foreach (var f in filesToExtract)
            {
                try
                {
                    // The subfolder name uses the current tick count, e.g.
                    // "_638000000000000000_zipContent", giving each archive a separate target.
                    var extractingPath = Path.Combine(CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_polling_dir"), "_" + DateTime.Now.Ticks + "_zipContent");
                    using (ZipArchive archive = System.IO.Compression.ZipFile.Open(f, ZipArchiveMode.Update))
                    {
                        System.IO.Compression.ZipFileExtensions.ExtractToDirectory(archive, extractingPath);
                    }
                    extract = true;
                }
                catch (Exception ex)
                {
                    extract = false;
                    sharedMethods.logger("ERROR: Could not extract file from ZIP-Archive" + "\r\n" + ex);
                }

                try
                {
                    // Deletion runs even after a failed extraction; its errors are logged and the
                    // loop continues.
                    sharedMethods.deleter(f);
                }
                catch (Exception ex)
                {
                    sharedMethods.logger(ex.ToString());
                }
            }
            
            return extract;
        }
    }
}
