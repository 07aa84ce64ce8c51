namespace Shared.DApp.Interfaces
{
    /// <summary>
    /// A per-application license manager; GTProjectBuilder creates one of each implementation.
    /// </summary>
    public interface IGTDAppLicManager
    {
    }
}
