namespace FenraNo.Markup
{
   /// <summary>
   /// Defines which value of a collection view is returned.
   /// </summary>
   public enum SiECollectionViewReturnValue
   {
      Enumeration,
      List,
      CurrentItem,
      FirstItem,
      Count
   }
}
