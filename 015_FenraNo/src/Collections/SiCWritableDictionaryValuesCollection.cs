using System.Collections;
using System.Collections.Generic;

namespace FenraNo.Collections
{
    /// <summary>
    /// The values of a dictionary as a writable collection; a derived class decides under which key
    /// a value is added and which entry a value removes.
    /// </summary>
    public abstract class SiCWritableDictionaryValuesCollection<TKey, TValue> : ICollection<TValue>
    {
        protected SiCWritableDictionaryValuesCollection(IDictionary<TKey, TValue> dictionary)
        {
            Dictionary = dictionary;
        }

        public IDictionary<TKey, TValue> Dictionary { get; private set; }

        public int Count { get { return Dictionary.Count; } }

        public bool IsReadOnly { get { return false; } }

        public abstract void Add(TValue item);

        public abstract bool Remove(TValue item);

        public void Clear()
        {
            Dictionary.Clear();
        }

        public bool Contains(TValue item)
        {
            return Dictionary.Values.Contains(item);
        }

        public void CopyTo(TValue[] array, int arrayIndex)
        {
            Dictionary.Values.CopyTo(array, arrayIndex);
        }

        public IEnumerator<TValue> GetEnumerator()
        {
            return Dictionary.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
