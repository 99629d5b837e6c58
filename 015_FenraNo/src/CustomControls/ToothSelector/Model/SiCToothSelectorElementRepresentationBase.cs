/*
 * Provides the shared state of every tooth selector element: enablement, hover flag, tooltip data
 * and a restoration element id, with change notification and a shallow clone.
 */
using System;
using System.ComponentModel;

namespace FenraNo.CustomControls.ToothSelector.Model
{
   public abstract class SiCToothSelectorElementRepresentationBase : INotifyPropertyChanged, ICloneable
   {
      #region Property

      /// <summary>
      /// Holds information about what restoration element is assigned to this element.
      /// </summary>
      public string RestorationElementId { get; set; }

      #endregion

      #region "members"

      private ToothAndRestorationData _tooltipData;

      private bool _isEnabled = true;

      private bool _isMouseOver;

      #endregion

      #region "construction"

      public SiCToothSelectorElementRepresentationBase()
      {
         // Each element starts with its own empty ToothAndRestorationData, so TooltipData is not
         // null unless null is assigned later.
         _tooltipData = new ToothAndRestorationData();
      }

      #endregion

      #region "properties"

      public bool IsEnabled
      {
         get
         {
            return _isEnabled;
         }
         set
         {
            if (value == _isEnabled)
            {
               return;
            }
            _isEnabled = value;
            OnPropertyChanged(new PropertyChangedEventArgs("IsEnabled"));
         }
      }

      public bool IsMouseOver
      {
         get
         {
            return _isMouseOver;
         }
         set
         {
            if (value == _isMouseOver)
            {
               return;
            }
            _isMouseOver = value;
            // An empty property name signals that all properties changed. Derived getters such as
            // SelectionState read IsMouseOver, so they must be reread too.
            OnPropertyChanged(new PropertyChangedEventArgs(""));
         }
      }

      public ToothAndRestorationData TooltipData
      {
         get
         {
            return _tooltipData;
         }
         set
         {
            _tooltipData = value;
            OnPropertyChanged(new PropertyChangedEventArgs("TooltipData"));
         }
      }

      #endregion

      #region PropertyChanged

      /// <summary>
      /// Is called when any Property has been changed of a ViewModelBase.
      /// </summary>
      public event PropertyChangedEventHandler PropertyChanged;

      protected void OnPropertyChanged(PropertyChangedEventArgs e)
      {
         // Without subscribers the event field is null and nothing is raised.
         if (PropertyChanged != null)
         {
            PropertyChanged(this, e);
         }
      }

      #endregion

      #region ICloneable member

      public object Clone()
      {
         // MemberwiseClone copies every field of the runtime type as it is. The clone therefore
         // shares TooltipData, any lists held by derived classes, and the subscribers stored in
         // PropertyChanged with the original.
         return this.MemberwiseClone();
      }
      #endregion
   }
}
