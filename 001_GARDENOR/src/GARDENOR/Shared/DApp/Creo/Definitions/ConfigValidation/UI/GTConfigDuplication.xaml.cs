/*
 * Shows the configuration entries from the analysis model, leaving out the "mapkey" key, as a list
 * grouped by key so that entries sharing a key appear together. The view model becomes both the
 * page's DataContext and the list's source, and the grouping and the text filter both act on that
 * source's default collection view.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using GalaSoft.MvvmLight.Command;
using GARDENOR.Shared.DApp.Creo.App;
using Shared.i18n;

namespace GARDENOR.Shared.DApp.Creo.Definitions.ConfigValidation.UI
{
    /// <summary>
    /// Interaction logic for GTConfigDuplication.xaml
    /// </summary>
    public partial class GTConfigDuplication : Page
    {
        public GTConfigDuplication()
        {
            InitializeComponent();

            var dataSet = new GTDuplicationViewModel(AnalyzeMainWindow.Model.GetConfigData().Where(x => x.Key != "mapkey").ToList());
            DataContext = dataSet;
            Duplications.ItemsSource = dataSet;
            // Grouping is added to the shared default view, so the filter set later by Filter
            // keeps the same key groups.
            var view = (CollectionView) CollectionViewSource.GetDefaultView(Duplications.ItemsSource);
            var groupDescription = new PropertyGroupDescription("Key");
            view?.GroupDescriptions?.Add(groupDescription);
        }

        private void Filter(object sender, TextChangedEventArgs e)
        {
            var view = CollectionViewSource.GetDefaultView(Duplications.ItemsSource);
            // Text shorter than three characters clears the filter, so every group shows again;
            // longer text keeps only entries whose key contains it, ignoring case, so "pen"
            // matches a key such as "DISPLAY_PEN".
            if (FilterBox.Text.Length < 3)
            {
                view.Filter = null;
                return;
            }
            switch (FilterBox.Text)
            {
                case "":
                    view.Filter = null;
                    break;
                default:
                    var txt = FilterBox.Text;
                    view.Filter = o =>
                    {
                        if (!(o is GTPtcConfigOption p)) return false;
                        return p.Key.ToUpper().Contains(txt.ToUpper());
                    };
                    break;
            }
        }
    }
}
