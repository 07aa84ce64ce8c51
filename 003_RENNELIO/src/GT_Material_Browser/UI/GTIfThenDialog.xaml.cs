/*
 * Code-behind only loads this control's XAML; all content is defined there.
 */
using System.Windows.Controls;
using RENNELIO;

namespace GT_Material_Browser.UI {
    public partial class GTIfThenDialog : UserControl {
        public GTIfThenDialog() {
            InitializeComponent();
        }
    }
}
