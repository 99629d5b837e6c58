/*
 * Implements both the generic and the non-generic dictionary interfaces over one list of key/value
 * pairs. Entries keep their insertion order, and every lookup is a linear scan using
 * object.Equals. The overridable CreateList builds the list once in the constructor, and every
 * member then reads and writes that same list. The Keys and Values views and the non-generic
 * enumerator are thin wrappers that read the list when used, so they show later changes. A
 * protected Flags value controls mutation: NoAdd blocks new keys, NoSet blocks the indexer setter,
 * and any flag other than None makes Remove and Clear throw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace FenraNo.Collections
{
    public class SiCListDictionary<TKey, TValue> : IDictionary<TKey, TValue>, IDictionary
    {
        /// <summary>
        /// Holds the entries in insertion order; the key and value views read entry i by position,
        /// so key i and value i always come from the same element.
        /// </summary>
        private IList<KeyValuePair<TKey, TValue>> list;
        /// <summary>
        /// Starts as None, so a new instance is fully mutable; only this class and derived classes
        /// can change it.
        /// </summary>
        protected EListDictionaryFlags Flags { get; set; }

        public SiCListDictionary()
        {
            this.list = CreateList(null);
        }
        public SiCListDictionary(IDictionary dictionary)
        {
            this.list = CreateList(dictionary);
        }

        /// <summary>
        /// Because the constructors call this, an override runs before the derived class's own
        /// constructor body and cannot rely on fields set there. With a source dictionary, the list
        /// is presized to its Count and filled in enumeration order, with each key and value cast
        /// to TKey and TValue, so entries of other types throw InvalidCastException; no duplicate
        /// check is made. Without a source, an empty list is returned.
        /// </summary>
        protected virtual IList<KeyValuePair<TKey, TValue>> CreateList(IDictionary dictionary)
        {
            if (dictionary != null)
            {
                List<KeyValuePair<TKey, TValue>> ret = new List<KeyValuePair<TKey, TValue>>(dictionary.Count);
                IDictionaryEnumerator de = dictionary.GetEnumerator() as IDictionaryEnumerator;
                if (de != null)
                {
                    while (de.MoveNext())
                    {
                        // Each entry arrives boxed as a DictionaryEntry and is unpacked into a
                        // typed pair.
                        DictionaryEntry e = (DictionaryEntry)de.Current;
                        ret.Add(new KeyValuePair<TKey, TValue>((TKey)e.Key, (TValue)e.Value));
                    }
                }
                else
                {
                    while (de.MoveNext())
                        ret.Add((KeyValuePair<TKey, TValue>)de.Current);
                }

                return ret;
            }

            return new List<KeyValuePair<TKey, TValue>>();
        }

        /// <summary>
        /// Returns the position of the first entry whose key equals the argument under
        /// object.Equals, or -1 if there is none. object.Equals(null, null) is true, so a null key
        /// of a reference type can be stored and found like any other.
        /// </summary>
        protected int IndexOf(TKey key)
        {
            for (int i = 0, n = this.list.Count; i < n; i++)
            {
                if (object.Equals(key, this.list[i].Key))
                    return i;
            }

            return -1;
        }

        #region IDictionary<TKey,TValue>

        /// <summary>
        /// NoAdd is checked before the duplicate check, and keys stay unique. A new pair always
        /// goes to the end: adding "a" then "b" and later setting ["a"] leaves "a" at index 0.
        /// </summary>
        public void Add(TKey key, TValue value)
        {
            if ((this.Flags & EListDictionaryFlags.NoAdd) != 0)
                throw new NotSupportedException();

            if (ContainsKey(key))
                throw new ArgumentException("Cannot add duplicate");
            this.list.Add(new KeyValuePair<TKey, TValue>(key, value));
        }

        public bool ContainsKey(TKey key)
        {
            return IndexOf(key) >= 0;
        }

        /// <summary>
        /// Returns a new read-only view on each call; the view reads the list when it is used
        /// rather than copying it.
        /// </summary>
        public ICollection<TKey> Keys
        {
            get
            {
                return new KeyCollection(this);
            }
        }

        /// <summary>
        /// Throws whenever any flag is set, even NoAdd alone, because IsReadOnly only tests Flags
        /// against None. RemoveAt shifts later entries down by one, keeping their relative order.
        /// </summary>
        public bool Remove(TKey key)
        {
            if (this.IsReadOnly)
                throw new NotSupportedException();

            int index = IndexOf(key);
            if (index < 0)
                return false;
            this.list.RemoveAt(index);
            return true;
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            int index = IndexOf(key);
            if (index < 0)
            {
                // A missing key yields default(TValue) together with false, without throwing.
                value = default(TValue);
                return false;
            }
            value = this.list[index].Value;
            return true;
        }

        public ICollection<TValue> Values
        {
            get
            {
                return new ValueCollection(this);
            }
        }

        public TValue this[TKey key]
        {
            get
            {
                // Same scan as IndexOf; a missing key throws KeyNotFoundException instead of
                // returning a default.
                for (int i = 0, n = this.list.Count; i < n; i++)
                {
                    KeyValuePair<TKey, TValue> kv = this.list[i];
                    if (object.Equals(key, kv.Key))
                        return kv.Value;
                }

                throw new KeyNotFoundException();
            }
            set
            {
                // NoSet blocks both replacing and appending through the indexer, while NoAdd,
                // checked further down, blocks only appending.
                if ((this.Flags & EListDictionaryFlags.NoSet) != 0)
                    throw new NotSupportedException();

                int index = IndexOf(key);
                if (index >= 0)
                {
                    // The existing slot is overwritten, so the entry keeps its position in the
                    // order.
                    this.list[index] = new KeyValuePair<TKey, TValue>(key, value);
                }
                else
                {
                    if ((this.Flags & EListDictionaryFlags.NoAdd) != 0)
                        throw new NotSupportedException();

                    this.list.Add(new KeyValuePair<TKey, TValue>(key, value));
                }
            }
        }

        #endregion


        #region ICollection<KeyValuePair<TKey,TValue>>

        public void Add(KeyValuePair<TKey, TValue> item)
        {
            // Routed through Add(key, value), so the flag check and the duplicate check apply here
            // too.
            Add(item.Key, item.Value);
        }

        public void Clear()
        {
            if (this.IsReadOnly)
                throw new NotSupportedException();

            this.list.Clear();
        }

        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            // Compares whole pairs, so both key and value must match, unlike ContainsKey.
            return this.list.Contains(item);
        }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            this.list.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get
            {
                return this.list.Count;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                // Any flag, not only the combined ReadOnly value, makes the dictionary report
                // itself read-only.
                return this.Flags != EListDictionaryFlags.None;
            }
        }

        /// <summary>
        /// Removes the first pair equal in both key and value; if the key matches but the value
        /// differs, nothing is removed and false is returned.
        /// </summary>
        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            if (this.IsReadOnly)
                throw new NotSupportedException();

            return this.list.Remove(item);
        }

        #endregion


        #region IEnumerable<KeyValuePair<TKey,TValue>>

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return this.list.GetEnumerator();
        }

        #endregion


        #region IEnumerable

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return ((System.Collections.IEnumerable)this.list).GetEnumerator();
        }

        #endregion


        #region IDictionary

        void IDictionary.Add(object key, object value)
        {
            // Keys or values of another type fail in the casts before any flag or duplicate check
            // runs.
            Add((TKey)key, (TValue)value);
        }

        bool IDictionary.Contains(object key)
        {
            return ContainsKey((TKey)key);
        }

        IDictionaryEnumerator IDictionary.GetEnumerator()
        {
            return new DictionaryEnumerator(this.list.GetEnumerator());
        }

        bool IDictionary.IsFixedSize
        {
            get
            {
                // Fixed size only means no new keys; existing entries can still be replaced
                // through the indexer unless NoSet is also set.
                return (this.Flags & EListDictionaryFlags.NoAdd) != 0;
            }
        }


        bool IDictionary.IsReadOnly
        {
            get
            {
                return this.IsReadOnly;
            }
        }

        ICollection IDictionary.Keys
        {
            get
            {
                // The cast succeeds because the view classes also implement the non-generic
                // ICollection.
                return (ICollection)this.Keys;
            }
        }

        void IDictionary.Remove(object key)
        {
            Remove((TKey)key);
        }

        ICollection IDictionary.Values
        {
            get
            {
                return (ICollection)this.Values;
            }
        }

        object IDictionary.this[object key]
        {
            // Unlike the generic indexer, a missing key returns null here instead of throwing; the
            // setter goes through the generic indexer and its flag rules.
            get
            {
                TValue value;
                if (TryGetValue((TKey)key, out value))
                    return value;
                return null;
            }
            set
            {
                this[(TKey)key] = (TValue)value;
            }
        }
        #endregion

        #region ICollection

        /// <summary>
        /// Writes each element as a boxed KeyValuePair, not as a DictionaryEntry, starting at index
        /// and advancing one slot per entry.
        /// </summary>
        void ICollection.CopyTo(Array array, int index)
        {
            if (array == null)
                throw new ArgumentNullException("array");

            for (int i = 0, n = this.Count; i < n; i++)
            {
                array.SetValue(this.list[i], index++);
            }
        }

        bool ICollection.IsSynchronized
        {
            get
            {
                return false;
            }
        }

        object ICollection.SyncRoot
        {
            get
            {
                // The backing list serves as the lock object, and the Keys and Values views report
                // the same one.
                return this.list;
            }
        }

        #endregion


        /// <summary>
        /// Bit flags combined with OR; ReadOnly is NoAdd and NoSet together.
        /// </summary>
        public enum EListDictionaryFlags
        {
            None = 0,
            /// <summary>
            ///  此字典无法通过操作[]添加新项目
            /// </summary>
            NoAdd = 0x01,
            /// <summary>
            /// 此字典无法通过操作[]运算符设置索引值
            /// </summary>
            NoSet = 0x02,
            /// <summary>
            /// 这个字典是只读的
            /// </summary>
            ReadOnly = NoAdd | NoSet,
        }

        /// <summary>
        /// Adapts the list's generic enumerator to IDictionaryEnumerator. Entry, Key, Value and
        /// Current all read the inner enumerator's current pair, so they are valid only after
        /// MoveNext has returned true.
        /// </summary>
        private class DictionaryEnumerator : IDictionaryEnumerator
        {
            private readonly IEnumerator<KeyValuePair<TKey, TValue>> inner;

            internal DictionaryEnumerator(IEnumerator<KeyValuePair<TKey, TValue>> inner)
            {
                this.inner = inner;
            }

            public DictionaryEntry Entry
            {
                get
                {
                    return new DictionaryEntry(this.inner.Current.Key, this.inner.Current.Value);
                }
            }

            public object Key
            {
                get
                {
                    return this.inner.Current.Key;
                }
            }

            public object Value
            {
                get
                {
                    return this.inner.Current.Value;
                }
            }

            public object Current
            {
                get
                {
                    return this.Entry;
                }
            }

            public bool MoveNext()
            {
                return this.inner.MoveNext();
            }

            public void Reset()
            {
                this.inner.Reset();
            }
        }

        /// <summary>
        /// Base class for the Keys and Values views. The views are always read-only: their mutating
        /// members throw NotSupportedException, and every item is read by position from the owner's
        /// list through the abstract indexer.
        /// </summary>
        private abstract class KeyValueCollection<T> : ICollection<T>, ICollection
        {
            internal SiCListDictionary<TKey, TValue> dict;
            internal KeyValueCollection(SiCListDictionary<TKey, TValue> dict)
            {
                this.dict = dict;
            }


            #region ICollection<T> 成员

            void ICollection<T>.Add(T item)
            {
                throw new NotSupportedException();
            }

            void ICollection<T>.Clear()
            {
                throw new NotSupportedException();
            }

            /// <summary>
            /// Linear search using object.Equals over the enumerated items.
            /// </summary>
            public bool Contains(T item)
            {
                using (IEnumerator<T> e = this.GetEnumerator())
                {
                    while (e.MoveNext())
                    {
                        if (object.Equals(e.Current, item))
                            return true;
                    }
                }

                return false;
            }

            public void CopyTo(T[] array, int arrayIndex)
            {
                if (array == null)
                    throw new ArgumentNullException("array");

                for (int i = 0, n = this.Count; i < n; i++)
                {
                    array[arrayIndex++] = this[i];
                }
            }

            public int Count
            {
                get
                {
                    // The owner implements ICollection of pairs, so Enumerable.Count uses its
                    // Count property instead of enumerating.
                    return Enumerable.Count(this.dict);
                }
            }

            public bool IsReadOnly
            {
                get
                {
                    return true;
                }
            }

            bool ICollection<T>.Remove(T item)
            {
                throw new NotSupportedException();
            }

            #endregion

            protected abstract T this[int i] { get; }

            #region IEnumerable<T> 成员

            /// <summary>
            /// Yields items by index from 0 up to the Count read at the start.
            /// </summary>
            public IEnumerator<T> GetEnumerator()
            {
                for (int i = 0, n = this.Count; i < n; i++)
                {
                    yield return this[i];
                }
            }

            #endregion

            #region IEnumerable 成员

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return this.GetEnumerator();
            }


            #endregion

            #region ICollection 成员

            void System.Collections.ICollection.CopyTo(Array array, int index)
            {
                if (array == null)
                    throw new ArgumentNullException("array");

                for (int i = 0, n = this.Count; i < n; i++)
                {
                    array.SetValue(this[i], index++);
                }
            }

            bool System.Collections.ICollection.IsSynchronized
            {
                get
                {
                    // Forwards to the owner, so the views report the owner's synchronisation
                    // settings.
                    return ((ICollection)this.dict).IsSynchronized;
                }
            }

            object System.Collections.ICollection.SyncRoot
            {
                get
                {
                    return ((ICollection)this.dict).SyncRoot;
                }
            }

            #endregion

        }

        /// <summary>
        /// Reads the key of list entry i.
        /// </summary>
        private class KeyCollection : KeyValueCollection<TKey>
        {
            internal KeyCollection(SiCListDictionary<TKey, TValue> dict) : base(dict) { }

            protected override TKey this[int i]
            {
                get
                {
                    return this.dict.list[i].Key;
                }
            }
        }

        /// <summary>
        /// Reads the value of list entry i.
        /// </summary>
        private class ValueCollection : KeyValueCollection<TValue>
        {
            internal ValueCollection(SiCListDictionary<TKey, TValue> dict) : base(dict) { }

            protected override TValue this[int i]
            {
                get
                {
                    return this.dict.list[i].Value;
                }
            }
        }

    }
}
