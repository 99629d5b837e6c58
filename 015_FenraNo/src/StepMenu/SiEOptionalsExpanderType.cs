namespace FenraNo.StepMenu
{
   /// <summary>
   /// Defines types of expanders.
   /// </summary>
   public enum SiEOptionalsExpanderType
   {
      /// <summary>
      /// The animated expander with button.
      /// </summary>
      Animated,

      /// <summary>
      /// The static expander.
      /// </summary>
      Static
   }
}
