/*
 * Distinguishes folder from file items; the explicit values are 0 and 1.
 */
namespace Shared.Sync {
    public enum GTSyncItemType {
        Folder = 0,
        File = 1
    }
}
