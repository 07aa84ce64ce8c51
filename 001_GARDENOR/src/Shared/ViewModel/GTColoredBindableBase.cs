using System.Windows.Media;

namespace Shared.ViewModel
{
    /// <summary>
    /// Bindable base with a background brush built from a colour string; reports no validation
    /// errors and keeps no setting unless a subclass overrides that.
    /// </summary>
    public abstract class GTColoredBindableBase : GTBindableBase
    {
        private SolidColorBrush _customBackground;

        /// <summary>
        /// Null while the colour string is empty or not understood by BrushConverter.
        /// </summary>
        public SolidColorBrush CustomBackground
        {
            get => _customBackground;
            set => SetProperty(ref _customBackground, value);
        }

        public override string Error => string.Empty;

        public override string this[string columnName] => string.Empty;

        protected override void ChangeSetting<O>(string propertyName, O oldValue)
        {
        }

        protected void SetCustomBackground(string color)
        {
            try
            {
                CustomBackground = string.IsNullOrEmpty(color) ? null : (SolidColorBrush) new BrushConverter().ConvertFrom(color);
            }
            catch
            {
                CustomBackground = null;
            }
        }
    }
}
