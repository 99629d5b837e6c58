using System.Windows;

namespace FenraNo.DotScrollbar
{
   /// <summary>
   /// Interface description of a dot scollbar item.
   /// </summary>
   public interface SiIDotPresenterItem
   {
      /// <summary>
      /// <see cref="FrameworkElement.Loaded"/> event.
      /// </summary>
      event RoutedEventHandler Loaded;

      /// <summary>
      /// <see cref="FrameworkElement.Unloaded"/> event.
      /// </summary>
      event RoutedEventHandler Unloaded;

      /// <summary>
      /// Defines the dot color of the scrollbar item.
      /// </summary>
      SiEDotPresenterItemColor DotColor { get; }

      /// <summary>
      /// Defines the sort order of the item, based on its timestamp.
      /// </summary>
      ulong DotSortIndex { get; set; }

      /// <summary>
      /// Defines the visibilty of the item visualization.
      /// </summary>
      Visibility Visibility { get; }
   }
}
