/*
 * Status bar view model. The abstract base holds one bindable InfoMessage string with change
 * notification and reports no validation errors. GTStatusBarViewModel adds nothing and serves as
 * the concrete type to register.
 */
namespace RENNELIO.ViewModel
{ 
    public abstract class GTAbstractStatusBarModelView : GTBindableBase
    {
        private string _infoMessage;

        protected GTAbstractStatusBarModelView()
        {
        }

        public override string Error => string.Empty;

        public string InfoMessage
        {
            get => _infoMessage;
            set => SetProperty(ref _infoMessage, value);
        }

        public override string this[string columnName] => null;

        protected override void ChangeSetting(string propertyName)
        {
        }
    }

    public class GTStatusBarViewModel : GTAbstractStatusBarModelView
    {
        public GTStatusBarViewModel()
        {
        }
    }
}
