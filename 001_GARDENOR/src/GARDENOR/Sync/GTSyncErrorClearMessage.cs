/*
 * An empty message type; sending it through the default messenger makes each GTSyncResultHolder
 * empty its three result lists.
 */
namespace GARDENOR.Sync;

public class GTSyncErrorClearMessage
{
}
