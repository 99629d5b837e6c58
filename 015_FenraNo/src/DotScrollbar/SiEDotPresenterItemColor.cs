namespace FenraNo.DotScrollbar
{
   /// <summary>
   /// Allowed color settings for dot scrollbar items.
   /// </summary>
   public enum SiEDotPresenterItemColor
   {
      /// <summary>
      /// No specified color.
      /// </summary>
      Unkown,

      /// <summary>
      /// Usage of green item color.
      /// </summary>
      Green,

      /// <summary>
      /// Usage of yellow item color.
      /// </summary>
      Yellow,

      /// <summary>
      /// Usage of red item color.
      /// </summary>
      Red,

      /// <summary>
      /// Usage of blue item color.
      /// </summary>
      Blue,

      /// <summary>
      /// Usage of gray item color.
      /// </summary>
      Gray,

      /// <summary>
      /// Usage of white item color.
      /// </summary>
      White,

      /// <summary>
      /// Usage of black item color.
      /// </summary>
      Black
   }
}
