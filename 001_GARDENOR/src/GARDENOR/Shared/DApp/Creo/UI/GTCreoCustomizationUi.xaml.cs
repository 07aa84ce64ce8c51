/*
 * Builds the Creo customization panel from a shared info view model: the constructor fills the
 * selectable and tag areas and shows or hides each button by user rights, licenses and model
 * settings. Most buttons only send a GTShowAppInformation message through the messenger, while
 * Analyze and Info open their own windows. The "show more" button depends on how many selectables
 * pass the tag filter. That count is recomputed whenever the model's filtered collection changes,
 * and the subscription lives from construction until the control is unloaded.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GARDENOR.Core;
using CreoApp.DApp.Creo.UI.Starter.Helper;
using MahApps.Metro.IconPacks;
using Shared;
using Shared.Messages;

namespace GARDENOR.Shared.DApp.Creo.UI
{
    /// <summary>
    /// Interaction logic for GTCreoCustomizationUi.xaml
    /// </summary>
    public partial class GTCreoCustomizationUi
    {
        /// <summary>
        /// Kept as a field so the collection handler and the unload handler reach the same model
        /// the constructor subscribed to.
        /// </summary>
        private readonly GTCreoInfoViewModel _model;

        public GTCreoCustomizationUi(GTCreoInfoViewModel model)
        {
            InitializeComponent();
            _model = model;
            // Paired with the unsubscribe in GTCreoCustomizationUi_OnUnloaded; the model would
            // otherwise keep calling OnCollectionChanged on this control after it is unloaded.
            _model.SelectableConfigProViewModelAllFiltered.CollectionChanged += OnCollectionChanged;
            DataContext = model;

            // The language selector stays visible only when the model reports Yes; any other value
            // collapses it.
            if (model.LangIsSelectable != global::Shared.Enums.SUT.GTYesNo.Yes)
                LangSelectable.Visibility = Visibility.Collapsed;

           // The advanced extension license and the CanSeeAnalyze right together decide visibility
           // here, but the subscription license check further down can still make Analyze visible.
           if (!GTGlobals.HasAdvExtLic)
                Analyze.Visibility = Visibility.Collapsed;
            else
               Analyze.Visibility = GTGlobals.UserRights.CanSeeAnalyze ? Visibility.Visible : Visibility.Collapsed;
            // With zero or one start key there is nothing to choose, so the selector is collapsed.
            if (model.StartKeyList.Count <= 1)
                StarkeySelection.Visibility = Visibility.Collapsed;

            // Controls are built once here from the paged view models; later changes to that
            // collection do not add or remove items in this file.
            foreach (var viewModel in model.SelectableConfigProsPaged)
            {
                GridHolder.Children.Add(new GTSelectableItems(viewModel));
            }

            // The project is held weakly; if it is already gone, neither the tag area nor the
            // "show more" button is set up.
            if (model.Prj.TryGetTarget(out var prj))
            {
               
                TagHolder.Children.Add(new GTTaggedItems(prj));
                // A name counts when it has exactly one dot ("base.pro" splits into 2 parts) or
                // contains the text of an enabled tag; "base.tagA.pro" splits into 3 parts and
                // counts only if an enabled tag such as "tagA" is in it.
                var y = model.SelectableConfigProViewModelAll.Where(x => 
                    x.CproFileName.Split(new char[] { '.' }).Length == 2 ||
                    prj.TagList.Where(t => t.Enabled && x.CproFileName.Contains(t.Tag)).Any(s => x.CproFileName.Contains(s.Tag)))
                    .ToList();
                // The capacity is ItemsPerPage * RowsCount; with 4 per page and 2 rows, 9 matching
                // items show the button and 8 do not.
                if (y.Count > model.ItemsPerPage * model.RowsCount)
                    ShowMoreSelectables.Visibility = Visibility.Visible;
            }
                
            
            // Runs after the checks above, so a valid subscription license plus the CanSeeAnalyze
            // right shows Analyze even without the advanced extension license.
            if (GTGlobals.LicenseManager.CheckLicense(new global::Shared.Starter.License.GTSubscriptionLicenseContext())
                && GTGlobals.UserRights.CanSeeAnalyze)
                Analyze.Visibility = Visibility.Visible;

            CustomizationUi.Visibility = GTGlobals.UserRights.CanSeeUserCustomUi ? Visibility.Visible : Visibility.Collapsed;
            InfoBtn.Visibility = GTGlobals.UserRights.CanCreateProjectReport ? Visibility.Visible : Visibility.Collapsed;
            PrjInfo.Visibility = GTGlobals.UserRights.CanSeeProjectInformation ? Visibility.Visible : Visibility.Collapsed;
            LicButton.Visibility = GTGlobals.UserRights.CanSeeLicenses ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Opens a non-modal analysis window using the project registry from the IoC container; the
        /// data context is passed as the info view model, or null if it is some other type.
        /// </summary>
        private void Analyze_Click(object sender, RoutedEventArgs e)
        {
            var reg = SimpleIoc.Default.GetInstance<GTProjectRegistry>();
            var wnd = new AnalyzeMainWindow(DataContext as GTCreoInfoViewModel, reg);
            wnd.Show();
            e.Handled = true;
        }
        private void Config_Click(object sender, RoutedEventArgs e)
        {
            // Each of these button handlers sends the same message type with a different number
            // and marks the event handled so it does not bubble further.
            Messenger.Default.Send(new GTShowAppInformation(true, 4));
            e.Handled = true;
        }
        private void CustomizationUi_Click(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new GTShowAppInformation(true, 6));
            e.Handled = true;
        }
        private void Error_Click(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new GTShowAppInformation(true, 1));
            e.Handled= true;
        }

        private void GTCreoCustomizationUi_OnUnloaded(object sender, RoutedEventArgs e)
        {
            _model.SelectableConfigProViewModelAllFiltered.CollectionChanged -= OnCollectionChanged;
        }

        private void Info_Click(object sender, RoutedEventArgs e)
        {
            // Without a live project the document closes itself in its constructor, and a closed
            // window cannot be shown.
            if (!(DataContext is GTCreoInfoViewModel model) || !model.Prj.TryGetTarget(out _)) return;
            var wnd = new GTCreoInfoDoc(model);
            wnd.Show();
        }

        /// <summary>
        /// Marking the double click handled keeps it from reaching parent elements.
        /// </summary>
        private void LangSelectable_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void License_Click(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new GTShowAppInformation(true, 3));
            e.Handled = true;
        }

        private void MoreSelect_Click(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new GTShowAppInformation(true, 5));
            e.Handled = true;
        }

        /// <summary>
        /// Unlike the constructor, this both shows and collapses the button, using the same filter
        /// and page capacity; if the project is gone the visibility is left unchanged.
        /// </summary>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_model.Prj.TryGetTarget(out var prj))
            {
                var y = _model.SelectableConfigProViewModelAll.Where(x => 
                        x.CproFileName.Split(new char[] { '.' }).Length == 2 ||
                    prj.TagList.Where(t => t.Enabled && x.CproFileName.Contains(t.Tag)).Any(s => x.CproFileName.Contains(s.Tag)))
                    .ToList();
                if (y.Count > _model.ItemsPerPage * _model.RowsCount)
                    ShowMoreSelectables.Visibility = Visibility.Visible;
                else
                    ShowMoreSelectables.Visibility = Visibility.Collapsed;
            }
        }

        private void PrjInfo_Click(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new GTShowAppInformation(true, 2));
            e.Handled = true;
        }

        private  void Test(object sender, SelectionChangedEventArgs e)
        {
            //HACK. Graphical error in dropdown-box-selection after programmatically changing the objects in a combobox
            LangSelectable.Items.Refresh();
            // The original visibility is saved and restored after the Hidden/Visible toggle, so a
            // collapsed selector stays collapsed.
            var tt = LangSelectable.Visibility;
            LangSelectable.Visibility = Visibility.Hidden;
            LangSelectable.Visibility = Visibility.Visible;
            LangSelectable.Visibility = tt;
        }
    }
}
