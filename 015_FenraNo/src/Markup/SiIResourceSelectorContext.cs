using System.Windows;

namespace FenraNo.Markup
{
   /// <summary>
   /// Interface description of a resource selector handling, based on given internal control resources.
   /// </summary>
   public interface SiIResourceSelectorContext
   {
      /// <summary>
      /// Searches the matching resource for the given key.
      /// </summary>
      /// <param name="resourceId">The unique key of a resource.</param>
      /// <returns>The resource object.</returns>
      object TryFindResource(object resourceId);
   }
}
