/*
 * Declares a subclass of GTProjectGroupEntryViewModel that adds no members and inherits all its
 * behavior.
 */
using GalaSoft.MvvmLight.Ioc;
using DB = GARDENOR.Shared.DB;
using Shared.ViewModel.MenuItem;


namespace GARDENOR.ViewModel
{
    public class GTProjectGroupPrjEntryViewModel : GTProjectGroupEntryViewModel
    {
        #region Public Methods
        
        #endregion
    }
}
