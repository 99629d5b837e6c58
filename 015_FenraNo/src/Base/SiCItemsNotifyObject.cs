/*
 * Plain-CLR counterparts of the items base classes. The item list is created lazily on the first
 * read of Items, wired to OnItemsChanged, and announced through PropertyChanged. The derived class
 * adds a GuiElementKey that also serves as ItemKey and raises notifications for both names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.ComponentModel;
using FenraNo.Collection;

namespace FenraNo.Base
{
    /// <summary>
    /// SiC-Control mit Items.
    /// </summary>
    public abstract class SiCItemsNotifyObject<TItem> : SiCItemNotifyObject, SiIItemsObject
        where TItem : SiIChildObject
    {

        /// <summary>
        /// Stays null until Items is first read. It holds a SiCItemCollection, which must derive
        /// from SiCObservableCollection for the assignment to compile.
        /// </summary>
        private SiCObservableCollection<TItem> _items;
        /// <summary>
        /// <c>Collection</c> der Items.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public SiCObservableCollection<TItem> Items
        {
            get
            {
                // The first call to the getter builds the collection and hooks OnItemsChanged. It
                // then raises PropertyChanged for Items from inside the getter itself.
                if (_items == null)
                {
                    var items = new SiCItemCollection<TItem>(this);
                    items.CollectionChanged += (sender, e) => this.OnItemsChanged(e);
                    // The collection is stored before the notification is raised, so a handler
                    // that reads Items gets this instance instead of building a second one.
                    _items = items;
                    OnPropertyChanged("Items");
                }
                return _items;
            }
        }

        /// <summary>
        /// .
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// .
        /// </summary>
        /// <param name="item"></param>
        /// <param name="propertyName"></param>
        protected override void OnItemPropertyChanged(SiIChildObject item, string propertyName)
        {
            base.OnItemPropertyChanged(item, propertyName);
        }

        /// <summary>
        /// Löst das <c>PropertyChanged</c>-Ereignis aus.
        /// </summary>
        /// <param name="propertyName">Name des geänderten Properties.</param>
        protected override void OnPropertyChanged(string propertyName)
        {
            // The base raises PropertyChanged and then passes the change up to the parent.
            base.OnPropertyChanged(propertyName);
        }

        #region IItemsObject
        /// <summary>
        /// Reading through the interface also triggers the lazy creation.
        /// </summary>
        IEnumerable SiIItemsObject.Items { get { return Items; } }
        #endregion
    }


    /// <summary>
    /// SiC-Control mit <c>GuiElementKey</c> und Items.
    /// </summary>
    /// <typeparam name="TGuiElementKey">Type zur Identifizierung vom GUI-Element.</typeparam>
    public abstract class SiCItemsNotifyObject<TGuiElementKey, TItem> : SiCItemsNotifyObject<TItem>
         where TItem : SiIChildObject
    {
        /// <summary>
        /// The setter compares with Object.Equals, which also handles null keys. Setting 5 and then
        /// 5 again raises nothing the second time. A real change raises GuiElementKey and then
        /// ItemKey, because ItemKey returns this field.
        /// </summary>
        private TGuiElementKey _guiElementKey;

        /// <summary>
        /// Identifiziert das GUI-Element.
        /// </summary>
        public TGuiElementKey GuiElementKey { get { return _guiElementKey; } set { if (!Object.Equals(_guiElementKey, value)) { _guiElementKey = value; OnPropertyChanged("GuiElementKey"); OnPropertyChanged("ItemKey"); } } }

        /// <summary>
        /// ItemKey.
        /// </summary>
        public override object ItemKey { get { return _guiElementKey; } }

    }
}
