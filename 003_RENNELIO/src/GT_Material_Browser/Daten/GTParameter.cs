/*
 * Holds one named material parameter whose Value setter marks it Changed and raises
 * PropertyChanged. SetValueWithoutChange fills the value silently, without touching Changed or
 * raising any event. Unset stores a colour name, and NotRed reports whether that name is anything
 * but "Red". Serialize renders the parameter as a braced block, or as an empty string when Value
 * is null, which the containing file uses to skip it.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;

namespace GT_Material_Browser.Daten
{
    public class GTParameter : INotifyPropertyChanged
    {
        private string _value;
        private bool _changed;

        public string Name { get; set; }
        public string Type { get; set; }
        public string Description { get; set; }
        public string Access { get; set; }
        public string Value
        {
            get => _value;
            set
            {
                // Changed is only ever raised to true here, never cleared, and assigning an equal
                // value leaves it untouched; PropertyChanged for Value still fires either way.
                if (_value != value)
                {
                    Changed = true;
                }
                _value = value;
                OnPropertyChanged(nameof(Value));
            }
        }

        private string _unset = "White";
        public string Unset
        { get => _unset; set
            {
                _unset = value;
                OnPropertyChanged(nameof(Unset));
            }
        }

        public bool NotRed
        {
            get
            {
                // Only the exact string "Red" yields false, so "red" or null count as not red.
                if (Unset != "Red") return true;
                return false;
            }
        }

        /// <summary>
        /// Writes the field directly, so Changed keeps its state and no PropertyChanged is raised.
        /// </summary>
        public void SetValueWithoutChange(string value)
        {
            _value = value;
        }

        public bool Changed
        {
            get => _changed;
            set
            {
                _changed = value;
                OnPropertyChanged("Changed");
            }
        }

        public GTParameter()
        {
        }


        public GTParameter(string _name)
        {
            Name = _name;
        }

        public override string ToString()
        {
            // Returns the raw Value, which is null until a value is set.
            return Value;
        }

        public string Serialize()
        {
            StringBuilder bob = new StringBuilder();
            if (Value != null)
            {
                bob.AppendLine("{");
                bob.AppendLine("  Name = " + Name);
                if (Type != null)
                {
                    bob.AppendLine("  Type = " + Type);
                }
                // Only Type "String" gets quoted, so Value abc gives Default = 'abc', while a
                // numeric 5 stays Default = 5.
                if (Type == "String")
                {
                    bob.AppendLine("  Default = '" + Value + "'");
                }
                else
                {
                    bob.AppendLine("  Default = " + Value);
                }
                if (Access != null)
                {
                    bob.AppendLine("  Access = " + Access);
                }
                if (!string.IsNullOrWhiteSpace(Description))
                {
                    bob.AppendLine("  Description = " + Description);
                }
                // Append rather than AppendLine leaves the closing brace unterminated, so the
                // caller's comma lands directly after it.
                bob.Append("}");
            }
            return bob.ToString();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
