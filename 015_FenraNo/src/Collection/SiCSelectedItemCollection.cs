using FenraNo.Base;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace FenraNo.Collection
{
    /// <summary>
    /// The list of SelectedItems will be kept in sync
    /// with the SelectedItems from the parent controlwith the
    /// help of the function UpdateList() that verify each item from this list
    /// if they are still in parent's SelectedItems.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    internal class SiCSelectedItemCollection<T> : ObservableCollection<T> where T : SiIChildObject
    {
        #region Variables
        private SiIItemsObject _parent;
        #endregion

        #region Methods
        protected virtual void UpdateList(SiIItemsObject parent)
        {
            ICollection<T> items = parent.Items as ICollection<T>;

            if (items == null)
                return;

            for (int i = Count - 1; i >= 0; i--)
            {
                if (!items.Contains(this[i]))
                {
                    RemoveItem(i);
                }
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Base Constructor with parent container that contains the items.
        /// is updated on the collection changes.
        /// </summary>
        /// <param name="parent"></param>
        internal SiCSelectedItemCollection(SiIItemsObject parent)
        {
            _parent = parent;
            if (parent.Items is ObservableCollection<T> item)
            {
                item.CollectionChanged += new NotifyCollectionChangedEventHandler(items_CollectionChanged);
            }
        }
        #endregion

        #region Event Handler
        private void items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateList(_parent);
        }
        #endregion
    }
}
