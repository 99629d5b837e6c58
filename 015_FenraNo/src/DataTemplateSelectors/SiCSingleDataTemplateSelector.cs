using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using FenraNo.Markup;

namespace FenraNo.DataTemplateSelectors
{
  /// <summary>
  /// A simple DataTemplateSelector to allow using a specified template by resource key in non DataTemplateSelelector properties. 
  /// If <see cref="Template"/> is not null the template is used directly, otherwise the Template is search by it's resource key.
  /// </summary>
  public class SiCSingleDataTemplateSelector : DataTemplateSelector, SiIDataTemplateSelector
  {
    /// <summary>
    ///   Creates a new Instance
    /// </summary>
    public SiCSingleDataTemplateSelector() { }

    /// <summary>
    ///   Creates a new Instance with ResourceKey<see cref="ResourceKey"/> 
    /// </summary>
    public SiCSingleDataTemplateSelector(object resourceKey) { ResourceKey = resourceKey; }


    /// <summary>
    ///   the Templates or null if it would be determined by the resource key... 
    /// </summary> 
    public DataTemplate Template { get; set; }

    /// <summary>
    ///   The resource key to determine the data template if <see cref="Template"/> is not set
    /// </summary>
    public object ResourceKey { get; set; }

    /// <summary>
    /// Optional type to filter items by so that the template will be used.
    /// </summary>
    public Type FilterItemType { get; set; }


    /// <summary>
    ///   returns the template in <see cref="Template"/> or if not set to searched one by the <see cref="ResourceKey"/>
    ///    by using the <see cref="SiCDataTemplateManager.TryFindDataTemplate"/> method
    /// </summary>  
    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
      return SelectTemplate(item, container, null);
    }

    /// <summary>
    ///   returns the template in <see cref="Template"/> or if not set to searched one by the <see cref="ResourceKey"/>
    ///    by using the <see cref="SiCDataTemplateManager.TryFindDataTemplate"/> method
    /// </summary>  
    public DataTemplate SelectTemplate(object item, DependencyObject container, SiIResourceSelectorContext resourceSelectorContext)
    {
      if (!SiCDataTemplateFilterSelector.CheckItemType(item, FilterItemType))
        return null;
      if (Template != null)
        return Template;

      return SiCDataTemplateManager.TryFindDataTemplate(ResourceKey, item, resourceSelectorContext, container);

    }

  }
}
