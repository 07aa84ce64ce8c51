/*
 * Editable name and value pair attached to a project by IntProjectId. Each property keeps its own
 * backing field and routes assignment through the base class's SetProperty.
 */
using Shared.ViewModel;

namespace GARDENOR.Shared.DB.DTO
{
    public class GTTblProjectEnvAddDto : GTBindableBaseNoValidation
    {
        private long _intProjectEnvAddId;

        public long IntProjectEnvAddId
        {
            get => _intProjectEnvAddId;
            set => SetProperty(ref _intProjectEnvAddId, value);
        }

        /// <summary>
        /// Nullable, so a pair can exist without a project reference.
        /// </summary>
        private long? _intProjectId;

        public long? IntProjectId
        {
            get => _intProjectId;
            set => SetProperty(ref _intProjectId, value);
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
