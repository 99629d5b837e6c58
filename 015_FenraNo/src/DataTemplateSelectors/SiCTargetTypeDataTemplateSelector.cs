using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace FenraNo.DataTemplateSelectors
{
  /// <summary>
  ///   A TemplateSelector to get a DataTemplate by it's TargetType.<br />
  ///   Used to display every Type with a specific DataTemplate without using FilterDataTemplate
  /// </summary>
  [ContentProperty("Items")]
  public class SiCTargetTypeDataTemplateSelector : DataTemplateSelector
  {
    /// <summary>
    ///   Creates a new Selector
    /// </summary>
    public SiCTargetTypeDataTemplateSelector()
    {
    }

    private ArrayList _items;

    /// <summary>
    ///   returns the DataTemplateList for non WPF-Item Controls. use "Items=" ... to add Items out of WPF-Context.
    /// </summary>
    public IList Items => _items ?? (_items = new ArrayList());

    /// <summary>
    ///   Marks the Selector will use an exact Type instead of checking for inheritance
    /// </summary>
    public bool IsExactMatchRequired { get; set; }

    /// <summary>
    ///   Gets the Template by the derived Type of the item object.
    /// </summary>
    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
      DataTemplate tpl = null;
      if (item != null)
        tpl = FindTemplateForType(item.GetType());
      return tpl;
    }

    /// <summary>
    ///   Searches the Items List for a Template
    /// </summary>
    /// <param name="targetType">The Type of which the Template should be found</param>
    /// <returns>the Template for the Type or null if no Template can be found</returns>
    private DataTemplate FindTemplateForType(Type targetType)
    {
      DataTemplate result = null;
      for (int i = 0; i < Items.Count; i++)
        if (Items[i] is SiCTargetTypeRelation pair)
          if (IsExactMatchRequired ? pair.TargetType.Equals(targetType) : pair.TargetType.IsAssignableFrom(targetType))
          {
            result = pair.Template;
            break;
          }
      return result;
    }
  }
}
