using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using FenraNo.Markup;

namespace FenraNo.DataTemplateSelectors
{
  /// <summary>
  /// A DataTemplateSelector based on a formatted string allowing to pass up to two values.
  /// </summary>
  public class SiCDataTemplateResourceSelector : DataTemplateSelector, SiIDataTemplateSelector
  {
    /// <summary>
    /// Creates a new instance
    /// </summary>
    public SiCDataTemplateResourceSelector()
    {
    }


    /// <summary>
    /// The string format e.g. "TemplateFormat1_{0}_{1}"
    /// </summary>
    public string StringFormat { get; set; }

    /// <summary>
    ///  The type in of the Assembly in which the resources should be placed. This will cause the resource to be computed by a resource key which can overrided by a resource dictionary in the next scoped area. 
    /// </summary>
    public Type TypeInTargetAssembly { get; set; }

    /// <summary>
    ///   The First property to be passed to the formatted Resource
    /// </summary> 
    public string PropertyName { get; set; }

    /// <summary>
    ///   The Second  property to be passed to the formatted Resource
    /// </summary>  
    public string PropertyName1 { get; set; }


    /// <summary>
    /// An optional converter for the first property to be passed to the formatted Resource
    /// </summary>  
    public IValueConverter PropertyValueConverter { get; set; }
    /// <summary>
    /// An optional converter for the second property to be passed to the formatted Resource
    /// </summary>
    public IValueConverter Property1ValueConverter { get; set; }
    /// <summary>
    /// The default value to be used by the properties value is null
    /// </summary>
    public object DefaultValue { get; set; }

    /// <summary>
    /// Optional type to filter items by so that the template will be used.
    /// </summary>
    public Type FilterItemType { get; set; }


    /// <summary>
    /// Selects the data template
    /// </summary>   
    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
      return SelectTemplate(item, container, null);
    }
    public DataTemplate SelectTemplate(object item, DependencyObject container, SiIResourceSelectorContext resourceSelectorContext)
    {
      if (!SiCDataTemplateFilterSelector.CheckItemType(item, FilterItemType))
        return null;

      var provider = StringFormat;
      if (string.IsNullOrEmpty(provider))
        provider = "{0}{1}";

      object value = string.Format(provider, GetValue(item, PropertyName, PropertyValueConverter), GetValue(item, PropertyName1, Property1ValueConverter));

      if (TypeInTargetAssembly != null)
        value = new ComponentResourceKey(TypeInTargetAssembly, value);

      var result = SiCDataTemplateManager.TryFindDataTemplate(value, item, resourceSelectorContext, container);
      if (Diagnostics.SiCLogger.IsDevelopmentLoggingEnabled && result == null)
        Diagnostics.SiCDebugHelper.DebugWithSource(new Diagnostics.SiCCallSiteInfo(), this, $"Cannot find Resource '{value}'");
      return result;
    }


    private object GetValue(object item, string propertyName, IValueConverter converter)
    {
      if (!SiCDataTemplateFilterSelector.CheckExpandoProperty(item, propertyName))
        return DefaultValue;

      var v = SiCWpfTools.GetValue(item, propertyName) ?? DefaultValue;
      if (converter != null)
        return converter.Convert(v, typeof(string), item, CultureInfo.InvariantCulture);
      return v;

    }
  }
}
