/*
 * Code-behind for a user control whose layout and bindings live entirely in its XAML.
 */
using System.Windows.Controls;

using GT_Material_Browser.Daten;
using RENNELIO;

namespace GT_Material_Browser.UI {
    public partial class GTAddParameterDialog : UserControl {
        public GTAddParameterDialog() {
            InitializeComponent();
        }
    }
}
