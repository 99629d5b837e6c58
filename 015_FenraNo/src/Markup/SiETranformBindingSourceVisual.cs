namespace FenraNo.Markup
{
   /// <summary>
   /// Defines the source visual of a transform binding.
   /// </summary>
   public enum SiETranformBindingSourceVisual
   {
      Default,
      RootVisual
   }
}
