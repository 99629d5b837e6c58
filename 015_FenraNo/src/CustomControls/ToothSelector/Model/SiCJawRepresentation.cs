/*
 * Holds the bindable state of one jaw element: its tooltip rows, restoration type and selection
 * state, each raising PropertyChanged when set.
 */
using System.Collections.Generic;
using System.ComponentModel;
using FenraNo.CustomControls.ToothSelector.ToolTips.Informations;

namespace FenraNo.CustomControls.ToothSelector.Model
{
   /// <summary>
   /// Representation of a tooth selector arch element.
   /// </summary>
   public class SiCJawRepresentation : SiCToothSelectorElementRepresentationBase
   {
      #region Member

      /// <summary>
      /// Starts as Default and Preparation, so a fresh jaw shows no selection and the preparation
      /// restoration type.
      /// </summary>
      private SiEToothSelectionState _selectionState = SiEToothSelectionState.Default;

      private SiEToothRestorationType _toothRestorationType = SiEToothRestorationType.Preparation;

      #endregion

      #region Public Properties

      public List<SiCToothSelectorToolTipInformationBase> ToolTipInformations
      {
         get { return _toolTipInformations; }
         set
         {
            _toolTipInformations = value;
            // Raised on every assignment, even of the same list, and changes made inside the list
            // are not reported.
            OnPropertyChanged(new PropertyChangedEventArgs("ToolTipInformations"));
         }
      }

      private List<SiCToothSelectorToolTipInformationBase> _toolTipInformations;

      public SiEToothRestorationType ToothRestorationType
      {
         get
         {
            return _toothRestorationType;
         }
         set
         {
            if (_toothRestorationType == value)
            {
               return;
            }
            _toothRestorationType = value;
            OnPropertyChanged(new PropertyChangedEventArgs("ToothRestorationType"));
         }
      }

      public SiEToothSelectionState SelectionState
      {
         get
         {
            // While the base IsMouseOver is true the getter reports MouseOver whatever is stored.
            // The base setter raises a change for all properties, so bindings reread this on
            // hover.
            if (IsMouseOver)
            {
               return SiEToothSelectionState.MouseOver;
            }
            return _selectionState;
         }
         set
         {
            if (_selectionState == value)
            {
               return;
            }
            _selectionState = value;
            OnPropertyChanged(new PropertyChangedEventArgs("SelectionState"));
         }
      }

      #endregion
   }
}
