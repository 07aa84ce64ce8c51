/*
 * Models one material file as a material name, parameters keyed by string, and Changed and Status
 * flags; setting either flag raises PropertyChanged so bound views refresh. Serialize writes a
 * text block that opens with the material name and then lists each parameter with a non-empty
 * serialized form. It then appends two fixed string parameters holding today's date and the
 * current user name. The result is written to FileName under the given directory, replacing any
 * existing file.
 */
using GT_Material_Browser.Daten;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;

namespace GT_Material_Browser.Daten
{
    public class GTMtlFile : INotifyPropertyChanged
    {
        public enum FileStatus
        {
            UNSET,
            OK,
            FAILURE_WHILE_READ
        }
        private bool _changed;

        public string FileName { get; }

        public string MaterialName { get; set; }

        public bool Changed
        {
            get => _changed;
            set
            {
                _changed = value;
                OnPropertyChanged(nameof(Changed));
            }
        }

        private FileStatus _status;

        public FileStatus Status
        {
            get => _status;
            set
            {
                _status = value;
                OnPropertyChanged(nameof(Status));
            }
        }

        /// <summary>
        /// Serialize walks Values in the dictionary's enumeration order, so the keys never appear
        /// in the output.
        /// </summary>
        public Dictionary<string, GTParameter> Parameter { get; set; } = new Dictionary<string, GTParameter>();

        public GTMtlFile(string fName, string mName)
        {
            FileName = fName;
            MaterialName = mName;
        }

        public GTMtlFile(string fName) : this(fName, "")
        {

        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void Serialize(string path)
        {
            StringBuilder bob = new StringBuilder();
            bob.AppendLine("ND_RelParSet_K01 = {");
            bob.AppendLine("");
            bob.AppendLine("Name = " + MaterialName);
            bob.AppendLine("");
            bob.AppendLine("PARAMETERS = ");
            foreach (GTParameter p in Parameter.Values)
            {
                // An empty result means the parameter's Value is null, so it is skipped; every
                // written block gets a trailing comma because the MAT_MODIFIED entries always
                // follow.
                if (p.Serialize() != "") bob.AppendLine(p.Serialize() + ",");
            }
            bob.AppendLine("{");
            bob.AppendLine("  Name = MAT_MODIFIED_ON");
            bob.AppendLine("  Type = String");
            // The quoted hyphens in the format string force literal dashes, giving year-month-day
            // regardless of the culture's date separator.
            bob.AppendLine("  Default = '" + DateTime.Today.ToString("yyyy'-'MM'-'dd") + "'");
            bob.AppendLine("},");
            bob.AppendLine("{");
            bob.AppendLine("  Name = MAT_MODIFIED_BY");
            bob.AppendLine("  Type = String");
            bob.AppendLine("  Default = '" + Environment.UserName + "'");
            bob.AppendLine("}");
            bob.AppendLine("");
            bob.AppendLine("}");
            // The false argument overwrites rather than appends, and Encoding.UTF8 makes
            // StreamWriter emit a byte-order mark first.
            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(System.IO.Path.Combine(path, FileName), false, Encoding.UTF8))
            {
                sw.Write(bob.ToString());
            }
        }
    }
}
