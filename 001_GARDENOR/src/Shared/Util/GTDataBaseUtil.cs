/*
 * Lists SQLite database files. SearchForDBs passes the local database folder from GTAppUtil to
 * SearchDirectory, which filters and sorts that folder's files and returns an empty list on any
 * error.
 */
using Shared.Extensions;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Shared.Util
{
    internal static class GTDataBaseUtil
    {
        public static List<string> SearchDirectory(string dbDir)
        {
            List<string> dataBases;
            try
            {
                // A file is kept when its name passes StartsNotWith("pmm") and ends in .db or
                // sqlite, e.g. sut.db and a.sqlite; sorting uses the name after the last
                // backslash.
                dataBases = new List<string>(Directory
                    .EnumerateFiles(dbDir).Where(x =>
                        x.Substring(x.LastIndexOf("\\", System.StringComparison.Ordinal) + 1).StartsNotWith("pmm",
                            System.StringComparison.OrdinalIgnoreCase) &&
                        (x.EndsWith(".db", System.StringComparison.OrdinalIgnoreCase) ||
                         x.EndsWith("sqlite", System.StringComparison.OrdinalIgnoreCase)))
                    .OrderBy(x => x.Substring(x.LastIndexOf("\\", System.StringComparison.Ordinal) + 1)));
            }
            catch
            {
                dataBases = new List<string>(0);
            }

            return dataBases;
        }

        public static List<string> SearchForDBs()
        {
            return SearchDirectory(GTAppUtil.GetDatabaseFolder());
        }
    }
}
