/*
 * Internal contract for view models that load their own data.
 */
namespace Shared.ViewModel {
    internal interface IGTHasFetch {
        void FetchData();
    }

}
