/*
 * Names Quartz file-sync jobs by hashing the concatenated source and destination strings, and
 * holds two group name constants.
 */
namespace GARDENOR.Shared.Quartz
{
    static class GTJobNameGenerator
    {
        public const string FileSyncerGroup = "FileSyncer";
        public const string SyncController = "SyncController";

        public static string GetFileSyncerJobName(string source, string destination)
        {
            return (source + destination).GetHashCode().ToString();
        }
    }
}
