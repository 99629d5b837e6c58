namespace FenraNo.Decorators
{
   /// <summary>
   /// Describes the focus states of a decorator element.
   /// </summary>
   public enum EVisualFocusStates
   {
      /// <summary>
      /// Some control is responsible for the visual states.
      /// </summary>
      Automatic,

      /// <summary>
      /// In enabled states the control is unfocused.
      /// </summary>
      Unfocused,

      /// <summary>
      /// In enabled state control is focused.
      /// </summary>
      Focused,
   }
}
