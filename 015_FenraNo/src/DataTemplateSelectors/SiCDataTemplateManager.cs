using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using FenraNo.Markup;

namespace FenraNo.DataTemplateSelectors
{
  /// <summary>
  ///  Provides some functions to resolve data templates from resources/resource dictionaries or data templates selectors
  /// </summary> 
  public class SiCDataTemplateManager
  {
    private const string dataTemplateStoreName = "__SiCDataTemplateManager_DataTemplate__";
    /// <summary>
    /// Resolves a DataTemplate for a specified item context.
    /// </summary>
    /// <param name="resourceKey">The key used to identify a resource</param>
    /// <param name="item">The content or data item used to specify the used template</param>
    /// <param name="source">An Object to search for the Resource. Supported kinds are <see cref="Application"/>, <see cref="FrameworkElement"/> and <see cref="IDictionary"/></param>
    /// <param name="container">The parent the template should be used in (might be important for some DataTemplateSelector implementations)</param>
    /// <exception cref="ArgumentNullException"> Throws it the resourceKey or source is null</exception>
    /// <exception cref="KeyNotFoundException"> Throws it the resourceKey is not found in the source, or the resource could not converted to a DataTemplate</exception>
    /// <exception cref="NotSupportedException"> Throws if an unsupported kind type is passed to source (see parameter description)</exception>
    /// <returns>A DataTemplate even if the source is a special source (e.g. a style or DataTemplateSelector) </returns>
    public static DataTemplate FindDataTemplate(object resourceKey, object item, object source = null, DependencyObject container = null)
    {
      return ResolveDataTemplateInternal(FindResource(resourceKey, source), resourceKey, item, container);
    }


    /// <summary>
    /// Resolves a DataTemplate for a specified item context.
    /// </summary>
    /// <param name="resourceKey">The key used to identify a resource</param>
    /// <param name="item">The content or data item used to specify the used template</param>
    /// <param name="source">An Object to search for the Resource. Supported kinds are <see cref="SiIResourceSelectorContext"/>, <see cref="Application"/>, <see cref="FrameworkElement"/> and <see cref="IDictionary"/></param>
    /// <param name="container">The parent the template should be used in (might be important for some DataTemplateSelector implementations)</param>
    /// <exception cref="ArgumentNullException"> Throws it the resourceKey is null</exception> 
    /// <returns>The DataTemplate or null if the resource could not be found</returns>
    public static DataTemplate TryFindDataTemplate(object resourceKey, object item, object source = null, DependencyObject container = null)
    {
      object resource = TryFindResource(resourceKey, source);
      if (resource == null)
        return null;

      return ResolveDataTemplateInternal(resource, resourceKey, item, container);
    }

    /// <summary>
    /// returns a Resource by its resource key
    /// </summary>
    /// <param name="resourceKey">The key used to identify a resource</param>
    /// <param name="source">An Object to search for the Resource. Supported kinds are <see cref="Application"/>, <see cref="FrameworkElement"/> and <see cref="IDictionary"/></param> 
    /// <returns>The resource added to the source with the supplied key</returns>
    /// <exception cref="ArgumentNullException"> Throws it the resourceKey or source is null</exception>
    /// <exception cref="KeyNotFoundException"> Throws it the resourceKey is not found in the source, or the resource could not converted to a DataTemplate</exception>
    /// <exception cref="NotSupportedException"> Throws if an unsupported kind type is passed to source (see parameter description)</exception>
    public static object FindResource(object resourceKey, object source = null)
    {
      if (resourceKey == null)
        throw new ArgumentNullException(nameof(resourceKey));

      if (source == null || source is Application)
        return ((Application)source ?? Application.Current).FindResource(resourceKey);

      if (source is FrameworkElement frameworkElement)
        return frameworkElement.FindResource(resourceKey);
      if (source is IDictionary dictionary)
      {
        var tg = dictionary[resourceKey];
        if (tg == null)
          throw new KeyNotFoundException($"Cannot find Resource'{resourceKey}' in {SiCWpfTools.GetName(source)}");
        return tg;

      }
      throw new NotSupportedException($"Type {resourceKey} does not Supported Resources");
    }

    /// <summary>
    /// returns a Resource by its resource key. If the resource key is not found or the source is not supported null is returned.
    /// </summary>
    /// <param name="resourceKey">The key used to identify a resource</param>
    /// <param name="source">An Object to search for the Resource. Supported kinds are <see cref="SiIResourceSelectorContext"/>,<see cref="Application"/>, <see cref="FrameworkElement"/> and <see cref="IDictionary"/></param> 
    /// <returns>The resource added to the source with the supplied key</returns>
    /// <exception cref="ArgumentNullException"> Throws it the resourceKey is null</exception> 
    public static object TryFindResource(object resourceKey, object source = null)
    {
      return TryFindResourceInternal(resourceKey, source);
    }

