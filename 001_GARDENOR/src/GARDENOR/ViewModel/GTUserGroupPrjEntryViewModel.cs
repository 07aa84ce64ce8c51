/*
 * Declares a subclass of GTUserGroupEntryViewModel with no members of its own.
 */
using GalaSoft.MvvmLight.Ioc;
using DB = GARDENOR.Shared.DB;

namespace GARDENOR.ViewModel
{
    public class GTUserGroupPrjEntryViewModel : GTUserGroupEntryViewModel
    {
        #region Public Methods
        
        #endregion
    }
}
