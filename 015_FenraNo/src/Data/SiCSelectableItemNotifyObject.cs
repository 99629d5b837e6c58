/*
 * Base for a selectable leaf item. IsSelected raises a change notification through the inherited
 * OnPropertyChanged, and a SiCSelectableItemsNotifyObject parent reads this flag in its
 * OnItemPropertyChanged to keep its SelectedItems list.
 */
using System;
using System.Windows;
using FenraNo.Base;

namespace FenraNo.Data
{
    /// <summary>
    /// Base class that can take with SiCSelectableItemsNotifyObject as Child of SiCItemsNotifyObject.<para/>
    /// </summary>
    /// <remarks>
    /// I think that should plays the nodes connecting in hierarchy.<para/>
    /// </remarks>
    public abstract class SiCSelectableItemNotifyObject : SiCItemNotifyObject, SiISelectable
    {
        public  const string IsSelectedPropertyName = "IsSelected";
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

        /// <summary>
        /// Runs only on a real change; an override must call base, or the IsSelected notification
        /// is lost.
        /// </summary>
        protected virtual void OnIsSelectedChanged(System.EventArgs e)
        {
            OnPropertyChanged(SiCSelectableItemNotifyObject.IsSelectedPropertyName);
        }
    }
}
