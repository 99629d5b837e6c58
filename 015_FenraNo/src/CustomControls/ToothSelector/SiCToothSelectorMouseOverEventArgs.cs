/*
 * Carries a tooth number and whether the pointer is over that element, for tooth selector
 * mouse-over events. Both are plain settable values with no range check, so any int, including
 * zero or a negative number, can be carried.
 */
using System;


namespace FenraNo.CustomControls.ToothSelector
{
   /// <summary>
   /// Eventargs object for tooth selector mouse over events
   /// </summary>
   public class SiCToothSelectorMouseOverEventArgs : EventArgs
   {
      #region Private members

      private int _toothNumber;

      private bool _isMouseOver;

      #endregion

      #region Public properties

      public int ToothNumber
      {
         get
         {
            return _toothNumber;
         }
         set
         {
            _toothNumber = value;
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
            _isMouseOver = value;
         }
      }

      #endregion
   }
}
