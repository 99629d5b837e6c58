namespace FenraNo.StepMenu
{
   /// <summary>
   /// Defines the type of step menu items.
   /// </summary>
   public enum SiEStepMenuItemType
   {
      /// <summary>
      /// The single step menu item.
      /// </summary>
      Single,

      /// <summary>
      /// The stop arrow step menu item.
      /// </summary>
      StopArrow,

      /// <summary>
      /// The start arrow step menu item.
      /// </summary>
      StartArrow,

      /// <summary>
      /// Represents a step menu item continuous arrow item.
      /// </summary>
      ContinuousArrow
   }
}
