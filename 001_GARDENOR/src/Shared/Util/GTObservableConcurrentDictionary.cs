/*
 * Wraps a ConcurrentDictionary and raises CollectionChanged after each indexer write; reads and
 * enumeration go straight to the inner dictionary.
 */
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Shared.Util
{
    /// <summary>
    /// Thread-safe dictionary that tells its listeners when an entry is set.
    /// </summary>
    public class GTObservableConcurrentDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>, INotifyCollectionChanged
    {
        private readonly ConcurrentDictionary<TKey, TValue> _dictionary = new ConcurrentDictionary<TKey, TValue>();

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public TValue this[TKey key]
        {
            // Throws KeyNotFoundException for an absent key; check ContainsKey first.
            get => _dictionary[key];
            set
            {
                _dictionary[key] = value;
                // Reset is raised for new and replaced keys alike, synchronously on the writing
                // thread.
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        public bool ContainsKey(TKey key)
        {
            return _dictionary.ContainsKey(key);
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            // The inner enumerator takes no lock and may show writes made meanwhile.
            return _dictionary.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
