/*
 * Abstract base for selection list item models; it routes the explicit SiISelectionListItem.Update
 * call to a protected abstract Update that subclasses implement.
 */
using System.Windows;

namespace FenraNo.SelectionList
{
    /// <summary>
    /// Container representing a SelectionList item.
    /// </summary>
    public abstract class SiCSelectionListItemModel : Base.SiCSelectableItemNotifyObject, SiISelectionListItem
    {
        #region SiIListItem methods.

        protected internal abstract void Update(object info);
        void SiISelectionListItem.Update(object info)
        {
            this.Update(info);
        }

	    #endregion
    }
}
