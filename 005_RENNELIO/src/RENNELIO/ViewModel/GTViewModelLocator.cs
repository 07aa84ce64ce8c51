using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using RENNELIO.ViewModel;
using MahApps.Metro.Controls.Dialogs;

namespace RENNELIO.ViewModel
{
    /// <summary>
    ///     This class contains static references to all the view models in the
    ///     application and provides an entry point for the bindings.
    /// </summary>
    internal class GTViewModelLocator
    {
        /// <summary>
        /// Registers every view model in the default container once; creating a second locator
        /// registers again in the same container.
        /// </summary>
        public GTViewModelLocator()
        {
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
            // GetInstance returns one shared instance per type, so each property below always
            // yields the same object.
            SimpleIoc.Default.Register<IDialogCoordinator, DialogCoordinator>();
            SimpleIoc.Default.Register<GTStatusBarViewModel, GTStatusBarViewModel>();
            SimpleIoc.Default.Register<GTMainViewModel, GTMainViewModel>();
            SimpleIoc.Default.Register<GTStartPageViewModel, GTStartPageViewModel>();
        }

        public GTStatusBarViewModel StatusBarViewModel => ServiceLocator.Current.GetInstance<GTStatusBarViewModel>();

        /// <summary>
        ///     Gets MainViewModel.
        /// </summary>
        public GTMainViewModel MainViewModel => ServiceLocator.Current.GetInstance<GTMainViewModel>();

        public GTStartPageViewModel StartPageViewModel => ServiceLocator.Current.GetInstance<GTStartPageViewModel>();

        /// <summary>
        /// Does nothing; registered instances live until the process ends.
        /// </summary>
        public static void Cleanup()
        {
        }
    }
}
