/*
 * Builds the application's view-model container and exposes each view model as a bindable
 * property. The constructor points CommonServiceLocator at SimpleIoc.Default and registers the
 * types; each getter then resolves from that shared container on every read. The registrations
 * depend on whether the code runs in the designer and whether GTGlobals.AppStatus contains the
 * Admin state, so the concrete status bar and main view model, and which of the other types get
 * registered, are chosen at construction. Most getters ask for the default instance, which
 * SimpleIoc creates on first request and then reuses. The two network getters pass a new key on
 * each read, so each read creates its own instance. A small bindable class holding a count and
 * three string values sits beside the locator.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using GARDENOR.Configurator.ViewModel;
using GARDENOR.Core;
using GARDENOR.Shared.DApp.Creo.UI;
using GARDENOR.Shared.ViewModel.Controls;
using GARDENOR.Shared.ViewModel.Group;
using GARDENOR.Shared.ViewModel.StatusBar;
using MahApps.Metro.Controls.Dialogs;
using Shared.AppStatus;
using Shared.ViewModel;
using System;
using CommonServiceLocator;
using GARDENOR.Shared.ViewModel;

namespace GARDENOR.ViewModel
{

    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// </summary>
    public class GTViewModelLocator
    {
        /// <summary>
        /// Like most getters below, this one calls GetInstance with no key, so each binding that
        /// reads it gets the one cached instance. That only works after the constructor has run and
        /// set the locator provider.
        /// </summary>
        public GTAccessGroupUsageViewModel AccessGroupUsageViewModel
        {
            get { return ServiceLocator.Current.GetInstance<GTAccessGroupUsageViewModel>(); }
        }
        public GTAllUserGroupsViewModel AllUserGroupsViewModel
        {
            get { return ServiceLocator.Current.GetInstance<GTAllUserGroupsViewModel>(); }
        }
        public GTAuthorizationGroupViewModel AuthorizationGroupViewModel
        {
            get { return ServiceLocator.Current.GetInstance<GTAuthorizationGroupViewModel>(); }
        }
        public GTBorrowInfo BorrowInfo
        {
            get { return ServiceLocator.Current.GetInstance<GTBorrowInfo>(); }
        }
        public GTChangeDatabaseDialogModelView ChangeDatabaseDialogModelView
        {
            get { return ServiceLocator.Current.GetInstance<GTChangeDatabaseDialogModelView>(); }
        }
        public GTComputerGroupEntryViewModel ComputerGroupEntryViewModel
        {
            get { return ServiceLocator.Current.GetInstance<GTComputerGroupEntryViewModel>(); }
        }
        public GTComputerUserGroupViewModel ComputerUserGroupViewModel
        {
            get { return ServiceLocator.Current.GetInstance<GTComputerUserGroupViewModel>(); }
        }
        public GTConfigAreaViewModel ConfigAreaViewModel
        {
            get { return ServiceLocator.Current.GetInstance<GTConfigAreaViewModel>(); }
        }
        public GTConfigGroupsViewModel ConfigGroupsViewModel
        {
            get { return ServiceLocator.Current.GetInstance<GTConfigGroupsViewModel>(); }
        }
        public GTAnalyzeCreoMainViewModel CreoAnalyzeMainViewModel
        {
            get { return ServiceLocator.Current.GetInstance<GTAnalyzeCreoMainViewModel>(); }
        }
        public GTCreoLicServerViewModel CreoLicServerViewModel
        {
            get { return ServiceLocator.Current.GetInstance<GTCreoLicServerViewModel>(); }
        }
        public GTCreoProjectViewModel CreoProjectViewModel
        {
            get { return ServiceLocator.Current.GetInstance<GTCreoProjectViewModel>(); }
        }
        public GTCreoPsfKeysViewModel CreoPsfKeysViewModel
        {
            get { return ServiceLocator.Current.GetInstance<GTCreoPsfKeysViewModel>(); }
        }
        public GTCreoViewModel CreoViewModel
        {
            get { return ServiceLocator.Current.GetInstance<GTCreoViewModel>(); }
        }
        public GTCurrentSearchViewModel CurrentSearchViewModel
        {
            get { return ServiceLocator.Current.GetInstance<GTCurrentSearchViewModel>(); }
        }
        public GTDraggableConfigGroupViewModel DraggableConfigGroupViewModel
        {
            get { return ServiceLocator.Current.GetInstance<GTDraggableConfigGroupViewModel>(); }
        }
        public GTEnvSettingsViewModel EnvSettingsViewModel
        {
            get { return ServiceLocator.Current.GetInstance<GTEnvSettingsViewModel>(); }
        }
        public GTFreeStyleProjectViewModel FreeStyleProjectViewModel
        {
            get { return ServiceLocator.Current.GetInstance<GTFreeStyleProjectViewModel>(); }
        }
        public GTGroupingViewModel GroupingViewModel
        {
            get { return ServiceLocator.Current.GetInstance<GTGroupingViewModel>(); }
        }
        public GTGroupViewModel GroupViewModel
        {
            get { return ServiceLocator.Current.GetInstance<GTGroupViewModel>(); }
        }
        /// <summary>
        /// Resolves the same type with no key, as GroupViewModel does, so both properties return
        /// one shared instance.
        /// </summary>
        public GTGroupViewModel GTGroupViewModel
        {
            get { return ServiceLocator.Current.GetInstance<GTGroupViewModel>(); }
        }
        public GTProjectRegistry GTProjectRegistry
        {
            get { return ServiceLocator.Current.GetInstance<GTProjectRegistry>(); }
        }
        public GTLdapGroupEntryViewModel LdapGroupEntryViewModel
        {
            get { return ServiceLocator.Current.GetInstance<GTLdapGroupEntryViewModel>(); }
        }
        public GTLdapUserViewModel LdapUserViewModel
        {
            get { return ServiceLocator.Current.GetInstance<GTLdapUserViewModel>(); }
        }
        public GTLicenseContextViewModel LicenseContextViewModel
        {
            get {  return ServiceLocator.Current.GetInstance<GTLicenseContextViewModel>(); }
        }
        public GARDENORLicServerViewModel LicServerViewModel
        {
            get { return ServiceLocator.Current.GetInstance<GARDENORLicServerViewModel>(); }
        }
        public GTLocalInfo LocalInfo
        {
            get { return ServiceLocator.Current.GetInstance<GTLocalInfo>(); }
        }
        /// <summary>
        /// Asks for the abstract type, so the concrete object is whichever subclass the constructor
        /// mapped: GTAdminMainViewModel in admin mode, GTStarterMainViewModel otherwise. Design
        /// mode registers neither.
        /// </summary>
        public GTAbstractMainViewModel MainViewModel
        {
            get { return ServiceLocator.Current.GetInstance<GTAbstractMainViewModel>(); }
        }
        public GTNetworkViewModel NetworkViewModel
        {
            get
            {
                // A fresh GUID string is the key on every read, so SimpleIoc builds and caches a
                // new GTNetworkViewModel each time this property is evaluated. Two bindings to it
                // never share state, and each keyed instance stays cached in the container.
                return ServiceLocator.Current.GetInstance<GTNetworkViewModel>(Guid.NewGuid().ToString());
            }
        }
        public GTPrjEnvSettingsViewModel PrjEnvSettingsViewModel
        {
            get { return ServiceLocator.Current.GetInstance<GTPrjEnvSettingsViewModel>(); }
        }
        public GTProjectGroupEntryViewModel ProjectGroupEntryViewModel
        {
            get { return ServiceLocator.Current.GetInstance<GTProjectGroupEntryViewModel>(); }
        }
        public GTProjectGroupingViewModel ProjectGroupingViewModel
        {
            get { return ServiceLocator.Current.GetInstance<GTProjectGroupingViewModel>(); }
        }
        public GTProjectGroupPrjEntryViewModel ProjectGroupPrjEntryViewModel
        {
            get { return ServiceLocator.Current.GetInstance<GTProjectGroupPrjEntryViewModel>(); }
        }
        public GTPsfGroupViewModel PsfGroupViewModel
        {
            get { return ServiceLocator.Current.GetInstance<GTPsfGroupViewModel>(); }
        }
        /// <summary>
        /// The property name is spelled as it stands; renaming it would break any binding path that
        /// uses it.
        /// </summary>
        public GTPtcLicServerViewModel PtcLicServerViwModel
        {
            get { return ServiceLocator.Current.GetInstance<GTPtcLicServerViewModel>(); }
        }
        public GTRightGroupViewModel RightGroupViewModel
        {
            get
            {
                return ServiceLocator.Current.GetInstance<GTRightGroupViewModel>();
            }
        }
        public GTRightRightGroupViewModel RightRightGroupViewModel
        {
            get
            {
                return ServiceLocator.Current.GetInstance<GTRightRightGroupViewModel>();
            }
        }
        /// <summary>
        /// Resolved through the abstract status-bar type. In design mode and admin mode the
        /// constructor maps it to GTStatusBarAdminModelView; otherwise it maps it to
        /// GTStatusBarStarterModelView.
        /// </summary>
        public GTAbstractClientStatusBarViewModel StatusBarModelView
        {
            get
            {
                return ServiceLocator.Current.GetInstance<GTAbstractClientStatusBarViewModel>();
            }
        }
        public GTStoolsClientViewModel StoolsClientViewModel
        {
            get { return ServiceLocator.Current.GetInstance<GTStoolsClientViewModel>(); }
        }
        public GTSyncInfo SyncInfo
        {
            get { return ServiceLocator.Current.GetInstance<GTSyncInfo>(); }
        }
        public GTSyncServerAggregationViewModel SyncServerAggregationViewModel
        {
            get { return ServiceLocator.Current.GetInstance<GTSyncServerAggregationViewModel>(); }
        }
        public GTSyncServerResourceViewModel SyncServerResourceViewModel
        {
            get { return ServiceLocator.Current.GetInstance<GTSyncServerResourceViewModel>(); }
        }
        public GTSyncServerViewModel SyncServerViewModel
        {
            get { return ServiceLocator.Current.GetInstance<GTSyncServerViewModel>(); }
        }
        public GTUnitsViewModel UnitsViewModel
        {
            get { return ServiceLocator.Current.GetInstance<GTUnitsViewModel>(); }
        }
        public GTUnitTreeViewModel UnitTreeViewModel
        {
            get { return ServiceLocator.Current.GetInstance<GTUnitTreeViewModel>(); }
        }
        public GTUnitViewModel UnitViewModel
        {
            get { return ServiceLocator.Current.GetInstance<GTUnitViewModel>(); }
        }
        public GTUserGroupEntryViewModel UserGroupEntryViewModel
        {
            get { return ServiceLocator.Current.GetInstance<GTUserGroupEntryViewModel>(); }
        }
        public GTUserGroupPrjEntryViewModel UserGroupPrjEntryViewModel
        {
            get { return ServiceLocator.Current.GetInstance<GTUserGroupPrjEntryViewModel>(); }
        }
        public GTUserGroupRightEntryViewModel UserGroupRightEntryViewModel
        {
            get { return ServiceLocator.Current.GetInstance<GTUserGroupRightEntryViewModel>(); }
        }
        public GTUserNetworkViewModel UserNetworkViewModel
        {
            get
            {
                // Same per-read GUID key as NetworkViewModel: every evaluation yields a separate,
                // newly created GTUserNetworkViewModel.
                return ServiceLocator.Current.GetInstance<GTUserNetworkViewModel>(Guid.NewGuid().ToString());
            }
        }
        public GTUserRightGroupViewModel UserRightGroupViewModel
        {
            get
            {
                return ServiceLocator.Current.GetInstance<GTUserRightGroupViewModel>();
            }
        }

        /// <summary>
        /// Registration runs in the constructor, so an instance of this locator must exist,
        /// typically as an application resource, before any getter is read. SimpleIoc.Default is
        /// static, so all registrations land in one process-wide container.
        /// </summary>
        public GTViewModelLocator()
        {
            // Must come first: every getter goes through ServiceLocator.Current, which only
            // resolves from SimpleIoc.Default once this provider is set.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
            // Maps the dialog interface to its concrete class, so any registered type that asks
            // the container for IDialogCoordinator receives a DialogCoordinator.
            SimpleIoc.Default.Register<IDialogCoordinator, 
                                       DialogCoordinator>();
            // The registrations from here up to the design-mode check run in every mode, so these
            // types can be resolved from both the admin and the starter configuration.
            SimpleIoc.Default.Register<GTEnvSettingsViewModel>();
            SimpleIoc.Default.Register<GTPrjEnvSettingsViewModel>();
            SimpleIoc.Default.Register<GTComputerUserGroupViewModel>();
            SimpleIoc.Default.Register<GTComputerGroupEntryViewModel>();
            SimpleIoc.Default.Register<GTUserGroupEntryViewModel>();
            SimpleIoc.Default.Register<GTConfigGroupsViewModel>();
            SimpleIoc.Default.Register<GTProjectRegistry>();
            SimpleIoc.Default.Register<GTGroupViewModel>();
            SimpleIoc.Default.Register<GTChangeDatabaseDialogModelView>();
            SimpleIoc.Default.Register<GTSyncInfo>();
            SimpleIoc.Default.Register<GTRightGroupViewModel>();
            SimpleIoc.Default.Register<GTRightRightGroupViewModel>();
            SimpleIoc.Default.Register<GTUserRightGroupViewModel>();
            SimpleIoc.Default.Register<GTLicenseContextViewModel>();
            SimpleIoc.Default.Register<GTUnitsViewModel>();
            SimpleIoc.Default.Register<GTLocalInfo>();
            SimpleIoc.Default.Register<GTBorrowInfo>();
            SimpleIoc.Default.Register<GTPsfGroupViewModel>();
            SimpleIoc.Default.Register<GTPtcLicServerViewModel>();
            SimpleIoc.Default.Register<GTCreoLicServerViewModel>();
            SimpleIoc.Default.Register<GTAnalyzeCreoMainViewModel>();
            SimpleIoc.Default.Register<GTSyncServerAggregationViewModel>();
            SimpleIoc.Default.Register<GTProjectGroupingViewModel>();
            SimpleIoc.Default.Register<GTGroupingViewModel>();
            // In the designer, only the admin status bar is mapped for the abstract type. The main
            // view model and the admin-only types are left unregistered.
            if (ViewModelBase.IsInDesignModeStatic)
            {
                SimpleIoc.Default.Register<GTAbstractClientStatusBarViewModel, 
                                           GTStatusBarAdminModelView>();
            }
            else
            {
                // Admin mode is read from the global application status at construction time.
                // Changing that status later does not change what is already registered.
                if (GTGlobals.AppStatus.Contains(GTAppStates.Admin))
                {
                    // The admin branch maps both abstract types to their admin implementations and
                    // then registers the types that only the admin screens resolve.
                    SimpleIoc.Default.Register<GTAbstractClientStatusBarViewModel, 
                                               GTStatusBarAdminModelView>();
                    SimpleIoc.Default.Register<GTAbstractMainViewModel, 
                                               GTAdminMainViewModel>();
                    // This type was already registered among the unconditional registrations
                    // above.
                    SimpleIoc.Default.Register<GTGroupViewModel>();
                    SimpleIoc.Default.Register<GTStoolsClientViewModel>();
                    SimpleIoc.Default.Register<GTSyncServerViewModel>();
                    SimpleIoc.Default.Register<GTCreoViewModel>();
                    // Registered without a key; the getter supplies a new key on each read, and
                    // each key produces its own instance.
                    SimpleIoc.Default.Register<GTNetworkViewModel>();
                    SimpleIoc.Default.Register<GTUserNetworkViewModel>();
                    SimpleIoc.Default.Register<GTConfigAreaViewModel>();
                    SimpleIoc.Default.Register<GTProjectGroupEntryViewModel>();
                    SimpleIoc.Default.Register<GARDENORLicServerViewModel>();
                    SimpleIoc.Default.Register<GTUserGroupPrjEntryViewModel>();
                    SimpleIoc.Default.Register<GTProjectGroupPrjEntryViewModel>();
                    SimpleIoc.Default.Register<GTUserGroupRightEntryViewModel>();
                    SimpleIoc.Default.Register<GTLdapGroupEntryViewModel>();
                    SimpleIoc.Default.Register<GTLdapUserViewModel>();
                    SimpleIoc.Default.Register<GTUnitViewModel>();
                    SimpleIoc.Default.Register<GTAuthorizationGroupViewModel>();
                    SimpleIoc.Default.Register<GTAccessGroupUsageViewModel>();
                    SimpleIoc.Default.Register<GTAllUserGroupsViewModel>();
                    SimpleIoc.Default.Register<GTCreoPsfKeysViewModel>();
                    SimpleIoc.Default.Register<GTFreeStyleProjectViewModel>();
                    SimpleIoc.Default.Register<GTSyncServerResourceViewModel>();
                    SimpleIoc.Default.Register<GTCurrentSearchViewModel>();
                    SimpleIoc.Default.Register<GTDraggableConfigGroupViewModel>();
                    SimpleIoc.Default.Register<GTUnitTreeViewModel>();
                }
                else
                {
                    // Outside admin mode, only the starter status bar and the starter main view
                    // model are registered. Getters for the admin-only types have no registration
                    // behind them in this configuration.
                    SimpleIoc.Default.Register<GTAbstractClientStatusBarViewModel, 
                                               GTStatusBarStarterModelView>();
                    SimpleIoc.Default.Register<GTAbstractMainViewModel, 
                                               GTStarterMainViewModel>();
                }
            }
            // Placed after the branching so that it is registered in design, admin and starter
            // modes alike.
            SimpleIoc.Default.Register<GTCreoProjectViewModel>();
        }

        /// <summary>
        /// Static and empty: calling it releases no instances and removes no registrations from
        /// SimpleIoc.Default.
        /// </summary>
        public static void Cleanup()
        {
        }
    }

    /// <summary>
    /// Bindable holder for a start count, a pending count task, and a current, new and old string
    /// value. Every property setter except StartCountTask goes through the base class's SetProperty
    /// with a ref to its backing field.
    /// </summary>
    class GTCustomViewModel : GTBindableBaseNoValidation
    {
        /// <summary>
        /// A plain auto-property that does not go through SetProperty, so assigning a new task does
        /// not pass through the change path the other setters use.
        /// </summary>
        public System.Threading.Tasks.Task<long> StartCountTask { get; set; }
        /// <summary>
        /// Starts at zero until a value is assigned through StartCount.
        /// </summary>
        private long _startCount = 0;
        public long StartCount
        {
            get => _startCount;
            set => SetProperty(ref _startCount, value); 
        }
        /// <summary>
        /// Backs Value, not NewValue; NewValue uses _newValue, which is declared further down.
        /// </summary>
        private string _value;
        public string NewValue
        {
            // Reads and writes _newValue, so NewValue and Value hold separate strings.
            get => _newValue;
            set => SetProperty(ref _newValue, value);
        }
        private string _newValue;
        public string OldValue
        {
            // OldValue has its own field, so setting NewValue never copies the previous text into
            // it; callers must set both.
            get => _oldValue;
            set => SetProperty(ref _oldValue, value);
        }
        private string _oldValue;
        /// <summary>
        /// The getter and setter both use _value, which is declared above NewValue and stays null
        /// until first set.
        /// </summary>
        public string Value { get=>_value;
                              set=>SetProperty(ref _value, value);
        }

    }
}
