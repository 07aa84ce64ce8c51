/*
 * Code-behind for the unit configuration page of one config group. The constructor announces a
 * help page. If the DataContext is a GTUnitViewModel, it loads the group's unit record into it,
 * binds the usage grid to a GTUnitUsageViewModel for the group, and builds the member tabs. The
 * tabs are only built when the view model has an access group with a positive id. Editing the unit
 * type box copies its text into UnitTyp, and typing in the name box reloads the usage list after a
 * short delay.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Configurator.ViewModel;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.ViewModel.Group;
using Shared.Messages;
using Shared.ViewModel;

namespace GARDENOR.Configurator.UI.Controls
{
    /// <summary>
    /// Interaktionslogik für GTUnitGrid.xaml
    /// </summary>
    public partial class GTUnitGrid
    {
        public GTUnitGrid(IGTConfigGroup configGroup)
        {
            InitializeComponent();
            Messenger.Default.Send(new GTHelpBrowseMessage("config_units.html"));
            // If the DataContext after InitializeComponent is not a GTUnitViewModel, nothing is
            // loaded and the usage grid stays unbound.
            if (!(DataContext is GTUnitViewModel viewmodel))
                return;
            viewmodel.FetchData(GTDataBase.GetInstance().GetUnitGroup(configGroup.Id));
            UsageGrid.ItemsSource = new GTUnitUsageViewModel(configGroup);
            // Builds the tabs once for the loaded unit. The null arguments are never read.
            SelectionChanged(null, null);
        }

        private void SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(DataContext is GTUnitViewModel viewmodel))
                return;
            // An IntId of zero or less counts as having no access group, so the tabs are left
            // untouched.
            if (viewmodel.AccessGroup == null || viewmodel.AccessGroup.IntId <= 0L)
                return;
            var tab = Tabs;
            if (tab == null)
                return;
            tab.Visibility = Visibility.Visible;
            if (LDAP != null) LDAP.Content = new GTLdapMemberControl(viewmodel.AccessGroup.IntId, false);
            if (DatagridUser != null) DatagridUser.Content = new GTNamedUserGrid(viewmodel.AccessGroup.IntId, false);
            if (DatagridComputer != null) DatagridComputer.Content = new GTNamedComputerGrid(viewmodel.AccessGroup.IntId, false);
        }

        private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(DataContext is GTUnitViewModel viewmodel))
                return;
            // Reads UnitTypeBox.Text on selection change. The text input handler below does the
            // same, so a type that is picked and a type that is typed both reach UnitTyp.
            viewmodel.UnitTyp = UnitTypeBox.Text;
        }

        private void TextBoxBase_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Each keystroke starts its own task, which waits 100 ms off the UI thread and then
            // reloads on the UI thread. Reload reads NameBox.Text at that moment, so quick typing
            // gives one reload per keystroke, each using the latest text.
            Task.Run((() =>
            {
                Thread.Sleep(100);
                DispatcherHelper.CheckBeginInvokeOnUI((() =>
                    {
                        if (UsageGrid.ItemsSource is GTUnitUsageViewModel viewmodel)
                            viewmodel.Reload(NameBox.Text);
                    }));
            }));
        }

        private void UnitTypeBox_OnTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!(DataContext is GTUnitViewModel viewmodel))
                return;
            viewmodel.UnitTyp = UnitTypeBox.Text;
        }
    }
}
