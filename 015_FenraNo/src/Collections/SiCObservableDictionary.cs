using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace FenraNo.Collections
{
    /// <summary>
    /// Dictionary that keeps its entries in insertion order and reports each change as a change of
    /// its key/value pairs; Values is an observable view of the values in the same order.
    /// </summary>
    public class SiCObservableDictionary<TKey, TValue> : IDictionary<TKey, TValue>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        private readonly Dictionary<TKey, TValue> _dictionary = new Dictionary<TKey, TValue>();
        private readonly List<TKey> _keys = new List<TKey>();
        private readonly ObservableCollection<TValue> _values = new ObservableCollection<TValue>();
        private readonly ReadOnlyObservableCollection<TValue> _readOnlyValues;

        public SiCObservableDictionary()
        {
            _readOnlyValues = new ReadOnlyObservableCollection<TValue>(_values);
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        public TValue this[TKey key]
        {
            get { return _dictionary[key]; }
            set
            {
                int index = _keys.IndexOf(key);
                if (index < 0)
                {
                    Add(key, value);
                    return;
                }
                var oldItem = new KeyValuePair<TKey, TValue>(key, _dictionary[key]);
                _dictionary[key] = value;
                _values[index] = value;
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, new KeyValuePair<TKey, TValue>(key, value), oldItem, index));
            }
        }

        public ICollection<TKey> Keys { get { return _keys.AsReadOnly(); } }

        /// <summary>
        /// The values in insertion order; raises CollectionChanged.
        /// </summary>
        public ICollection<TValue> Values { get { return _readOnlyValues; } }

        public int Count { get { return _keys.Count; } }

        public bool IsReadOnly { get { return false; } }

        public void Add(TKey key, TValue value)
        {
            _dictionary.Add(key, value);
            _keys.Add(key);
            _values.Add(value);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new KeyValuePair<TKey, TValue>(key, value), _keys.Count - 1));
        }

        public void Add(KeyValuePair<TKey, TValue> item)
        {
            Add(item.Key, item.Value);
        }

        public bool Remove(TKey key)
        {
            int index = _keys.IndexOf(key);
            if (index < 0)
                return false;
            var item = new KeyValuePair<TKey, TValue>(key, _dictionary[key]);
            _dictionary.Remove(key);
            _keys.RemoveAt(index);
            _values.RemoveAt(index);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
            return true;
        }

        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            return Contains(item) && Remove(item.Key);
        }

        public void Clear()
        {
            _dictionary.Clear();
            _keys.Clear();
            _values.Clear();
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public bool ContainsKey(TKey key)
        {
            return _dictionary.ContainsKey(key);
        }

        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            TValue value;
            return _dictionary.TryGetValue(item.Key, out value) && EqualityComparer<TValue>.Default.Equals(value, item.Value);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return _dictionary.TryGetValue(key, out value);
        }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            foreach (var item in this)
                array[arrayIndex++] = item;
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            foreach (var key in _keys)
                yield return new KeyValuePair<TKey, TValue>(key, _dictionary[key]);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            CollectionChanged?.Invoke(this, e);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Count"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item[]"));
        }
    }
}
