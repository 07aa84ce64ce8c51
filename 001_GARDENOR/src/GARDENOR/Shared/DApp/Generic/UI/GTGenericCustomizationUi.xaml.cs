/*
 * Code-behind that only loads its XAML; GTAbstractProject.CreateViewModel creates it on the UI
 * thread.
 */
using System.Windows.Controls;

namespace GARDENOR.Shared.DApp.Generic.UI
{
    /// <summary>
    ///     Interaktionslogik für GTGenericCustomizationUi.xaml
    /// </summary>
    public partial class GTGenericCustomizationUi : UserControl
    {
        public GTGenericCustomizationUi()
        {
            InitializeComponent();
        }
    }
}
