/*
 * Compares the application environment with the project environment in two side-by-side lists that
 * share one view model. The project model is held through a weak reference; if it has already been
 * collected, the lists stay empty. A key text filter and two mutually exclusive equal/not-equal
 * toggles each set the filter on both lists, so each replaces the one set before. Once the page
 * has loaded, the two inner scroll viewers are linked so both lists keep the same vertical
 * position.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using GARDENOR.Shared.DApp.Creo.Definitions.ConfigValidation.ViewModel;
using GalaSoft.MvvmLight.Command;
using Shared.i18n;

namespace GARDENOR.Shared.DApp.Creo.Definitions.ConfigValidation.UI
{
    /// <summary>
    /// Interaction logic for GTEnvSettingsAnalyze.xaml
    /// </summary>
    public partial class GTEnvSettingsAnalyze : Page
    {
        public GTEnvSettingsAnalyze()
        {
            InitializeComponent();

            // TryGetTarget fails when the project model has been collected; the page then has no
            // data context or item sources.
            if (!AnalyzeMainWindow.Model.Prj.TryGetTarget(out var model)) return;
            var dataSet = new GTEnvSettingsAnalyzeViewModel(AnalyzeMainWindow.Registry, model);
            DataContext = dataSet;
            GARDENOREnvironment.ItemsSource = dataSet.Left;
            ProjectEnvironment.ItemsSource = dataSet.Right;
        }

        private bool EqualsFilter(object obj)
        {
            return obj is GTEnvironmentSettingCompare comp && comp.IsEquals;
        }

        private void Filter(object sender, TextChangedEventArgs e)
        {
            var view1 = CollectionViewSource.GetDefaultView(GARDENOREnvironment.ItemsSource);
            var view2 = CollectionViewSource.GetDefaultView(ProjectEnvironment.ItemsSource);
            // Fewer than three characters clears both filters; otherwise both lists keep only
            // settings whose key contains the text, ignoring case.
            if (FilterBox.Text.Length < 3)
            {
                view1.Filter = null;
                view2.Filter = null;
                return;
            }
            switch (FilterBox.Text)
            {
                case "":
                    view1.Filter = null;
                    view2.Filter = null;
                    break;
                default:
                    var txt = FilterBox.Text;
                    view1.Filter = o =>
                    {
                        if (!(o is GTEnvironmentSettingCompare p)) return false;
                        return p.Key.ToUpper().Contains(txt.ToUpper());
                    };
                    view2.Filter = o =>
                    {
                        if (!(o is GTEnvironmentSettingCompare p)) return false;
                        return p.Key.ToUpper().Contains(txt.ToUpper());
                    };
                    break;
            }
        }

        private bool NotEqualsFilter(object obj)
        {
            return obj is GTEnvironmentSettingCompare comp && !comp.IsEquals;
        }

        /// <summary>
        /// Unchecks the opposite toggle and shows only matching settings in both lists.
        /// </summary>
        private void ShowEquals(object sender, RoutedEventArgs e)
        {
            NotEquals.IsChecked = false;
            GARDENOREnvironment.Items.Filter = EqualsFilter;
            ProjectEnvironment.Items.Filter = EqualsFilter;
        }

        /// <summary>
        /// Unchecks the opposite toggle and shows only differing settings in both lists.
        /// </summary>
        private void ShowNotEquals(object sender, RoutedEventArgs e)
        {
            Equals.IsChecked = false;
            GARDENOREnvironment.Items.Filter = NotEqualsFilter;
            ProjectEnvironment.Items.Filter = NotEqualsFilter;
        }

        #region Synchronous Scrolling

        private ScrollViewer _svLeft;
        private ScrollViewer _svRight;

        /// <summary>
        /// Event handler for the Loaded event of the page.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Takes the first child of the list's first visual child, which must be a
            // ScrollViewer; otherwise the cast gives null and scrolling stays independent.
            _svLeft = VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(GARDENOREnvironment, 0), 0) as ScrollViewer;
            _svRight = VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(ProjectEnvironment, 0), 0) as ScrollViewer;

            if (_svLeft == null || _svRight == null) return;
            _svLeft.ScrollChanged += SvLeftScrollChanged;
            _svRight.ScrollChanged += SvRightScrollChanged;
        }

        /// <summary>
        /// Event handler for the ScrollChanged event of the left ListView. 
        /// Repairs possible minor differences in the vertical scroll position of both ListViews.
        /// </summary>
        private void SvLeftScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Only the vertical offset is copied; horizontal scrolling of each list stays
            // independent.
            _svRight.ScrollToVerticalOffset(_svLeft.VerticalOffset);
        }

        /// <summary>
        /// Event handler for the ScrollChanged event of the right ListView.
        /// Repairs possible minor differences in the vertical scroll position of both ListViews. 
        /// </summary>
        private void SvRightScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            _svLeft.ScrollToVerticalOffset(_svRight.VerticalOffset);
        }

        ~GTEnvSettingsAnalyze()
        {
            // Detaches the scroll handlers when the page is finalized, unless Page_Loaded never
            // found both viewers.
            if (_svLeft != null) _svLeft.ScrollChanged -= SvLeftScrollChanged;
            if (_svRight != null) _svRight.ScrollChanged -= SvRightScrollChanged;
        }
        #endregion
    }
}
