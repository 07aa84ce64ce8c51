/*
 * Holds one environment setting's key and value and the IsEquals flag the analysis page uses to
 * split rows, raising change notifications through SetProperty.
 */
using Shared.ViewModel;

namespace GARDENOR.Shared.DApp.Creo.Definitions.ConfigValidation.ViewModel
{
    public class GTEnvironmentSettingCompare : GTBindableBaseNoValidation
    {
        private bool _isEquals;

        private string _key;

        private string _value;

        public bool IsEquals
        {
            get => _isEquals;
            set => SetProperty(ref _isEquals, value);
        }

        public string Key
        {
            get => _key;
            set => SetProperty(ref _key, value);
        }

        public string Value
        {
            get => _value;
            set => SetProperty(ref _value, value);
        }

        /// <summary>
        /// Each assignment goes through its property setter, so change notification applies from
        /// construction on.
        /// </summary>
        public GTEnvironmentSettingCompare(string key, string value, bool isEquals)
        {
            Key = key;
            Value = value;
            IsEquals = isEquals;
        }
    }
}
