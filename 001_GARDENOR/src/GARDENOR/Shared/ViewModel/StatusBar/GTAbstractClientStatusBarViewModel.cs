/*
 * Base status bar model for clients that creates a GTSyncResultHolder on construction and exposes
 * it as a change-notifying property. Its ChangeSetting override is empty, so property changes here
 * trigger no further action.
 */
using NLog;

using GARDENOR.Sync;

using Microsoft.Win32;

using Shared;
using Shared.Util;
using Shared.ViewModel;


namespace GARDENOR.Shared.ViewModel.StatusBar
{
    /// <inheritdoc />
    public abstract class GTAbstractClientStatusBarViewModel : GTStatusBarModelView
    {
        public GTSyncResultHolder SyncResultHolder
        {
            get => _syncResultHolder;
            set => SetProperty(ref _syncResultHolder, value);
        }


        private GTSyncResultHolder _syncResultHolder;

        #region ctor

        /// <inheritdoc />
        protected GTAbstractClientStatusBarViewModel()
        {
            SyncResultHolder = new GTSyncResultHolder();
        }

        #endregion

        protected override void ChangeSetting<O>(string propertyName, O oldValue)
        {
        }
    }

}
