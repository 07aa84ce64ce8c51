/*
 * Base for status bar view models that holds a bindable InfoMessage. It reports no validation
 * errors: Error is empty and the per-column indexer returns null. ChangeSetting is a no-op.
 */
namespace RENNELIO.ViewModel
{
    public abstract class GTAbstractStatusBarModelView 
        : GT_Material_Browser.ViewModel.Base.GTBindableBase
    {
        private string _infoMessage;

        public override string Error => string.Empty;

        public string InfoMessage
        {
            get => _infoMessage;
            set => SetProperty(ref _infoMessage, value);
        }

        public override string this[string columnName] => null;

        protected GTAbstractStatusBarModelView()
        {
        }

        protected override void ChangeSetting(string propertyName)
        {
        }
    }
}
