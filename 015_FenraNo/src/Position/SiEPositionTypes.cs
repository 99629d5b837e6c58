namespace FenraNo.Position
{
   /// <summary>
   /// Describes the position types of a position default.
   /// </summary>
   public enum SiEPositionTypes
   {
      Value,
      Left,
      HorizontalAuto,
      Right,
      Top,
      VerticalAuto,
      Bottom
   }
}
