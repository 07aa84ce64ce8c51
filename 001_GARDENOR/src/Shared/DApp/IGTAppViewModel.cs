namespace Shared.DApp
{
    /// <summary>
    /// The view model of an application; the constraint of the view model type parameters.
    /// </summary>
    public interface IGTAppViewModel
    {
    }
}
