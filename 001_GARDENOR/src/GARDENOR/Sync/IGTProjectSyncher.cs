namespace GARDENOR.Sync
{
    /// <summary>
    /// Marks a syncher of project data; with ProjectSyncerOnly only these run.
    /// </summary>
    public interface IGTProjectSyncher
    {
    }
}
