/*
 * Holds a right group's display name and WPF colour for binding, and reports no validation errors
 * for any column.
 */
using Shared.ViewModel; using System.Windows.Media;
namespace GARDENOR.Shared.DB.DTO
{
    public class GTUserRightGroupDto : GTBindableBase
    {
        public override string Error { get; }
        /// <summary>
        /// A SolidColorBrush is a WPF Freezable, so an unfrozen brush can only be used on the
        /// thread that created it.
        /// </summary>
        public SolidColorBrush GroupColor { get => _groupColor; set => SetProperty(ref _groupColor, value); }
        public string GroupName { get => _groupName; set => SetProperty(ref _groupName, value); }
        public override string this[string columnName] => string.Empty;
        protected override void ChangeSetting<O>(string propertyName, O oldValue) { }
        private SolidColorBrush _groupColor;
        private string _groupName;
    }
}
