/*
 * Sync mechanisms; FileSystem is implicitly 0 and FileListGenerator 1.
 */
using Shared.Enums.Attributes;

namespace Shared.Enums.SUT {
    public enum GTSyncType {


        [GTDisplayName("Sync_Type_File_System")]
        FileSystem,
        [GTDisplayName("Sync_Type_File_Service")]
        FileListGenerator
    }
}
