/*
 * Editable name and value pair attached to a system environment by IntSystemEnvId. Like
 * GTTblProjectEnvAddDto, each setter goes through SetProperty.
 */
using Shared.ViewModel;

namespace GARDENOR.Shared.DB.DTO
{
    public class GTTblSystemEnvAddDto : GTBindableBaseNoValidation
    {
        /// <summary>
        /// The record's own id, which, unlike the environment link, is not nullable.
        /// </summary>
        private long _intSystemEnvAddId;

        public long IntSystemEnvAddId
        {
            get => _intSystemEnvAddId;
            set => SetProperty(ref _intSystemEnvAddId, value);
        }

        /// <summary>
        /// Nullable, so a pair need not reference a system environment.
        /// </summary>
        private long? _intSystemEnvId;

        public long? IntSystemEnvId
        {
            get => _intSystemEnvId;
            set => SetProperty(ref _intSystemEnvId, value);
        }

        private string _txtParam;

        public string TxtParam
        {
            get => _txtParam;
            set => SetProperty(ref _txtParam, value);
        }

        private string _txtParamValue;

        public string TxtParamValue
        {
            get => _txtParamValue;
            set => SetProperty(ref _txtParamValue, value);
        }
    }
}
