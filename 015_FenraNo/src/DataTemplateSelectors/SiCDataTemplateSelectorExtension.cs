using System;
using System.Windows.Controls;
using System.Windows.Markup;
using FenraNo.Markup;

namespace FenraNo.DataTemplateSelectors
{
  /// <summary>
  /// A Markup extension permitting to provide a configurable DataTemplateSelector
  /// </summary>
  public class SiCDataTemplateSelectorExtension : MarkupExtension
  {

    /// <summary>
    /// Create a new instance
    /// </summary>
    public SiCDataTemplateSelectorExtension()
    {
    }

    /// <summary>
    /// Create a new instance with dataTemplateSelector initialization
    /// </summary>
    public SiCDataTemplateSelectorExtension(DataTemplateSelector dataTemplateSelector)
    {
      DataTemplateSelector = dataTemplateSelector;
    }

    /// <summary>
    /// The wrapped DataTemplateSelector 
    /// </summary>    
    [ConstructorArgument("dataTemplateSelector")]
    public DataTemplateSelector DataTemplateSelector { get; set; }

    /// <summary>
    ///  Returns the DataTemplateSelector or an instance of SiCDataTemplateSelectorWithContext 
    /// </summary> 
    public override object ProvideValue(IServiceProvider serviceProvider)
    {

      if (DataTemplateSelector is SiIDataTemplateSelector tg && SiCResourceSelectorContext.CreateResourceSelectorContext(serviceProvider, out var resourceSelectorContext, GetType()))
        return new SiCDataTemplateSelectorWithContext(tg, resourceSelectorContext);

      return DataTemplateSelector;


    }
  }
}
