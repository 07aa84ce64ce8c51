/*
 * Abstract base for app view models that reports no validation errors: Error is always empty and
 * every per-column lookup returns null.
 */
using Shared.DApp;
using Shared.ViewModel;

namespace GARDENOR.Shared.DApp
{
    public abstract class GTAppViewModel : GTBindableBase, IGTAppViewModel
    {
        public override string Error
        {
            get { return string.Empty; }
        }

        public override string this[string columnName]
        {
            get { return null; }
        }
    }
}
