using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using FenraNo.Markup;

namespace FenraNo.DataTemplateSelectors
{
  /// <summary>
  ///   A TemplateSelector which iterates a list of DataTemplateSelectors and DataTemplates
  /// </summary>
  [ContentProperty("Items")]
  public class SiCCascadedDataTemplateSelector : DataTemplateSelector, SiIDataTemplateSelector
  { 
    /// <summary>
    /// Create an empty instance to be initialized by <see cref="Items"/>
    /// </summary>
    public SiCCascadedDataTemplateSelector()
    {
    }

    /// <summary>
    /// Creates an instance with selectors passed by <paramref name="items"/>
    /// </summary>
    public SiCCascadedDataTemplateSelector(ICollection items)
    {
      if (items != null)
        ((ArrayList)Items).AddRange(items);
    }


    private ArrayList _items;

    /// <summary>
    ///   SelectorList for non WPF-Item Controls. use "Items=" ... to add Items out of WPF-Context.
    /// </summary>
    public IList Items
    {
      get
      {
        if (_items == null)
          _items = new ArrayList();
        return _items;
      }
    }


    /// <summary>
    /// Optional type to filter items by so that the template will be used.
    /// </summary>
    public Type FilterItemType { get; set; }

    /// <summary>
    ///   iterates the selectors until template is found
    /// </summary>
    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
      return SelectTemplate(item, container, null);
    }
    public DataTemplate SelectTemplate(object item, DependencyObject container, SiIResourceSelectorContext resourceSelectorContext)
    {
      if (_items == null)
        return null;
      if (!SiCDataTemplateFilterSelector.CheckItemType(item, FilterItemType))
        return null;

      foreach (var itm in _items)
      {
        if (itm is SiIDataTemplateSelector siSelector)
        {
          var tpm1 = siSelector.SelectTemplate(item, container, resourceSelectorContext);
          if (tpm1 != null)
            return tpm1;
        }
        if (itm is DataTemplate tmpl)
          return tmpl;
        if (itm is DataTemplateSelector ds && ds.SelectTemplate(item, container) is DataTemplate val)
          return val;
      }
      return null;
    }
  }
}
