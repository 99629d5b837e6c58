using System;

namespace FenraNo.Base
{
    /// <summary>
    /// Basisobjekt für Objekte mit der Eigenschaft <c>IsSelected.</c>
    /// </summary>
    public abstract class SiCSelectableItemNotifyObject : SiCItemNotifyObject, SiISelectable
    {
        private Boolean _isSelected;

        /// <summary>
        /// Ruft ab oder legt fest, ob ein Item selektiert ist.
        /// </summary>
        public Boolean IsSelected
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
                    OnIsSelectedChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Wird aufgerufen, wenn sich <c>IsSelected</c> geändert hat.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnIsSelectedChanged(EventArgs e)
        {
            OnPropertyChanged("IsSelected");
        }
    }
}
