namespace FenraNo.Position
{
   /// <summary>
   /// Describe position units, which are valid for position defaults and setter.
   /// </summary>
   public enum SiEPositionUnit
   {
      /// <summary>
      /// A relative position in the parent controls size, if its used for setter.
      /// </summary>
      Relative,

      /// <summary>
      /// An absolute position (unit) for the position defaults lookup.
      /// </summary>
      Absolute
   }
}
