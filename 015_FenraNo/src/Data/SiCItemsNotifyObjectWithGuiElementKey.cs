/*
 * Adds to SiCItemsNotifyObject<TItem> a GuiElementKey that also serves as ItemKey. Assigning a
 * value that differs under object.Equals raises PropertyChanged for both names. Assigning an equal
 * value, including null over null, raises nothing.
 */
using FenraNo.Base;

namespace FenraNo.Data
{
    /// <summary>
    /// Implements a base class that supports hosting a collection of items. In addition to that
    /// this class realize the implementation of <code>INotifyPropertyChanged</code>
    /// </summary>
    /// <typeparam name="TGuiElementKey">The type of an element key.</typeparam>
    /// <typeparam name="TItem">The type of an item.</typeparam>
    public abstract class SiCItemsNotifyObject<TGuiElementKey, TItem> :
        SiCItemsNotifyObject<TItem>
        where TItem : SiIChildObject
    {
        /// <summary>
        /// Implements the GuiElementKey.
        /// </summary>
        private TGuiElementKey _guiElementKey;

        /// <summary>
        /// Gets or sets the gui element key.
        /// </summary>
        public TGuiElementKey GuiElementKey
        {
            get
            {
                return this._guiElementKey;
            }

            set
            {
                if (!object.Equals(this._guiElementKey, value))
                {
                    this._guiElementKey = value;
                    this.OnPropertyChanged("GuiElementKey");
                    // ItemKey reads the same field, so its listeners must be notified as well.
                    this.OnPropertyChanged("ItemKey");
                }
            }
        }

        /// <summary>
        /// When overridden in a derived class, gets the item's key value.
        /// </summary>
        public override object ItemKey
        {
            get
            {
                // Value-type keys are boxed here, so callers comparing ItemKey values should use
                // Equals, not reference equality.
                return this._guiElementKey;
            }
        }
    }
}
