/*
 * Info view model with no behaviour of its own: the constructor only forwards the user folder to
 * the base class, SortPos is a plain settable value, and ChangeSetting and FetchData return
 * without doing anything.
 */
using GARDENOR.Shared.DApp.Generic.ViewModel;

namespace GARDENOR.Shared.DApp.Illustrate.UI
{
    public class GTIllustrateViewModel : GTGenericInfoViewModel
    {
        #region Properties

        public override int SortPos { get; set; }

        #endregion Properties

        #region Constructors

        public GTIllustrateViewModel(string userFolder) : base(userFolder)
        {
        }

        #endregion Constructors

        #region Methods

        protected override void ChangeSetting<O>(string propertyName, O oldValue)
        {
        }

        public override void FetchData(long id)
        {
        }
        #endregion Methods
    }
}
