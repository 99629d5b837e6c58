namespace FenraNo.Markup
{
   /// <summary>
   /// Defines the output type of a color value.
   /// </summary>
   public enum SiEColorOutputType
   {
      Brush,
      Color
   }
}
