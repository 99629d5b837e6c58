using System.Windows;
using System.Windows.Controls;
using FenraNo.Markup;

namespace FenraNo.DataTemplateSelectors
{
  /// <summary>
  ///  Holds a DataTemplateSelector together with the <see cref="SiIResourceSelectorContext"/> to find resources in
  /// </summary>
  public class SiCDataTemplateSelectorWithContext : DataTemplateSelector
  {
    private readonly SiIDataTemplateSelector _dataTemplateSelector;
    private readonly SiIResourceSelectorContext _resourceSelectorContext;

    public SiCDataTemplateSelectorWithContext(SiIDataTemplateSelector dataTemplateSelector, SiIResourceSelectorContext resourceSelectorContext)
    {
      _dataTemplateSelector = dataTemplateSelector;
      _resourceSelectorContext = resourceSelectorContext;
    }

    /// <summary>
    ///  Selects the template by the held selector, which finds resources in the held context
    /// </summary>
    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
      return _dataTemplateSelector.SelectTemplate(item, container, _resourceSelectorContext);
    }

  }
}
