using System.ComponentModel;

namespace GT_Material_Browser.Daten
{
    /// <summary>
    /// One parameter of the loaded files as listed beside them; ticking it shows it as a column.
    /// Public with a parameterless constructor, so the ticked ones are kept in the XML user
    /// settings (ParameterSetting).
    /// </summary>
    public class GTListParameter : INotifyPropertyChanged
    {
        private bool _selected;

        public string Name { get; set; }

        /// <summary>
        /// The types found in the files, comma-separated when they differ, e.g. "Real, String".
        /// </summary>
        public string Type { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Name of the brush the entry is marked with: LightGray, Red or White.
        /// </summary>
        public string Color { get; set; }

        /// <summary>
        /// Display position of the parameter's column.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Raises PropertyChanged, which adds or removes the parameter's column.
        /// </summary>
        public bool Selected
        {
            get => _selected;
            set
            {
                _selected = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Selected)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
