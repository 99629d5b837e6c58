namespace FenraNo.SelectionList
{
	using System;
	using System.Collections;
	using System.Collections.Generic;

	using System.Windows;

	using Base;
	using Diagnostics;

	/// <summary>
	/// The SelectionListModel classes are gathered together to a single SelectionList.
	/// </summary>
	/// <typeparam name="TKey">Item identifier key type.</typeparam>
	/// <typeparam name="TItemData">Data type to use.</typeparam>
	/// <typeparam name="TSelectionListType">Meaning and rendering of SelectionList.</typeparam>
	public abstract class SiCSelectionListModel<TKey, TItemData, TSelectionListType>
		: SiCSelectionListModel<TKey, SiISelectionListItem, TItemData, TSelectionListType> where TSelectionListType : struct
	{
		protected SiCSelectionListModel()
		{
		}
	}

	/// <summary>
	/// The SelectionListModel classes are gathered together to a single SelectionList.
	/// </summary>
	/// <typeparam name="TKey">Item identifier key type.</typeparam>
    /// <typeparam name="TItem">Item type to use.</typeparam>
	/// <typeparam name="TItemData">Data type to use.</typeparam>
	/// <typeparam name="TSelectionListType">Meaning and rendering of SelectionList.</typeparam>
    public abstract class SiCSelectionListModel<TKey, TItem, TItemData, TSelectionListType>
        : Base.SiCSelectableItemsNotifyObject<TKey, TItem>, SiISelectionList<TItemData, TSelectionListType> where TItem : SiISelectionListItem
        where TSelectionListType : struct
	{
		/// <summary>
		/// Type of SelectionList.
		/// </summary>
		private TSelectionListType _selectionListType;
        private bool _isAnyItemVisible;

        /// <summary>
        /// Factory method for creating an item container.
        /// </summary>
        /// <param name="info">Item data.</param>
        /// <returns>A new item container.</returns>
        protected abstract TItem CreateItemModel(TItemData info);

        /// <summary>
        /// Retrieves the item container for the given item data.
        /// </summary>
        /// <param name="info">Item data.</param>
        /// <returns>Item container for the given item data or null.</returns>
        protected abstract TItem GetItemModel(TItemData info);

        /// <summary>
		/// Adds the item to the list of contained objects.
		/// </summary>
		/// <param name="info">Item data to add.</param>
		public virtual void AddItem(TItemData info)
		{
            var itemModel = CreateItemModel(info);

            this.Items.Add(itemModel);
            itemModel.Update(info);

            this.OnItemAdded(info, itemModel);
		}

        /// <summary>
        /// Adds the specified list of items at once.
        /// </summary>
        /// <param name="list">List of items to add.</param>
        public void AddRange(IList list)
        {
		    var newItems = new List<TItem>();
		    var itemByInfoDictionary = new Dictionary<TItemData/*info*/, TItem>();

		    foreach (TItemData info in list)
		    {
                // create a new Item.
                TItem itemModel = CreateItemModel(info);

                // update data.
                itemModel.Update(info);

                // add to collection.
                newItems.Add(itemModel);
                itemByInfoDictionary[info] = itemModel;
		    }

            Items.AddRange(newItems);

            foreach (TItemData info in list)
            {
                OnItemAdded(info, itemByInfoDictionary[info]);
            }

            this.OnItemRangeAdded(list);
        }

        /// <summary>
        /// Method called right after list items are added.
        /// </summary>
        /// <param name="list">List of items.</param>
        protected virtual void OnItemRangeAdded(IList list)
        {
        }

        /// <summary>
        /// Method called right after an item has added.
        /// </summary>
        /// <param name="info">Item info.</param>
        /// <param name="itemModel">Item model.</param>
        protected virtual void OnItemAdded(TItemData info, TItem itemModel)
        {
        }

        /// <summary>
		/// Updates the item to the list of contained objects.
		/// </summary>
		/// <param name="info">Item data to update.</param>
        public virtual bool UpdateItem(TItemData info)
		{
            // get existing item
            var item = GetItemModel(info);

            if (item != null)
            {
                // update the data
                item.Update(info);

                OnItemUpdated(info, item);
            }
            else if (SiCLogger.IsDevelopmentLoggingEnabled)
            {
                SiCLogger.LogWithObjectMembers(SiELogLevel.Info, "UpdateItem: Cannot find item in SelectionList", info);
            }

		    return item != null;
		}

        public void UpdateRange(IList list)
        {
            foreach (TItemData i in list)
            {
                UpdateItem(i);
            }

            this.OnItemRangeUpdated(list);
        }

        protected virtual void OnItemRangeUpdated(IList list)
        {
        }

        /// <summary>
        /// Method called right after item has been updated.
        /// </summary>
        /// <param name="info">Item info.</param>
        /// <param name="itemModel">Item model.</param>
        protected virtual void OnItemUpdated(TItemData info, TItem itemModel)
        {
        }

        /// <summary>
		/// Removes the item from the list of contained objects.
		/// </summary>
		/// <param name="info">Item data to remove.</param>
		public virtual bool RemoveItem(TItemData info)
		{
		    if (this.Items == null || this.Items.Count == 0)
		    {
		        return false;
		    }

            TItem item = GetItemModel(info);

            bool removed = Items.Remove(item);

            this.OnItemRemoved(info, item);

            return removed;
        }

        public void RemoveRange(IList list)
        {
            foreach (TItemData info in list)
            {
                RemoveItem(info);
            }

            this.OnItemRangeRemoved(list);
        }

        protected virtual void OnItemRangeRemoved(IList list)
        {
        }

        /// <summary>
        /// Method called right after item has been removed.
        /// </summary>
        /// <param name="info">Item info.</param>
        /// <param name="itemModel">Item model.</param>
        protected virtual void OnItemRemoved(TItemData info, TItem itemModel)
        {
        }
        
        /// <summary>
		/// Removes all items from the list.
		/// </summary>
		public virtual void ClearItems()
		{
		    Items.Clear();
		    this.OnItemsCleared();
		}

        protected virtual void OnItemsCleared()
        {
        }

        /// <summary>
        /// Gets or sets the type of the SelectionList.
        /// </summary>
        public TSelectionListType SelectionListType
        {
            get { return _selectionListType; }

            set
            {
                if (!this._selectionListType.Equals(value))
                {
                    this._selectionListType = value;
                    OnPropertyChanged("SelectionListType");
                }
            }
        }

        /// <summary>
		/// Indicates whether the SelectionList should be displayed on the crystal layer or not.
		/// </summary>
		/// <returns>Should be rendered on crystal or not.</returns>
		public virtual bool ShowOnCrystalLayer()
		{
		    return false;
		}

		/// <summary>
		/// Gets the type of container which this SelectionList is hosted in.
		/// </summary>
		public virtual Type ContainerType
		{
		    get { return null; }
		}

        /// <summary>
        /// Gets the currently selected item.
        /// </summary>
        /// <returns>Item info.</returns>
        public virtual object GetSelectedItem()
        {
            return null;
        }

        #region Visible flag handling

        /// <summary>
        /// Raised when items are changed.
        /// </summary>
        /// <param name="e">Event data.</param>
        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            this.IsAnyItemVisible = CheckItemsVisible();
        }

        /// <summary>
        /// Raised when this IsVisible changes.
        /// </summary>
        /// <param name="eventArgs">Event data.</param>
        protected override void OnIsVisibleChanged(EventArgs eventArgs)
        {
            base.OnIsVisibleChanged(eventArgs);
            this.IsAnyItemVisible = CheckItemsVisible();
        }

        /// <summary>
        /// Raised when item IsVisible has changed.
        /// </summary>
        protected override void OnItemPropertyChanged(Base.SiIChildObject item, string propertyName)
        {
            base.OnItemPropertyChanged(item, propertyName);
            this.IsAnyItemVisible = CheckItemsVisible();
        }

        /// <summary>
        /// Checks if this is visible and if any of the contained items is visible.
        /// </summary>
        private bool CheckItemsVisible()
        {
            IList<TItem> items = this.Items;

            if (IsVisible && items.Count > 0)
            {
                for (int i = items.Count - 1; i >= 0; i--)
                {
                    if (items[i].IsVisible)
                    {
                        return true;
                    }
                }
            }
            
            return false;
        }

        /// <summary>
        /// Gets whether any item is visible or not.
        /// </summary>
        public bool IsAnyItemVisible
        {
            get
            {
                return this._isAnyItemVisible;
            }

            private set
            {
                if (_isAnyItemVisible != value)
                {
                    this._isAnyItemVisible = value;
                    OnIsAnyItemVisible(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Raised when IsAnyItemVisible has changed.
        /// </summary>
        /// <param name="eventArgs">Event data.</param>
        protected virtual void OnIsAnyItemVisible(EventArgs eventArgs)
        {
            OnPropertyChanged("IsAnyItemVisible");
        }

        #endregion Visible flag handling
    }
}
