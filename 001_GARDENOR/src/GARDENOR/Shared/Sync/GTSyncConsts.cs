/*
 * String key constants. Const values are compiled into each caller, so a change only takes effect
 * once those callers are rebuilt.
 */
namespace GARDENOR.Shared.Sync
{
    public static class GTSyncConsts
    {
        public const string Destination = "destination";
        public const string Type = "type";
    }
}
