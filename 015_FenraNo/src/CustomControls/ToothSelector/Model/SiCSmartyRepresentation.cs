/*
 * Holds the bindable state of one smarty element and, while the pointer is over it, substitutes
 * preview values for its type and visibility.
 */
using System.ComponentModel;
using System.Collections.Generic;
using FenraNo.CustomControls.ToothSelector.ToolTips.Informations;

namespace FenraNo.CustomControls.ToothSelector.Model
{
   /// <summary>
   /// Representation of a tooth selector smarty element.
   /// </summary>
   public class SiCSmartyRepresentation : SiCToothSelectorElementRepresentationBase
   {
      #region Member

      private SiEToothOverlaySmartyType _smartyType;

      private bool _isTypeVisible = true;

      private List<SiCToothSelectorToolTipInformationBase> _toolTipInformations;

      private bool _isTurned;

      /// <summary>
      /// Starts false, as does _isTurned, while _isTypeVisible starts true so a new smarty shows
      /// its type.
      /// </summary>
      private bool _isSelected;

      #endregion

      #region Public Properties

      public SiEToothOverlaySmartyType SmartyType
      {
         get
         {
            if (IsMouseOver)
            {
               // Previews the controller's active smarty type during hover, so the icon shows what
               // a click would set. The stored value returns once IsMouseOver turns false.
               return SiCToothSelectorController.Instance.ActiveSmartyType;
            }
            return _smartyType;
         }
         set
         {
            // Only a real change raises SmartyType, and the stored value changes even while the
            // getter is showing the hover preview.
            if (value == _smartyType)
            {
               return;
            }
            _smartyType = value;
            OnPropertyChanged(new PropertyChangedEventArgs("SmartyType"));
         }
      }

      public List<SiCToothSelectorToolTipInformationBase> ToolTipInformations
      {
         get { return _toolTipInformations; }
         set
         {
            _toolTipInformations = value; 
            // Raised on every assignment, equal or not.
            OnPropertyChanged(new PropertyChangedEventArgs("ToolTipInformations"));
         }
      }

      public bool IsTypeVisible
      {
         get
         {
            // A hidden type is still shown during hover: with _isTypeVisible false and IsMouseOver
            // true, the getter returns true.
            return IsMouseOver || _isTypeVisible;
         }
         set
         {
            if (value == _isTypeVisible)
            {
               return;
            }
            _isTypeVisible = value;
            OnPropertyChanged(new PropertyChangedEventArgs("IsTypeVisible"));
         }
      }

      /// <summary>
      /// The smarty is turned 180° in is occluded view (see left and right smarty)
      /// </summary>
      public bool IsTurned
      {
         get
         {
            return _isTurned;
         }
         set
         {
            if (value == _isTurned)
            {
               return;
            }
            _isTurned = value;
            OnPropertyChanged(new PropertyChangedEventArgs("IsTurned"));
         }
      }

      /// <summary>
      /// Marks this instance as the selected or highlighted smarty, if TRUE, the corresponding icon (see <see cref="SmartyType"/>) is shown in a different color   
      /// </summary>
      public bool IsSelected
      {
         get
         {
            return _isSelected;
         }
         set
         {
            // The assignment sits inside the change test, so equal values raise nothing.
            if (value != _isSelected)
            {
               _isSelected = value;
               OnPropertyChanged(new PropertyChangedEventArgs("IsSelected"));
            }
         }
      }

      #endregion
   }
}
