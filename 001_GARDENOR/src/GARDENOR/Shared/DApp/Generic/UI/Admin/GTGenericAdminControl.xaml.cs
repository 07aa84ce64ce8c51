/*
 * Admin user control code-behind whose AddToContent appends each given element, in call order, to
 * the ConfigContent panel from its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace GARDENOR.Shared.DApp.Generic.UI.Admin
{
    /// <summary>
    ///     Interaction logic for GTGenericAdminControl.xaml
    /// </summary>
    public partial class GTGenericAdminControl : UserControl
    {
        public GTGenericAdminControl()
        {
            InitializeComponent();
        }

        public void AddToContent(UIElement element)
        {
            ConfigContent.Children.Add(element);
        }
    }
}
