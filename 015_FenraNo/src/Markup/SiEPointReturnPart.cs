namespace FenraNo.Markup
{
   /// <summary>
   /// Defines which part of a point or size is returned.
   /// </summary>
   public enum SiEPointReturnPart
   {
      Auto,
      Point,
      X,
      Y,
      Width,
      Height
   }
}
