/*
 * Base classes for view models: GTBindableBase adds change detection with a hook for derived
 * classes, and GTMenuViewModelBase exposes menu collections shared by all its subclasses.
 */
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;

namespace RENNELIO.ViewModel
{
    public abstract class GTBindableBase : ViewModelBase, System.ComponentModel.IDataErrorInfo
    {
        private bool _isValid;

        public abstract string Error { get; }
        public abstract string this[string columnName] { get; }

        public bool IsValid
        {
            get { return _isValid; }
            set { SetProperty(ref _isValid, value); }
        }

        protected abstract void ChangeSetting(string propertyName);

        protected bool SetProperty<T>(ref T storage, T value, 
            [System.Runtime.CompilerServices.CallerMemberName]  string propertyName = null)
        {
            // Unchanged values return false and skip both ChangeSetting and the PropertyChanged
            // event.
            if (Equals(storage, value))
            {
                return false;
            }

            storage = value;
            // ChangeSetting runs with the caller's property name before listeners are notified.
            ChangeSetting(propertyName);
            RaisePropertyChanged(propertyName);
            return true;
        }
    }

    public abstract class GTMenuViewModelBase : GTBindableBase
    {
        /// <summary>
        /// Static, so every derived view model sees and edits the same two menus.
        /// </summary>
        private static readonly ObservableCollection<GTMenuItem> AppMenu = new ObservableCollection<GTMenuItem>();
        private static readonly ObservableCollection<GTMenuItem> AppOptionsMenu = new ObservableCollection<GTMenuItem>();

        public ObservableCollection<GTMenuItem> Menu => AppMenu;

        public ObservableCollection<GTMenuItem> OptionsMenu => AppOptionsMenu;
    }
}
