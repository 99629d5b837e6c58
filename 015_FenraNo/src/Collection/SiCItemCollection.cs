/*
 * Keeps a list of child objects whose Parent points at the owner passed to the constructor.
 * ObservableCollection routes Add, Insert, Remove, Clear and indexer assignment through the four
 * overrides here. Each override checks the item's Parent before the change and then writes the new
 * Parent through the internal interface. Inserted or assigned items must be non-null and have no
 * Parent, and removed or cleared items must still report this owner as their Parent.
 */
using FenraNo.Base;
using System;

namespace FenraNo.Collection
{
    /// <summary>
    /// Base item collection of the SiItemsObject. Check for null value before
    /// any operation. Verfiy Parent consistency too. Provides also internal
    /// change handling by setting the Parent to the new value.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    internal class SiCItemCollection<T> : SiCObservableCollection<T> where T : SiIChildObject
    {
        #region Variables
        private SiIItemsObject _parent;
        #endregion

        #region Constructors
        /// <summary>
        /// Base constructor.
        /// </summary>
        /// <param name="parent"></param>
        internal SiCItemCollection(SiIItemsObject parent)
            : base()
        {
            _parent = parent;
        }
        #endregion

        #region Methods
        protected override void ClearItems()
        {
            for (int i = 0; i < this.Count; i++)
            {
                // Every item is checked before any Parent is touched, so a mismatch throws with
                // the collection and all parents unchanged.
                if (this[i].Parent != _parent)
                {
                    throw new InvalidOperationException(
                        string.Format("Item[{0}] has another Parent", i));
                }
            }

            for (int i = 0; i < this.Count; i++)
            {
                SetParent(this[i], null);
            }

            base.ClearItems();
        }

        protected override void InsertItem(int index, T item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (item.Parent != null)
            {
                throw new ArgumentException(
                    string.Format("Item to insert to {0} has a Parent", index));
            }

            // The item is stored, and any change notification from the base is raised, before
            // Parent is assigned, so handlers still see a null Parent.
            base.InsertItem(index, item);
            SetParent(item, _parent);
        }

        protected override void RemoveItem(int index)
        {
            T item = this[index];
            if (item.Parent != _parent)
            {
                throw new InvalidOperationException(
                    string.Format("Item[{0}] has another Parent", index));
            }

            // Parent is cleared before the base removes the item, so change handlers see the item
            // already detached.
            SetParent(item, null);
            base.RemoveItem(index);
        }

        protected override void SetItem(int index, T item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            T originalItem = this[index];
            // Assigning the same instance again returns early; without this the Parent check below
            // would reject it, because it already carries this owner.
            if ((object)item == (object)originalItem)
            {
                return;
            }
            if (item.Parent != null)
            {
                throw new ArgumentException(
                    string.Format("Item to set to {0} has a Parent", index));
            }

            SetParent(originalItem, null);
            base.SetItem(index, item);
            SetParent(item, _parent);
        }

        private void SetParent(T item, SiIItemsObject parent)
        {
            // Items that do not implement the internal interface keep whatever Parent they report.
            SiIChildObjectInternal childObject = item as SiIChildObjectInternal;

            if (childObject != null)
            {
                childObject.ParentInternal = parent;
            }
        }
        #endregion
    }
}
