using GARDENOR.Shared.DApp.Creo.Definitions.ConfigValidation;
using Shared.ViewModel;

namespace GARDENOR.Shared.DApp.Creo.App
{
    /// <summary>
    /// Class containing a config option
    /// </summary>
    public class GTPtcConfigOption : GTBindableBaseNoValidation
    {
        /// <summary>
        /// Is equals
        /// </summary>
        private bool _isEquals;

        /// <summary>
        /// Default option text
        /// </summary>
        public string DefaultOption { get; set; }

        /// <summary>
        /// The line number
        /// </summary>
        public int I { get; }

        /// <summary>
        /// Is default option
        /// </summary>
        public bool IsDefaultOption { get; set; }

        /// <summary>
        /// Whether it is equals to next option
        /// </summary>
        public bool IsEquals
        {
            get => _isEquals;
            // Goes through SetProperty so bound views can follow changes. The other settable
            // properties are plain auto-properties and raise no change notification.
            set => SetProperty(ref _isEquals, value);
        }

        /// <summary>
        /// Configuration id
        /// </summary>
        public string Key { get; }

        /// <summary>
        /// Nearest name
        /// </summary>
        public string NearestKey { get; set; }

        /// <summary>
        /// Nearest value
        /// </summary>
        public string NearestValue { get; set; }

        /// <summary>
        /// Path
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Validation
        /// </summary>
        public GTConfigValidationResult Validation { get; set; }

        /// <summary>
        /// Configuration value
        /// </summary>
        public string Value { get; }

        /// <summary>
        /// The constructor
        /// </summary>
        /// <param name="i"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <param name="path"></param>
        public GTPtcConfigOption(int i, string key, string value, string path)
        {
            I = i;
            Key = key;
            Value = value;
            // A new option counts as valid until a validation result is assigned.
            Validation = GTConfigValidationResult.Ok;
            Path = path;
            // Starts as not equal to the next option. The caller sets it after comparing
            // neighbours.
            IsEquals = false;
        }
    }
}
