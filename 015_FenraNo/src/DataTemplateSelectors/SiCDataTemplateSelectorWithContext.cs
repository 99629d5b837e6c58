using FenraNo.Markup;

namespace FenraNo.DataTemplateSelectors
{
  /// <summary>
  ///  Holds a DataTemplateSelector together with the <see cref="SiIResourceSelectorContext"/> to find resources in
  /// </summary>
  public class SiCDataTemplateSelectorWithContext
  {
    private readonly SiIDataTemplateSelector _dataTemplateSelector;
    private readonly SiIResourceSelectorContext _resourceSelectorContext;

    public SiCDataTemplateSelectorWithContext(SiIDataTemplateSelector dataTemplateSelector, SiIResourceSelectorContext resourceSelectorContext)
    {
      _dataTemplateSelector = dataTemplateSelector;
      _resourceSelectorContext = resourceSelectorContext;
    }

  }
}
