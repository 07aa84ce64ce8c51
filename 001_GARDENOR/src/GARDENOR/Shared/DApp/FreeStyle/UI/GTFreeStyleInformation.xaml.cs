/*
 * Hosts the free-style information view; the given view model becomes the DataContext only after
 * InitializeComponent has created the controls that bind to it.
 */
using System.Windows.Controls;

namespace GARDENOR.Shared.DApp.FreeStyle.UI
{
    /// <summary>
    ///     Interaction logic for GTFreeStyleInformation.xaml
    /// </summary>
    public partial class GTFreeStyleInformation : UserControl
    {
        public GTFreeStyleInformation(GTFreeStyleInfoViewModel model)
        {
            InitializeComponent();
            DataContext = model;
        }
    }
}
