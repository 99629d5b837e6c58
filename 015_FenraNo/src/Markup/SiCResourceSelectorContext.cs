using System;
using System.Windows;
using System.Windows.Markup;
using System.Xaml;

namespace FenraNo.Markup
{
   /// <summary>
   /// Finds resources from the place in the XAML where a markup extension stands (its target element, or the root of the XAML).
   /// </summary>
   public class SiCResourceSelectorContext : SiIResourceSelectorContext
   {
      private readonly Func<object, object> _findResource;

      private SiCResourceSelectorContext(Func<object, object> findResource)
      {
         _findResource = findResource;
      }

      public object TryFindResource(object resourceId)
      {
         return _findResource(resourceId);
      }

      /// <summary>
      /// Creates the context of the extension; false when the XAML offers no element or dictionary to search.
      /// </summary>
      public static bool CreateResourceSelectorContext(IServiceProvider serviceProvider, out SiIResourceSelectorContext context, Type extensionType)
      {
         context = null;
         var target = serviceProvider?.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
         var root = (serviceProvider?.GetService(typeof(IRootObjectProvider)) as IRootObjectProvider)?.RootObject;
         foreach (var scope in new[] { target?.TargetObject, root })
         {
            if (scope is FrameworkElement element)
               context = new SiCResourceSelectorContext(element.TryFindResource);
            else if (scope is FrameworkContentElement contentElement)
               context = new SiCResourceSelectorContext(contentElement.TryFindResource);
            else if (scope is ResourceDictionary dictionary)
               context = new SiCResourceSelectorContext(key => dictionary.Contains(key) ? dictionary[key] : Application.Current?.TryFindResource(key));
            if (context != null)
               return true;
         }
         return false;
      }
   }
}
