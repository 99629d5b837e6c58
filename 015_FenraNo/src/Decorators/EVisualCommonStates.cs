namespace FenraNo.Decorators
{
   /// <summary>
   /// Describes the explizit visual common states of the owner decorator.
   /// </summary>
   public enum EVisualCommonStates
   {
      /// <summary>
      /// The original common state given by containing control.
      /// </summary>
      Automatic,

      /// <summary>
      /// The original normal state given by containing control.
      /// </summary>
      Normal,

      /// <summary>
      /// The original MouseOver state given by containing control.
      /// </summary>
      MouseOver,

      /// <summary>
      /// The original Pressed state given by containing control.
      /// </summary>
      Pressed,

      /// <summary>
      /// The disabled state given by containing control.
      /// </summary>
      Disabled,
   }
}
