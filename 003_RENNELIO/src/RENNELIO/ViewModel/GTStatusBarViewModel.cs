/*
 * Concrete status bar view model the locator can construct and register.
 */
namespace RENNELIO.ViewModel
{
    public class GTStatusBarViewModel : GTAbstractStatusBarModelView
    {
        public GTStatusBarViewModel()
        {
        }

    }
}
