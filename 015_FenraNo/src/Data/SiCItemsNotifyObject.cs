/*
 * Hierarchical data nodes. SiCItemsNotifyObject creates its child collection lazily and forwards
 * every change of it to the virtual OnItemsChanged; every property notification is also written to
 * a trace. SiCSelectableItemsNotifyObject adds its own IsSelected flag and a SelectedItems list,
 * which follows the children's reported property changes and is emptied on a Reset. The
 * two-parameter variant adds a key that doubles as ItemKey, so setting it notifies both names.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using FenraNo.Diagnostics;
using FenraNo.Base;

namespace FenraNo.Data
{
    /// <summary>
    /// Base class that can take with SiCSelectableItemNotifyObject as a Child of SiCItemsNotifyObject.<para/>
    /// </summary>
    /// <remarks>
    /// It should plays the nodes connecting in hierarchy and store lower nodes in Items.<para/>
    /// If you want it to do, derive from SiCSelectableItemsNotifyObject.<para/>
    /// </remarks>
    /// <typeparam name="TItem">It should be a SiCSelectableItemNotifyObject.</typeparam>
    public abstract class SiCItemsNotifyObject<TItem> : SiCItemNotifyObject, SiIItemsObject
        where TItem : SiIChildObject
    {
        #region Items

        /// <summary>
        /// Content visibility makes designer serialization write the items rather than the
        /// collection reference.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public SiCObservableCollection<TItem> Items
        {
            get
            {
                // Created on first read, whether through this property or the interface one; the
                // new collection receives this object as its owner.
                if (_items == null)
                {
                    SiCItemCollection<TItem> newItems = new SiCItemCollection<TItem>(this);
                    // Every CollectionChanged of the collection reaches OnItemsChanged, including
                    // the single Reset that follows an AddRange.
                    newItems.CollectionChanged += (sender, e) => 
                    {
                        this.OnItemsChanged(e);
                    };
                    // Assigned before the notification, so a listener that reads Items during it
                    // gets this same instance instead of creating a second one.
                    _items = newItems;
                    this.OnPropertyChanged("Items");
                }

                return _items;
            }
        }
        private SiCObservableCollection<TItem> _items;

        /// <summary>
        /// Empty hook for derived classes; the selectable subclass uses it to react to Reset.
        /// </summary>
        protected virtual void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
        }

        #endregion

        #region Interface

        /// <summary>
        /// Explicit interface member that shares the same lazily created collection.
        /// </summary>
        System.Collections.IEnumerable SiIItemsObject.Items
        {
            get { return this.Items; }
        }

        #endregion


        /// <summary>
        /// Invoked after this or a child item with Behavior of Notification to UI was changed property.<para/>
        /// </summary>
        /// <remarks>
        /// behavior.IsNotifyTargetItem is 'true'. <para/>
        /// If you want to do that toggled with current object,
        /// Insert code dede.IsXXX = e.Item == this... in an overrided function. <para/>
        /// If you want to know the other details, Read the SiCItemDependencyObject's annotation.<para/>
        /// </remarks>
        protected override void OnItemPropertyChanged(SiIChildObject item, string propertyName)
        {
            base.OnItemPropertyChanged(item, propertyName);
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            // The base notification goes first, then a trace entry naming the property. The trace
            // follows every notification, including "Items" raised from the getter.
            base.OnPropertyChanged(propertyName);

            SiCDebugHelper.TraceWithSource(
                new SiCCallSiteInfo(),
                this, 
                "OnPropertyChanged(\"{0}\") - > '{1}'",
                propertyName,
                new SiCMemberFormat(this, propertyName, ", ")
                );
        }
    }

    /// <summary>
    /// You can only when the child collection only contain a instance implemented SiISelectable interface of child type.<para/>
    /// </summary>
    /// <typeparam name="TItem">Type of child.</typeparam>
    public abstract class SiCSelectableItemsNotifyObject<TItem> : SiCItemsNotifyObject<TItem>,
        SiISelection<TItem>, SiISelectable
        where TItem : SiIChildObject, SiISelectable
    {
        #region IsSelected and OnIsSelectedChanged

        /// <summary>
        /// This node's own selection state, separate from the SelectedItems of its children.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnIsSelectedChanged(System.EventArgs.Empty);
                }
            }
        }
        private bool _isSelected;

        protected virtual void OnIsSelectedChanged(System.EventArgs e)
        {
            this.OnPropertyChanged("IsSelected");
        }
        #endregion

        #region Subscriber of changing child status.

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);

            // Reset empties the list; Remove and Replace drop the children that left. After a Reset,
            // selected children reappear only when they next report a property change.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                _selectedItems.Clear();
            }
            else if ((e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace) && e.OldItems != null)
            {
                foreach (object oldItem in e.OldItems)
                {
                    if (oldItem is TItem && (e.NewItems == null || !e.NewItems.Contains(oldItem)))
                    {
                        _selectedItems.Remove((TItem)oldItem);
                    }
                }
            }
        }

        /// <summary>
        /// Reacts to any property name a child reports, not only IsSelected, so the list follows
        /// the child's current flag whenever the child notifies.
        /// </summary>
        protected override void OnItemPropertyChanged(SiIChildObject item, string propertyName)
        {
            base.OnItemPropertyChanged(item, propertyName);

            // "is SiISelectable" : 
            //   If you include TItem a specific class, it has to check that a child whether is of TItem type.
            if (item is TItem)
            {
                TItem selectable = (TItem)item;
                if (selectable.IsSelected)
                {
                    // The Contains check keeps each child at most once: two reports from a
                    // selected child add it once. Removing a child that is not listed does
                    // nothing.
                    if (!_selectedItems.Contains(selectable))
                    {
                        _selectedItems.Add(selectable);
                    }
                }
                else
                {
                    _selectedItems.Remove(selectable);
                }
            }
        }

        #endregion

        #region SelectedItems

        public ObservableCollection<TItem> SelectedItems
        {
            get
            {
                return _selectedItems;
            }
        }
        /// <summary>
        /// Created with the object, so it is never null, and the getter always returns this same
        /// instance.
        /// </summary>
        private ObservableCollection<TItem> _selectedItems = new ObservableCollection<TItem>();

        protected virtual void OnSelectedItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            // "IsSelected" is not mistake.
            this.OnPropertyChanged("IsSelected");
        }
        #endregion
    }

    /// <summary>
    /// This is a kind of child that is detailed appearance on a view with GUI element. <para/>
    /// </summary>
    /// <remarks>
    /// You would only inherit and ensure overrides according to the GUI element of own.<para/>
    /// </remarks>
    /// <typeparam name="TGuiElementKey">Type which is unique on hierarchy.</typeparam>
    /// <typeparam name="TItem">Item type of collection in a child.</typeparam>
    public abstract class SiCSelectableItemsNotifyObject<TGuiElementKey, TItem> : SiCSelectableItemsNotifyObject<TItem>
        where TItem : SiIChildObject, SiISelectable
    {
        #region GuiElementKey & ItemKey

        public TGuiElementKey GuiElementKey 
        {
            get
            {
                return _guiElementKey;
            }
            set
            {
                // object.Equals handles a null key and compares value-type keys by value, so
                // setting an equal key raises nothing.
                if (!object.Equals(_guiElementKey, value))
                {
                    _guiElementKey = value;
                    // if user set a key, would be also affecting to Key property. (Key : It has referred from SiCItemsControl)
                    OnPropertyChanged("GuiElementKey");
                    // ItemKey returns the same field, so its listeners are told too.
                    OnPropertyChanged("ItemKey");
                }
            }
        }
        private TGuiElementKey _guiElementKey;

        /// <summary>
        /// Returns default(TGuiElementKey), boxed, until a key is set.
        /// </summary>
        public override object ItemKey
        {
            get
            {
                return _guiElementKey;
            }
        }
        #endregion
    }
}
