/*
 * Variant with no validation: every column reports an empty error and changes need no hook.
 */
namespace Shared.ViewModel
{
    public abstract class GTBindableBaseNoValidation : GTBindableBase
    {
        /// <summary>
        /// Has no setter and is never assigned, so it stays null.
        /// </summary>
        public override string Error { get; }

        public override string this[string columnName] => string.Empty;

        protected override void ChangeSetting<T>(string propertyName, T oldValue)
        {
        }
    }
}
