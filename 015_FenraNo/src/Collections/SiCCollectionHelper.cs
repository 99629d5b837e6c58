/*
 * Connects added, removed and reset callbacks to the items of a collection and provides a sorted
 * copy of a sequence. Registration runs the added callback over the current items first. If the
 * collection is observable, a disposable helper then forwards its change notifications to the
 * callbacks. Disposing that helper unsubscribes and runs removed over the remaining items, so
 * added and removed stay paired over the collection's lifetime.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;

namespace FenraNo.Collections
{
    /// <summary>
    /// Helper class for collections.
    /// </summary>
    public static class SiCCollectionHelper
    {
        /// <summary>
        /// Registers one or both helper methods for all enumerable elements in the list.
        /// </summary>
        public static IDisposable RegisterItemHelper<T>(this IEnumerable<T> list,
            Action<T> added, Action<T> removed,
            Action resetted = null, bool doAddedOnReset = true)
        {
            // The added callback runs over existing items before any subscription exists, so items
            // inserted during those calls are not reported twice.
            if (list == null)
                throw new ArgumentNullException(nameof(list));

            if (added != null)
                foreach (var item in list)
                    added(item);

            // For a plain list null is returned, so callers must allow for a null IDisposable; the
            // removed callback is never run for such a list.
            if (list is INotifyCollectionChanged)
                return new ItemHelper<T>(list, added, removed, resetted, doAddedOnReset);

            return null;
        }
        /// <summary>
        /// Converts a collection to a sorted list.
        /// </summary>
        /// <typeparam name="T">The type of the element.</typeparam>
        /// <param name="list">The unsorted collection.</param>
        /// <param name="comparer">The comparer.</param>
        /// <returns>Returns a new sorted list.</returns>
        public static IList<T> ToSortedList<T>(this IEnumerable<T> list, IComparer<T> comparer)
        {
            // Works on a copy, so the source is left unchanged. List.Sort is not stable, so equal
            // elements may change order, and a null comparer uses Comparer<T>.Default.
            var sortedList = new List<T>(list);
            sortedList.Sort(comparer);
            return sortedList;
        }

        #region Nested type: ItemHelper<T>

        /// <summary>
        /// Helper class for collection item handling.
        /// </summary>
        private class ItemHelper<T> : IDisposable
        {
            private readonly bool _doAddedOnReset;
            private Action<T> _added;
            private IEnumerable<T> _list;
            private Action<T> _removed;
            private Action _resetted;

            public ItemHelper(IEnumerable<T> list, Action<T> added, Action<T> removed, Action resetted, bool doAddedOnReset)
            {
                _list = list;
                _added = added;
                _removed = removed;
                _resetted = resetted;
                _doAddedOnReset = doAddedOnReset;

                ((INotifyCollectionChanged)list).CollectionChanged += OnCollectionChanged;
            }

            /// <summary>
            /// Invoked when the collection has changed.
            /// </summary>
            private void OnCollectionChanged(object sender,
                System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
            {
                // Reset carries no old items, so removed is not called for what disappeared.
                // Instead resetted runs, and then added may run over the whole current content.
                if (e.Action == NotifyCollectionChangedAction.Reset)
                {
                    if (this._resetted != null)
                        this._resetted();

                    // Add the new elements?
                    if (this._doAddedOnReset && this._added != null)
                        foreach (T item in this._list)
                            this._added(item);
                }
                else
                {
                    // Remove old elements
                    if (this._removed != null && e.OldItems != null && e.OldItems.Count > 0)
                        foreach (T item in e.OldItems)
                            this._removed(item);

                    // Add new elements
                    if (this._added != null && e.NewItems != null && e.NewItems.Count > 0)
                        foreach (T item in e.NewItems)
                            this._added(item);
                }
            }

            #region IDisposable Members

            /// <summary>
            /// Deconstructs all registered callbacks
            /// </summary>
            public void Dispose()
            {
                // Clearing _list at the end makes a second Dispose do nothing.
                if (this._list != null)
                {
                    ((INotifyCollectionChanged)this._list).CollectionChanged -= OnCollectionChanged;

                    // Removed runs over the list's current content, pairing each earlier added
                    // call before the callbacks are dropped.
                    if (this._removed != null)
                        foreach (T item in this._list)
                            this._removed(item);

                    this._list = null;
                    this._added = null;
                    this._removed = null;
                    this._resetted = null;
                }
            }
            #endregion // IDisposable Members
        }

        #endregion
    }
}
