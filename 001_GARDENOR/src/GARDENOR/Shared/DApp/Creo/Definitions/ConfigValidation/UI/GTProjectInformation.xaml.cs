/*
 * Lists the current project's configuration options and batches, each grouped by their Type
 * property. The configuration list starts out showing only options marked as used. A shared text
 * box filters both lists by name, a button opens the editor for one option, and mouse-wheel input
 * is passed on to an enclosing scroll area.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using GARDENOR.AnalyzeMain.Utils;
using GARDENOR.Core.DApp.Creo;
using GARDENOR.Shared.DApp.Creo.Definitions.ConfigValidation.ViewModel;
using Shared.Navigation;

namespace GARDENOR.Shared.DApp.Creo.Definitions.ConfigValidation.UI;

/// <summary>
/// Interaction logic for GTProjectInformation.xaml
/// </summary>
public partial class GTProjectInformation
{
    public GTProjectInformation()
    {
        InitializeComponent();
        var dataContext = new GTProjectDetailViewModel(AnalyzeMainWindow.Model);
        DataContext = dataContext;
        ConfigInformation.ItemsSource = dataContext.ConfigPros;
        var cView = (CollectionView)CollectionViewSource.GetDefaultView(ConfigInformation.ItemsSource);
        if (cView != null)
        {
            // The grouping is by the item property named "Type", so renaming that property
            // silently drops the grouping.
            var groupDescription = new PropertyGroupDescription("Type");
            
            cView.GroupDescriptions?.Add(groupDescription);
            // This filter only holds until the first text change, because the text handler assigns
            // a new filter over it.
            cView.Filter = FilterUnusedConfigs;
        }

        BatchInformation.ItemsSource = dataContext.Batches;
        var cView2 = (CollectionView)CollectionViewSource.GetDefaultView(BatchInformation.ItemsSource);
        var groupDescription2 = new PropertyGroupDescription("Type");
        cView2?.GroupDescriptions?.Add(groupDescription2);
        
    }

    private void Filter(object sender, TextChangedEventArgs e)
    {
        var src = CollectionViewSource.GetDefaultView(ConfigInformation.ItemsSource);
        var src2 = CollectionViewSource.GetDefaultView(BatchInformation.ItemsSource);
        var filter = FilterBox.Text;

        // The length check runs on each filter call, while the text was read once; below three
        // characters every GTProjectDetail passes, and longer text matches names
        // case-insensitively.
        src.Filter = o => o is GTProjectDetail cData && (FilterBox.Text.Length < 3||cData.Name.ToUpper().Contains(filter.ToUpper()));
        src2.Filter = o => o is GTProjectDetail cData && (FilterBox.Text.Length < 3||cData.Name.ToUpper().Contains(filter.ToUpper()));
    }

    private bool FilterUnusedConfigs(object obj)
    {
        return obj is GTConfgProDetail cData && cData.Used;
    }
    
    private void OpenEdit(object sender, RoutedEventArgs e)
    {
        // The button's Tag holds the option to edit, and its string form is what the editor
        // receives.
        var source = ((Button)sender).Tag;
        if (!AnalyzeMainWindow.Model.Prj.TryGetTarget(out GTCreoProject prj)) return;
        GTCompareNavigation.Navigate(new GTConfigEdit(source.ToString(), prj.App.AppDefinition.VersionForValidation()));
    }

    private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        // The wheel event is copied and raised on Scrolii, and the original is marked handled, so
        // the inner list does not consume the scroll.
        MouseWheelEventArgs eArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
        {
            RoutedEvent = MouseWheelEvent,
            Source = e.Source,
        };
        e.Handled = true;
        Scrolii?.RaiseEvent(eArg);
    }
}
