namespace RENNELIO.ViewModel
{
    /// <summary>
    /// Bindable base that reports no validation errors; ChangeSetting is left to subclasses.
    /// </summary>
    public abstract class GTBindableBaseNoValidation : GTBindableBase
    {
        public override string Error => string.Empty;

        public override string this[string columnName] => null;
    }
}
