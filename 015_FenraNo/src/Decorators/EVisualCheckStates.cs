namespace FenraNo.Decorators
{
   /// <summary>
   /// Describes the checked states of a decorator element.
   /// </summary>
   public enum EVisualCheckStates
   {
      /// <summary>
      /// Some control is responsible for the visual states.
      /// </summary>
      Automatic,

      /// <summary>
      /// In enabled states the control is unchecked.
      /// </summary>
      Unchecked,

      /// <summary>
      /// In enabled state control is checked.
      /// </summary>
      Checked,

      /// <summary>
      /// In enabled state the check flag is indetermine, check flag is not relevant.
      /// </summary>
      Indeterminate
   }
}
