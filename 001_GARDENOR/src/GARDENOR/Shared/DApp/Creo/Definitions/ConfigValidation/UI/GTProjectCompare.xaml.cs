/*
 * Shows two projects' configuration options side by side in two lists fed from one comparison view
 * model. A text filter and three mutually exclusive equality toggles narrow both lists together,
 * and each toggle replaces whatever filter the lists had before. Once the page loads, the two
 * lists' scroll viewers are found in the visual tree and wired together, so scrolling either list
 * moves the other to the same vertical offset.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using GARDENOR.AnalyzeMain.Utils;
using GARDENOR.Shared.DApp.Creo.App;

namespace GARDENOR.Shared.DApp.Creo.Definitions.ConfigValidation.UI;

/// <summary>
/// Interaction logic for GTProjectCompare.xaml
/// </summary>
public partial class GTProjectCompare
{
    private ScrollViewer _svLeft;
    private ScrollViewer _svRight;

    public GTProjectCompare()
    {
        InitializeComponent();
        // If the project reference is no longer alive, no view model or item sources are set, and
        // the filter handler later finds no views to filter.
        if (!AnalyzeMainWindow.Model.Prj.TryGetTarget(out var prj)) return;
        var dataContext = new GTCompareViewModel(AnalyzeMainWindow.Registry, prj);
        DataContext = dataContext;
        LeftProject.ItemsSource = dataContext.Left;
        RightProject.ItemsSource = dataContext.Right;
    }

    private static bool AllFilter(object obj)
    {
        return true;
    }

    private bool EqualsFilter(object obj)
    {
        return obj is GTPtcConfigOption cData && cData.IsEquals;
    }
    
    private void Filter(object sender, TextChangedEventArgs e)
    {
        // Both lists get a filter, so matching rows stay side by side; with no item source the
        // default view is null and the method exits.
        var srcL = CollectionViewSource.GetDefaultView(LeftProject.ItemsSource);
        var srcR = CollectionViewSource.GetDefaultView(RightProject.ItemsSource);
        if (srcL == null || srcR == null) return;
        // Below three characters any text filter is removed, so typing "ab" shows every row again.
        if (FilterBox.Text.Length < 3)
        {
            srcL.Filter = null;
            srcR.Filter = null;
            return;
        }

        var filter = FilterBox.Text;

        // The comparison is case-insensitive because both sides are upper-cased; the filter "rel"
        // keeps a key like "REGEN_RELATIONS".
        srcL.Filter = o => o is GTPtcConfigOption cData && cData.Key.ToUpper().Contains(filter.ToUpper());
        srcR.Filter = o => o is GTPtcConfigOption cData && cData.Key.ToUpper().Contains(filter.ToUpper());
    }

    private bool NotEqualsFilter(object obj)
    {
        return obj is GTPtcConfigOption cData && !cData.IsEquals;
    }

    private void Page_Loaded(object sender, RoutedEventArgs e)
    {
        // With the default list template, the first child is a border whose first child is the
        // ScrollViewer; a different template yields null here, and the lists are not synchronised.
        _svLeft = VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(LeftProject, 0), 0) as ScrollViewer;
        _svRight = VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(RightProject, 0), 0) as ScrollViewer;
        if (_svLeft == null || _svRight == null) return;
        _svLeft.ScrollChanged += SvLeftScrollChanged;
        _svRight.ScrollChanged += SvRightScrollChanged;
    }

    private void ShowAll(object sender, RoutedEventArgs e)
    {
        Equals.IsChecked = false;
        NotEquals.IsChecked = false;
        LeftProject.Items.Filter = AllFilter;
        RightProject.Items.Filter = AllFilter;
    }

    private void ShowEquals(object sender, RoutedEventArgs e)
    {
        NotEquals.IsChecked = false;
        All.IsChecked = false;
        LeftProject.Items.Filter = EqualsFilter;
        RightProject.Items.Filter = EqualsFilter;
    }

    private void ShowNotEquals(object sender, RoutedEventArgs e)
    {
        Equals.IsChecked = false;
        All.IsChecked = false;
        LeftProject.Items.Filter = NotEqualsFilter;
        RightProject.Items.Filter = NotEqualsFilter;
    }

    /// <summary>
    /// WPF raises ScrollChanged only on a real change, so once both offsets match, this and the
    /// opposite handler stop calling each other.
    /// </summary>
    private void SvLeftScrollChanged(object sender, ScrollChangedEventArgs e)
    {
        _svRight.ScrollToVerticalOffset(_svLeft.VerticalOffset);
    }

    private void SvRightScrollChanged(object sender, ScrollChangedEventArgs e)
    {
        _svLeft.ScrollToVerticalOffset(_svRight.VerticalOffset);
    }

    ~GTProjectCompare()
    {
        if (_svLeft == null || _svRight == null) return;
        _svLeft.ScrollChanged -= SvLeftScrollChanged;
        _svRight.ScrollChanged -= SvRightScrollChanged;
    }
}
