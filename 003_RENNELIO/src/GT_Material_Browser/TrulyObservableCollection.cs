/*
 * Extends ObservableCollection so that a property change on any element is reported too. Items
 * gain a PropertyChanged handler when they enter the collection and lose it when they leave. Each
 * item change then raises a Reset collection change, followed by ItemPropertyChanged with the item
 * and its original event data.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace GT_Material_Browser {
    public class TrulyObservableCollection<T> : ObservableCollection<T> where T : INotifyPropertyChanged {
        public event PropertyChangedEventHandler ItemPropertyChanged;

        public TrulyObservableCollection() {
            CollectionChanged += TrulyObservableCollection_CollectionChanged;
        }

        private void TrulyObservableCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            if (e.NewItems != null) {
                // The cast needs no null check because T is constrained to INotifyPropertyChanged.
                foreach (object item in e.NewItems)
                    (item as INotifyPropertyChanged).PropertyChanged += item_PropertyChanged;
            }

            if (e.OldItems != null) {
                foreach (object item in e.OldItems)
                    (item as INotifyPropertyChanged).PropertyChanged -= item_PropertyChanged;
            }
        }

        private void item_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            // Reset tells bound views to re-read the whole list, although no item was added or
            // removed.
            NotifyCollectionChangedEventArgs args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
            OnCollectionChanged(args);
            ItemPropertyChanged?.Invoke(sender, e);
        }
    }
}
