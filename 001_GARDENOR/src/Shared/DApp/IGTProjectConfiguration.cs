namespace Shared.DApp
{
    /// <summary>
    /// A project's configuration (its DTO); the constraint of the project type parameters.
    /// </summary>
    public interface IGTProjectConfiguration
    {
    }
}
