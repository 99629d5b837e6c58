using System;
using System.Collections;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using FenraNo.Markup;
using System.Dynamic;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace FenraNo.DataTemplateSelectors
{
  /// <summary>
  ///   A DataTemplateSelector which allows to select a DataTemplate by a property value. 
  ///   <example>To use it you need to set <see cref="DataTemplate"/> to the target Resource, Assign the <c>FilterValues</c> collection to filter Values and assign <see cref="PropertyGetter"/> to specify the item property to use</example>
  ///   <example>For <see cref="ItemsControl"/>.ItemTemplateSelector you can use <see cref="SiCDataTemplateSelectorExtension"/>  to convert directly an instance of this class 
  ///   to specify a default resource by used by <see cref="SiCDataTemplateManager"/></example>
  /// </summary>
  [ContentProperty("FilterValues")]
  public class SiCDataTemplateFilterSelector: DataTemplateSelector, SiIDataTemplateSelector
  {
    /// <summary>
    ///   creates a new SiCDataTemplateSelector instance
    /// </summary>
    public SiCDataTemplateFilterSelector() { }

    /// <summary>
    ///  The DataTemplate to be used if one of the filter match 
    /// </summary>
    /// <example>For a graphical designer with wpf make sure the DataTemplate attribute not collide with xaml namespaces</example>
    public object DataTemplate { get; set; }

    /// <summary>
    /// An optional function to retrive the value will be check. By default the item object itself will be used.
    /// </summary>
    public Func<object, object> PropertyGetter { get; set; }

    /// <summary>
    /// A converter optionally using instead of target type converter. <see cref="SiCTargetTypeConverter"/> is used by default.
    /// </summary>
    public IValueConverter PropertyValueConverter { get; set; }

    private ArrayList filterValues;

    /// <summary>
    ///   FilterValues collection to be filtered with the value of <see cref="PropertyGetter"/> so that the <c>DataTemplate</c> can be used
    /// </summary>
    /// <remarks>
    ///   Since it may happen that the value is null, some special constructs are needed
    /// </remarks>
    public IList FilterValues
    {
      get
      {
        if (filterValues == null)
          filterValues = new ArrayList();
        return filterValues;
      }
    }

    /// <summary>
    /// Optional type to filter items by so that the template will be used.
    /// </summary>
    public Type FilterItemType { get; set; }


    /// <summary>
    ///   Selects the DataTemplate by <see cref="PropertyGetter"/> and <see cref="FilterValues"/>
    /// </summary>
    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
      return SelectTemplate(item, container, null);
    }
    public DataTemplate SelectTemplate(object item, DependencyObject container, SiIResourceSelectorContext resourceSelectorContext)
    {
      var value = item;
      if (filterValues != null)
      {
        if (!CheckItemType(item, FilterItemType))
          return null;
        if (PropertyGetter == null)
          value = item;
        else
          value = PropertyGetter(item);

        var valueType = value?.GetType();
        string valueText = null;

        foreach (object tv in filterValues)
        {
          var testValue = tv;


          if (testValue is MarkupExtension markupExtension)
            testValue = markupExtension.ProvideValue(item as IServiceProvider);

          if (testValue is Regex regEx)
          {
            if (valueText == null)
              valueText = value?.ToString() ?? string.Empty;

            if (!regEx.IsMatch(valueText))
              continue;

            return SiCDataTemplateManager.ResolveDataTemplate(DataTemplate, item, container);
          }

          if (valueType != null)
          {
            if (PropertyValueConverter != null)
              testValue = PropertyValueConverter.Convert(testValue, valueType, null, CultureInfo.InvariantCulture);
            else
              testValue = SiCTargetTypeConverter.Convert(testValue, valueType);
          }

          if (Equals(value, testValue))
            return SiCDataTemplateManager.ResolveDataTemplate(DataTemplate, item, container);

        }
      }
      return null;
    }

    internal static bool CheckExpandoProperty(object item, string propertyName)
    {
      if (item is ExpandoObject exObj)
      {
        var idx = propertyName.IndexOf('.');
        if (idx >= 0)
          propertyName = propertyName.Substring(0, idx);
        return ((IDictionary<string, object>)exObj).ContainsKey(propertyName);
      }

      return true;

    }

    internal static bool CheckItemType(object item, Type filterItemType)
    {
      if (filterItemType == null)
        return true;
      if (item == null)
        return false;
      if (filterItemType.IsInstanceOfType(item))
        return true;
      if (item is ExpandoObject expando)
      {
        if (((IDictionary<string, object>)expando).TryGetValue("__SourceDataType", out object source) && source is Type tg && filterItemType.IsAssignableFrom(tg))
          return true;

        return false;
      }
      return false;
    }

  }



}
