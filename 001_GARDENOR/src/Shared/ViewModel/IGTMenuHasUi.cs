/*
 * Internal contract for menu entries that carry a settable UI object.
 */
namespace Shared.ViewModel {
    internal interface IGTMenuHasUi {
        object Ui { get; set; }

    }
}
