/*
 * Declares a single parameterless Reset operation for implementing types to provide.
 */
namespace GT_Material_Browser.ViewModel
{
    public interface IGTHasReset
    {
        void Reset();
    }
}
