/*
 * Base view model that routes property changes through SetProperty, which gives subclasses the old
 * value before PropertyChanged is raised.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using GalaSoft.MvvmLight;

namespace Shared.ViewModel
{
    public abstract class GTBindableBase : ViewModelBase, IDataErrorInfo
    {
        private bool _isValid;
        public abstract string Error { get; }
        public abstract string this[string columnName] { get; }

        public bool IsValid
        {
            get => _isValid;
            set => SetProperty(ref _isValid, value);
        }

        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            // Equal values return false with no hook and no notification, so setting the same
            // value twice raises nothing.
            if (Equals(storage, value))
            {
                return false;
            }
    
            T oldValue = storage;
            storage = value;
            // Runs before RaisePropertyChanged, so the hook sees the new value already stored and
            // gets the old one as an argument.
            ChangeSetting(propertyName, oldValue);
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected abstract void ChangeSetting<O>(string propertyName, O oldValue);
    }
}
