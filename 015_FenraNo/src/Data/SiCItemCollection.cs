/*
 * An observable collection that keeps each item under at most one parent. Inserting assigns the
 * owning SiIItemsObject as the item's parent, and removing or clearing resets it to null. Null
 * items and items that already report a parent cannot be inserted or set. Removal and clear refuse
 * items whose Parent is not the owner. The parent is written only through
 * SiIChildObjectInternal.ParentInternal, so an item without that interface keeps whatever Parent
 * it reports, and later ownership checks compare that unchanged value.
 */
namespace FenraNo.Data
{
    using System;
    using FenraNo.Collections;
    using FenraNo.Base;

    /// <summary>
    /// Provides a collection of items taking care of parent/child relationship.
    /// </summary>
    /// <typeparam name="T">Parameter T</typeparam>
    internal class SiCItemCollection<T> : SiCObservableCollection<T> where T : SiIChildObject
    {
        #region Fields

        /// <summary>
        /// The parent of this collection
        /// </summary>
        private SiIItemsObject _parent;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SiCItemCollection&lt;T&gt;"/> class. 
        /// </summary>
        /// <param name="parent">The parent of this collection.</param>
        internal SiCItemCollection(SiIItemsObject parent)
        {
            // The owner is fixed for the collection's lifetime and is never reassigned.
            _parent = parent;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// When overridden in a derived class, removes all elements from the collection.
        /// This method checks wether any of the items is not the content of the parent.
        /// </summary>
        /// <exception cref="T:System.InvalidOperationException">
        ///   Item[{0}] has another Parent.
        ///   <newpara/>
        ///   The clear method cannot be called during an event.
        /// </exception>
        protected override void ClearItems()
        {
            int index;
            // Every item is checked before any parent is touched, so a failed clear leaves all
            // items and parents as they were.
            for (index = 0; index < Count; index++)
            {
                if (this[index].Parent != _parent)
                {
                    throw new InvalidOperationException(string.Format("Item[{0}] has another Parent", index));
                }
            }

	        // Parents are reset before the base clear, so the items are already detached when the
	        // base collection empties. Reentrancy is checked first, so a clear that the base
	        // refuses leaves the parents as they were.
	        CheckReentrancy();
	        for (index = 0; index < Count; index++)
	        {
	            SetParent(this[index], null);
	        }

            base.ClearItems();
        }

        /// <summary>
        /// Inserts an element into the collection at the specified index.
        /// Throws an exception if the item to insert either have a parent or is null.
        /// </summary>
        /// <param name="index">The zero-based index at which item should be inserted.</param>
        /// <param name="item">The object to insert.</param>
        /// <exception cref="T:System.ArgumentNullException">
        ///   item is null.
        /// </exception>
        /// <exception cref="T:System.ArgumentException">
        ///   Item to insert to {0} has a Parent.
        /// </exception>
        protected override void InsertItem(int index, T item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            // This stops one item from sitting in two collections. To move an item, remove it from
            // its current owner first.
            if (item.Parent != null)
            {
                throw new ArgumentException(string.Format("Item to insert to {0} has a Parent", index));
            }

            base.InsertItem(index, item);
            // The parent is assigned only after the base insert succeeds, so a failing insert
            // leaves the item detached.
            SetParent(item, _parent);
        }

        /// <summary>
        /// Removes the element at the specified index of the collection.
        /// Throws an exception if the item to remove does not belong to this collection.
        /// </summary>
        /// <param name="index">The zero-based index of the element to remove.</param>
        /// <exception cref="T:System.InvalidOperationException">
        ///   Item[{0}] has another Parent.
        /// </exception>
        protected override void RemoveItem(int index)
        {
            T item = this[index];
            // The item is removed only if it still reports this owner. The parent is cleared
            // before the base removal.
            if (item.Parent != _parent)
            {
                throw new InvalidOperationException(string.Format("Item[{0}] has another Parent", index));
            }

            CheckReentrancy();
            SetParent(item, null);
            base.RemoveItem(index);
        }

        /// <summary>
        /// Replaces the element at the specified index.
        /// Throws an exception if the item is null or has a parent already.
        /// Replacing an item with itself does nothing.
        /// </summary>
        /// <param name="index">The zero-based index of the element to replace.</param>
        /// <param name="item">The new value for the element at the specified index.</param>
        /// <exception cref="T:System.ArgumentNullException">
        ///   item is null.
        /// </exception>
        /// <exception cref="T:System.ArgumentException">
        ///   Item to set to {0} has a Parent.
        /// </exception>
        protected override void SetItem(int index, T item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            T old = this[index];
            // Setting the same instance again does nothing. Without this check, the parent test
            // below would reject the item, because its parent is already the owner.
            if (object.ReferenceEquals(item, old))
            {
                return;
            }

            if (item.Parent != null)
            {
                throw new ArgumentException(string.Format("Item to set to {0} has a Parent", index));
            }

            // The order is: detach the old item, store the new one, then attach it. Unlike
            // RemoveItem, the old item's parent is not checked first.
            CheckReentrancy();
            SetParent(old, null);
            base.SetItem(index, item);
            SetParent(item, _parent);
        }

        /// <summary>
        /// Sets the parent of the item. It can be null to refer to not having a parent.
        /// </summary>
        /// <param name="item">The item whose parent is to be set.</param>
        /// <param name="parent">The parent object.</param>
        private void SetParent(T item, SiIItemsObject parent)
        {
            SiIChildObjectInternal internalItem = item as SiIChildObjectInternal;
            if (internalItem != null)
            {
                internalItem.ParentInternal = parent;
            }
        }

        #endregion Methods
    }
}
