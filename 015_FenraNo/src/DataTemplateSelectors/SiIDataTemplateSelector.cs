using System.Windows;

using FenraNo.Markup;

namespace FenraNo.DataTemplateSelectors
{
   /// <summary>
   /// Interface to support DataTemplateSelector with resources/styles.
   /// </summary>
   public interface SiIDataTemplateSelector
   {
      /// <summary>
      /// Selects the tempate for the data item.
      /// </summary>
      /// <param name="item">The data item.</param>
      /// <param name="container">The parent container control.</param>
      DataTemplate SelectTemplate(object item, DependencyObject container, SiIResourceSelectorContext resourceSelectorContext);
   }
}
