/*
 * Builds the tabbed Creo information window from a shared info view model. The constructor hosts
 * one GTConfigProUc per config source (global, search mode, project, user, plus unit folders when
 * units are in use) together with tk-name, license and save/restore panels. It then hides tabs the
 * user has no right to see or that have no content. Unit config controls are rebuilt on the UI
 * thread whenever the model's unit collection changes. The tab opened first is the index
 * remembered for the project, or else the first visible tab. Select/deselect-all handlers forward
 * to the project, which is held weakly.
 */
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CommonServiceLocator;
using CreoApp.DApp.Creo.UI.Starter.Helper;
using GalaSoft.MvvmLight.Ioc;
using GARDENOR.Core;
using GARDENOR.Shared.DApp.Creo.UI.Starter;
using Shared;
using Shared.Util;
using System.Collections.Specialized;
using GalaSoft.MvvmLight.Threading;
using Shared.i18n;

namespace GARDENOR.Shared.DApp.Creo.UI
{
    /// <summary>
    /// Interaction logic for GTCreoInformation.xaml
    /// </summary>
    public partial class GTCreoInformation 
    {
        private readonly GTCreoInfoViewModel _model;
        public GTCreoInformation(GTCreoInfoViewModel model)
        {
            InitializeComponent();
            _model = model;
            DataContext = _model;
            GTAppUtil.CheckNewUserOrEnvImages();
            // Every config control receives its view model, a translated title and the
            // CanDisableConfigs right, which is passed to each one alike.
            var supContentControlGlobal = new GTConfigProUc(_model.GlobalCsupViewModel,GTLangUtil.GetTranslation("Creo_Information_GlobalConfigSups"),GTGlobals.UserRights.CanDisableConfigs);
            GlobalCsups.Content = supContentControlGlobal;
            var supContentControlSearchmode = new GTConfigProUc(_model.SearchModeCsupViewModel, GTLangUtil.GetTranslation("Creo_Information_SearchModeConfigSups"), GTGlobals.UserRights.CanDisableConfigs);
            SearchModeCsups.Content = supContentControlSearchmode;
            var supContentControlProj = new GTConfigProUc(_model.ProjectCsupViewModel,GTLangUtil.GetTranslation("Creo_Information_ProjectConfigSups"),GTGlobals.UserRights.CanDisableConfigs);
            ProjectConfigSups.Content = supContentControlProj;
            var supContentControlSearchmodeProj = new GTConfigProUc(_model.PrjSearchModeCsupViewModel, GTLangUtil.GetTranslation("Creo_Information_ProjectSearchModeConfigSups"), GTGlobals.UserRights.CanDisableConfigs);
            ProjectSearchModeCsups.Content = supContentControlSearchmodeProj;
            var proContentControlGlobal = new GTConfigProUc(_model.GlobalCproViewModel,GTLangUtil.GetTranslation("Creo_Information_GlobalConfigs"),GTGlobals.UserRights.CanDisableConfigs);
            GlobalCpros.Content = proContentControlGlobal;
            var proContentControlSearchmode = new GTConfigProUc(_model.SearchModeCproViewModel, GTLangUtil.GetTranslation("Creo_Information_SearchModeConfig"), GTGlobals.UserRights.CanDisableConfigs);
            SearchModeCpros.Content = proContentControlSearchmode;
            // Fills the unit lists once now; the subscription further down rebuilds them on later
            // changes.
            AddUnitsCPros();
            var proContentControl = new GTConfigProUc(_model.ProjectCproViewModel,GTLangUtil.GetTranslation("Creo_Information_ProjectConfigs"),GTGlobals.UserRights.CanDisableConfigs);
            ProjectConfigs.Content = proContentControl;
            var proContentControlSearchmodePrj = new GTConfigProUc(_model.PrjSearchModeCproViewModel, GTLangUtil.GetTranslation("Creo_Information_ProjectSearchModeConfig"), GTGlobals.UserRights.CanDisableConfigs);
            ProjectSearchModeCpros.Content = proContentControlSearchmodePrj;

            // User folder and user search mode controls exist only when units are used; otherwise
            // those content hosts stay empty.
            if (GTGlobals.UseUnits())
            {
                var proContentControlUser = new GTConfigProUc(_model.UserFolderCproViewModel,GTLangUtil.GetTranslation("Creo_Information_UserServerConfigs"),GTGlobals.UserRights.CanDisableConfigs);
                UserFolderCpros.Content = proContentControlUser;
                var proContentControlSearchmodeUser = new GTConfigProUc(_model.UserSearchmodeCproViewModel, GTLangUtil.GetTranslation("Creo_Information_SearchModeConfig"), GTGlobals.UserRights.CanDisableConfigs);
                UserSearchModeCpros.Content = proContentControlSearchmodeUser;
            }
            
            var proContentControlUserC = new GTConfigProUc(_model.UserCproViewModel, GTLangUtil.GetTranslation("Creo_Information_UserConfigs"),GTGlobals.UserRights.CanDisableConfigs);
            UserCpros.Content = proContentControlUserC;
            UsedTkNames.Content = new GTConfigTkName(_model.TkNames, _model.TkTextNames,_model.TkAppDataNames);
            LicenseContent.Content = new GTLicenseContent(_model);
            var cnt = new GTSaveRestoreUserConfig(_model);
            CustomizationUiContent.Content = cnt;
            // The license tab is hidden only when the user can neither borrow nor see licenses.
            if (!GTGlobals.UserRights.CanBorrowLicenses && !GTGlobals.UserRights.CanSeeLicenses)
                LicTab.Visibility = Visibility.Collapsed;
            if (!GTGlobals.UserRights.CanSeeProjectInformation)
                InfoTab.Visibility = Visibility.Collapsed;
            if (!GTGlobals.UserRights.CanSeeUserCustomUi)
                UiTab.Visibility = Visibility.Collapsed;
            // With no selectables at all, the selectables tab is hidden.
            if (model.SelectableConfigProViewModelAll.Count == 0)
                Selectables.Visibility = Visibility.Collapsed;
            if (!GTGlobals.UserRights.CanSeeProjectInformation)
                InfoTab.Visibility = Visibility.Collapsed;

            // Subscribed after the first fill so later unit changes trigger a rebuild through the
            // dispatcher.
            _model.UnitCproViewModel.CollectionChanged += AddUnitsCPros;
            var userLast = SimpleIoc.Default.GetInstance<GTSelectedInfoHelper>();
            // Without a live project no tab index is chosen and SelectedIndex keeps its prior
            // value.
            if (!model.Prj.TryGetTarget(out var prj))
                return;
            // The helper maps project id to the last selected tab index, so reopening the window
            // returns to that tab for the same project.
            if (userLast.ContainsKey(prj.Id))
                model.SelectedIndex = userLast[prj.Id];
            else
                SelectFirstVisibleTab(model);
        }

