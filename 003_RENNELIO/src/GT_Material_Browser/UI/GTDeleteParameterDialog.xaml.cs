/*
 * Code-behind only loads this control's XAML; all content is defined there.
 */
using System.Windows.Controls;

namespace GT_Material_Browser.UI {
    public partial class GTDeleteParameterDialog : UserControl {
        public GTDeleteParameterDialog() {
            InitializeComponent();
        }
    }
}
