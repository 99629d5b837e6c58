using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using FenraNo.Data;

namespace FenraNo.Base
{
    /// <summary>
    /// Basisobjekt für Objekte mit der Eigenschaft <c>IsSelected</c> und Items.
    /// </summary>
    public abstract class SiCSelectableItemsNotifyObject<TItem> : SiCItemsNotifyObject<TItem>, SiISelection<TItem>, SiISelectable where TItem : SiIChildObject, SiISelectable
    {
        #region private
        private ObservableCollection<TItem> _selectedItems = new ObservableCollection<TItem>();
        private Boolean _isSelected;

        /// <summary>
        /// Ruft ab oder legt fest, ob ein Item selektiert ist.
        /// </summary>
        public Boolean IsSelected { get { return _isSelected; } set { if (_isSelected != value) { _isSelected = value; OnIsSelectedChanged(EventArgs.Empty); } } }

        /// <summary>
        /// Ruft die selektierten Items ab.
        /// </summary>
        public ObservableCollection<TItem> SelectedItems { get { return _selectedItems; } }

        /// <summary>
        /// .
        /// </summary>
        /// <param name="e"></param>
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                _selectedItems.Clear();
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (var item in e.OldItems.OfType<TItem>())
                {
                    if (item.IsSelected)
                    {
                        if (_selectedItems.Contains(item))
                        { _selectedItems.Remove(item); }
                    }
                }
            }
        }

        /// <summary>
        /// .
        /// </summary>
        /// <param name="item"></param>
        /// <param name="propertyName"></param>
        protected override void OnItemPropertyChanged(SiIChildObject item, string propertyName)
        {
            base.OnItemPropertyChanged(item, propertyName);

            if (item is TItem)
            {
                var selectableItem = (TItem)item;
                if (selectableItem.IsSelected)
                {
                    if (!_selectedItems.Contains(selectableItem))
                    { _selectedItems.Add(selectableItem); }
                }
                else
                { _selectedItems.Remove(selectableItem); }
            }
        }

        /// <summary>
        /// .
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnIsSelectedChanged(EventArgs e)
        {
            OnPropertyChanged("IsSelected");
        }

        /// <summary>
        /// .
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnSelectedItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("IsSelected");
        }
        #endregion
    }

    /// <summary>
    /// Basisobjekt für Objekte mit der Eigenschaft <c>IsSelected</c>, <c>GuiElementKey</c> und Items.
    /// </summary>
    /// <typeparam name="TGuiElementKey">Type zur Identifizierung vom GUI-Element.</typeparam>
    public abstract class SiCSelectableItemsNotifyObject<TGuiElementKey, TItem> : SiCSelectableItemsNotifyObject<TItem>
        where TItem : SiIChildObject, SiISelectable
    {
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