        /// <summary>
        /// The license panel is replaced with a fresh control; the dispatcher helper lets callers
        /// on other threads trigger this.
        /// </summary>
        public void SetNewLicenseContext()
        {
            DispatcherHelper.CheckBeginInvokeOnUI(()=> LicenseContent.Content= new GTLicenseContent(DataContext as GTCreoInfoViewModel));
        }

        /// <summary>
        /// The collection may change off the UI thread; CheckBeginInvokeOnUI runs the rebuild at
        /// once on the UI thread or queues it there otherwise.
        /// </summary>
        private void AddUnitsCPros(object sender, NotifyCollectionChangedEventArgs e)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(AddUnitsCPros); 
        }

        /// <summary>
        /// Returns early when units are not used, so the unit panels keep whatever they held.
        /// </summary>
        private void AddUnitsCPros()
        {
            if (!GTGlobals.UseUnits()) 
                return;
            UnitCpros.Children.Clear();
            // The key is the units folder combined with each current unit's TxtConfigPath; a unit
            // whose combined path is not a key in the view-model dictionary gets no control, and
            // the order follows CurrentUnits.
            foreach (var s in  GTAbstractGlobals.CurrentUnits.Select(x=>x.Unit).Select(unit=> Path.Combine(GTAppUtil.GetUnitsFolder(), unit.TxtConfigPath)).Where(path=> _model.UnitCproViewModel.ContainsKey(path)))
            {
                UnitCpros.Children.Add(new GTConfigProUc(_model.UnitCproViewModel[s], GTLangUtil.GetTranslation("Creo_Information_UnitConfigs"), GTGlobals.UserRights.CanDisableConfigs));
            }

            // Same rebuild for search mode configs, keyed the same way against the search mode
            // dictionary.
            UnitSearchModeCpros.Children.Clear();
            foreach (var s in GTAbstractGlobals.CurrentUnits.Select(x => x.Unit).Select(unit => Path.Combine(GTAppUtil.GetUnitsFolder(), unit.TxtConfigPath)).Where(path => _model.UnitSearchmodeCproViewModel.ContainsKey(path)))
            {
                UnitSearchModeCpros.Children.Add(new GTConfigProUc(_model.UnitSearchmodeCproViewModel[s], GTLangUtil.GetTranslation("Creo_Information_UnitSearchModeConfig"), GTGlobals.UserRights.CanDisableConfigs));
            }
        }

        /// <summary>
        /// Does nothing if the project has been collected.
        /// </summary>
        private void DeselectAll(object sender, RoutedEventArgs e)
        {
            _model.Prj.TryGetTarget(out var prj);
            prj?.SelectAllSelectables(false);
        }
        /// <summary>
        /// Any selection in this grid is cleared at once, so its cells never stay selected.
        /// </summary>
        private void SelectableCpro3_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectableCpro3.UnselectAllCells();
        }
        private void SelectAll(object sender, RoutedEventArgs e)
        {
            _model.Prj.TryGetTarget(out var prj);
            prj?.SelectAllSelectables(true);
        }
        /// <summary>
        /// Checks info, license, selectables and UI tabs in that order and assigns indices 2 to 5;
        /// if none of them is visible, SelectedIndex is left unchanged.
        /// </summary>
        private void SelectFirstVisibleTab(GTCreoInfoViewModel model)
        {
            if (InfoTab.Visibility == Visibility.Visible)
                model.SelectedIndex = 2;
            else  if (LicTab.Visibility == Visibility.Visible)
                model.SelectedIndex = 3;
            else if (Selectables.Visibility == Visibility.Visible)
                model.SelectedIndex = 4;
            else if (UiTab.Visibility == Visibility.Visible)
                model.SelectedIndex = 5;
        }
    }
}
