/*
 * Shows license text from XAML, wrapped, with each literal backslash-n sequence turned into a real
 * line break.
 */
using System.Windows;
using System.Windows.Controls;

namespace GT_Material_Browser.UI {
    public partial class GTLicense : UserControl {
        public GTLicense() {
            InitializeComponent();

            license.TextWrapping = TextWrapping.Wrap;
            license.Text = license.Text.Replace("\\n", "\n");
        }
    }
}
