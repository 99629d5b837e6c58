namespace FenraNo.Decorators
{
   /// <summary>
   /// Describes the selection states of a decorator element.
   /// </summary>
   public enum EVisualSelectionStates
   {
      /// <summary>
      /// Some control is responsible for the visual states.
      /// </summary>
      Automatic,

      /// <summary>
      /// In enabled states the element is unselected.
      /// </summary>
      Unselected,

      /// <summary>
      /// In enabled state element is selected.
      /// </summary>
      Selected,
   }
}
