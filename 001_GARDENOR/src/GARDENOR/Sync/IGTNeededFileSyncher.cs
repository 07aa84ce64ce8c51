namespace GARDENOR.Sync
{
    /// <summary>
    /// Marks a syncher that still runs in the first sync when a restart is needed.
    /// </summary>
    public interface IGTNeededFileSyncher
    {
    }
}
