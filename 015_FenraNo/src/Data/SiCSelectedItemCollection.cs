/*
 * Holds items of one parent and prunes itself when the parent's Items change: after any change,
 * entries no longer found in the parent's collection are removed. Insertion accepts only non-null
 * items whose Parent is that same parent, and it ignores duplicates.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Collections;
using System.Collections.Specialized;
using System;
using FenraNo.Base;

namespace FenraNo.Data
{
    internal class SiCSelectedItemCollection<T> : ObservableCollection<T>
         where T : SiIChildObject
    {
        SiIItemsObject _parent;

        internal SiCSelectedItemCollection(SiIItemsObject parent)
        {
            _parent = parent;

            // Pruning is wired only when the parent's Items is an ObservableCollection<T>;
            // otherwise it never runs automatically.
            ObservableCollection<T> items = parent.Items as ObservableCollection<T>;
            if (items != null)
            {
                items.CollectionChanged += new NotifyCollectionChangedEventHandler(items_CollectionChanged);
            }
        }

        void items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateList(_parent);
        }

        protected virtual void UpdateList(SiIItemsObject parent)
        {
            // If the parent's items do not implement ICollection<T>, nothing is pruned.
            ICollection<T> items = parent.Items as ICollection<T>;
            if (items == null)
            {
                return;
            }

            // Walks from the end so a removal does not shift entries not yet visited. With three
            // entries where index 1 is gone, index 0 is still checked next.
            for (int index = Count - 1; index >= 0; index--)
            {
                if (!items.Contains(this[index]))
                {
                    RemoveItem(index);
                }
            }
        }

        /// <summary>
        /// Add also passes through here, so these checks apply to it.
        /// </summary>
        protected override void InsertItem(int index, T item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            // Compares references with the owning parent.
            if (item.Parent != _parent)
            {
                throw new ArgumentException(string.Format("Item to insert to {0} has an another Parent", index)); 
            }

            // Adding an item that is already present is silently skipped and raises no event.
            if (!this.Contains(item))
            {
                base.InsertItem(index, item);
            }
        }

        protected override void SetItem(int index, T item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            if (item.Parent != _parent)
            {
                throw new ArgumentException(string.Format("Item to insert to {0} has an another Parent", index));
            }

            // Nothing happens when the item already sits at the requested index.
            int current = this.IndexOf(item);
            if (current == index)
            {
                return;
            }

            if (current < 0)
            {
                base.SetItem(index, item);
                return;
            }

            // Equivalence to adding the last index.
            if (index < 0)
            {
                base.InsertItem(index, item);
            }
            else
            {
                RemoveItem(current);
            }

            base.SetItem(current > index ? index : index - 1, item);
        }
    }
}
