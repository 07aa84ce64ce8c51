/*
 * Start page view model with no state; validation gives an empty string per column and null
 * overall.
 */
namespace RENNELIO.ViewModel
{
    internal class GTStartPageViewModel : GTBindableBase
    {
        protected override void ChangeSetting(string propertyName)
        {
        }

        public GTStartPageViewModel()
        {
        }

        public override string this[string columnName] => string.Empty;

        public override string Error => null;
    }
}
