/*
 * Wires the view models to CommonServiceLocator, backed by SimpleIoc's default container. The
 * constructor registers the dialog coordinator always, but registers the view models only outside
 * the designer. Each property resolves through the locator on every read, and SimpleIoc returns
 * one shared instance per type.
 */
using CommonServiceLocator;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using MahApps.Metro.Controls.Dialogs;

namespace RENNELIO.ViewModel
{
    internal class GTViewModelLocator
    {
        public GTStatusBarViewModel StatusBarViewModel => ServiceLocator.Current.GetInstance<GTStatusBarViewModel>();
        public GTMainViewModel MainViewModel => ServiceLocator.Current.GetInstance<GTMainViewModel>();
        public GTStartPageViewModel StartPageViewModel => ServiceLocator.Current.GetInstance<GTStartPageViewModel>();
        public GTButtonPageViewModel ButtonPageViewModel => ServiceLocator.Current.GetInstance<GTButtonPageViewModel>();

        public GTViewModelLocator()
        {
            // Must run before any property below is read, since each one resolves through
            // ServiceLocator.Current.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
            SimpleIoc.Default.Register<IDialogCoordinator, DialogCoordinator>();
            // In design mode the view models stay unregistered.
            if (!ViewModelBase.IsInDesignModeStatic)
            {
                //register run time view services and models
                SimpleIoc.Default.Register<GTStatusBarViewModel, GTStatusBarViewModel>();
                SimpleIoc.Default.Register<GTMainViewModel, GTMainViewModel>();
                SimpleIoc.Default.Register<GTStartPageViewModel, GTStartPageViewModel>();
                SimpleIoc.Default.Register<GTButtonPageViewModel, GTButtonPageViewModel>();
            }
        }

        public static void Cleanup()
        {
        }
    }
}