    /// <summary>
    /// returns a Resource by its resource key. If the resource key is not found null is returned.
    /// </summary>
    /// <param name="resourceKey">The key used to identify a resource</param>
    /// <param name="source">An Object to search for the Resource. Supported kinds are <see cref="SiIResourceSelectorContext"/>,<see cref="Application"/>, <see cref="FrameworkElement"/> and <see cref="IDictionary"/></param> 
    /// <returns>The resource added to the source with the supplied key</returns>
    /// <exception cref="ArgumentNullException"> Throws it the resourceKey is null</exception> 
    private static object TryFindResourceInternal(object resourceKey, object source)
    {
      if (resourceKey == null)
        throw new ArgumentNullException(nameof(resourceKey));

      if (source == null)
      {

        var result = Application.Current?.TryFindResource(resourceKey);
        if (result == null)
        {
          var tg = Application.Current?.MainWindow;
          if (tg != null)
            return tg.TryFindResource(resourceKey);
        }
        return result;
      }

      if (source is SiIResourceSelectorContext resourceSelectorContext)
        return resourceSelectorContext.TryFindResource(resourceKey);

      if (source is Application applicationDict)
        return (applicationDict ?? Application.Current).TryFindResource(resourceKey);

      if (source is FrameworkElement frameworkElement)
        return frameworkElement.TryFindResource(resourceKey);

      if (source is IDictionary dictionary)
        return dictionary[resourceKey];

      return null;
    }


    /// <summary>
    ///   Resolves a DataTemplate base on the passed resource. The resource can be a data template, style, control template,
    ///   a style selector or DataTemplate selector
    /// </summary>
    /// <param name="resource">The resource used to resolve the templates</param> 
    /// <param name="item">The item to suite</param>
    /// <param name="container">The container</param>
    public static DataTemplate ResolveDataTemplate(object resource, object item,
      DependencyObject container)
    {
      if (resource == null)
        throw new ArgumentNullException(nameof(resource));
      return ResolveDataTemplateInternal(resource, null, item, container);
    }


    /// <summary>
    ///   Resolves a DataTemplate base on the passed resource. The resource can be a data template, style, control template,
    ///   a style selector or DataTemplate selector
    /// </summary>
    /// <param name="resource">The resource used to resolve the templates</param> 
    /// <param name="key">The resource key Id used to receive the resource template (used for error messages only) </param>
    /// <param name="item">The item to suite</param>
    /// <param name="container">The container</param>
    private static DataTemplate ResolveDataTemplateInternal(object resource, object key, object item,
      DependencyObject container)
    {
      if (resource is DataTemplate dataTemplate)
        return dataTemplate;


      if (resource is DataTemplateSelector dataTemplateSelector)
      {
        var tmpl = dataTemplateSelector.SelectTemplate(item, container);
        if (tmpl != null)
          return tmpl;
        if (key != null)
          throw new InvalidOperationException($"DataTemplateSelector with resource key '{key}' cannot result a DataTemplate");
        throw new InvalidOperationException("DataTemplateSelector cannot result a DataTemplate");
      }

      if (resource is Style style)
      {
        return StyleToDataTemplate(style, null);
      }
       
      if (resource is ControlTemplate ctrlTmplate)
      {
        return ControlTemplateToDataTemplate(ctrlTmplate, null);
      }

      
      if (resource is Type targetTp)
        return new DataTemplate(targetTp);


      if (resource is StyleSelector styleSelector)
      {
        style = styleSelector.SelectStyle(item, container);
        if (style != null)
          return StyleToDataTemplate(style, null); 

        if (key != null)
          throw new InvalidOperationException($"StyleSelector with resource key '{key}' cannot result a DataTemplate");
        throw new InvalidOperationException($"StyleSelector cannot result a DataTemplate");
      }

      if (key != null)
        throw new InvalidCastException(
          $"Cannot convert Resource '{key}' ({resource.GetType().FullName}) to DataTemplate");

      throw new InvalidCastException($"Cannot convert Type {resource.GetType().FullName} to DataTemplate");
    }

    private static DataTemplate StyleToDataTemplate(Style style, Type targetType)
    {
      return ToDataTemplate(style, "Style", typeof(Style), targetType ?? style.TargetType);

    }

    private static DataTemplate ControlTemplateToDataTemplate(ControlTemplate ctrlTmpl, Type targetType)
    {
      return ToDataTemplate(ctrlTmpl, "Template", typeof(ControlTemplate), targetType ?? ctrlTmpl.TargetType);
    }

    private static DataTemplate ToDataTemplate(object value, string propertyName, Type propertyType, Type targetType)
    { 
      var styleStore = ((INameScope)value).FindName(dataTemplateStoreName) as DataTemplate; 
      if (styleStore != null)
        return styleStore;

      var styleProperty = SiCWpfTools.GetProperty(targetType, propertyName);

      if (styleProperty == null)
        throw new InvalidOperationException($"Type {targetType.FullName} has not a StyleProperty");

      if (!styleProperty.PropertyType.IsAssignableFrom(propertyType))
        throw new InvalidOperationException($"{propertyName}Property is not a {propertyType.FullName}");

      var fact = new FrameworkElementFactory(targetType);
      fact.SetValue(styleProperty, value);

      styleStore = new DataTemplate { VisualTree = fact }; 
      ((INameScope)value).RegisterName(dataTemplateStoreName, styleStore);
      return styleStore;
    }

  }
}
