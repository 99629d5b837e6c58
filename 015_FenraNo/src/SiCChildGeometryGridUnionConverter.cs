/*
 * Works as a multi-value binding converter that can be written inline in XAML. It returns the
 * union of the Geometry values of all SiCGeometryGrid elements that
 * SiCVisualTreeTools.FindChildren yields for the first bound value. ProvideValue returns the
 * instance itself, so the markup extension syntax creates the converter directly. Convert collects
 * every non-null child geometry into a new GeometryCollection and passes it to
 * SiCGeometryCombiner.GetCombinedGeometry in Union mode. When there is nothing to combine, Convert
 * returns DependencyProperty.UnsetValue, and the binding falls back to its FallbackValue or the
 * default. ConvertBack always throws, so only bindings that flow from source to target can use it.
 */
using FenraNo.CustomControls;
using FenraNo.Geometry2D;
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace FenraNo
{
  /// <summary>
  /// Geometrie-Converter für <see cref="SiCGeometryGrid.Geometry"/> eines <see cref="SiCGeometryGrid"/>.
  /// </summary>
  public class SiCChildGeometryGridUnionConverter : System.Windows.Markup.MarkupExtension, IMultiValueConverter
  {
    ///<summary>
    /// Provides a value for the markup extension based on current service provider context.
    ///</summary>
    ///<returns>
    /// Gibt ein Objekt zurück, das als Wert für die Zieleigenschaft dieser Markup-Erweiterung festgelegt werden soll. Beispielsweise kann bei einer Markup-Erweiterung, mit der eine Referenz auf eine andere Entität in der XAML-Objektdarstellung gesucht wird, diese Methode das Objekt zurückgeben, an das referenziert wird.
    ///</returns>
    ///<param name="serviceProvider">Das Dienstanbieterobjekt bereitgestellt vom XAML-Parsingsystem; dieses Objekt kann verwendet werden, um den Wert noch zur Load-Time anstatt zur Designerzeit zu berechnen.</param>
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      // The instance holds no state, so returning itself is all the extension needs to do to serve
      // as the converter.
      return this;
    }

    /// <summary>
    /// Converts source values to a value for the binding target. The data binding engine calls this method when it propagates the values from source bindings to the binding target.
    /// </summary>
    /// <returns>
    /// A converted value. If the method returns null, the valid null value is used.A return value of <see cref="T:System.Windows.DependencyProperty"/>.<see cref="F:System.Windows.DependencyProperty.UnsetValue"/> indicates that the converter did not produce a value, and that the binding will use the <see cref="P:System.Windows.Data.BindingBase.FallbackValue"/> if it is available, or else will use the default value.A return value of <see cref="T:System.Windows.Data.Binding"/>.<see cref="F:System.Windows.Data.Binding.DoNothing"/> indicates that the binding does not transfer the value or use the <see cref="P:System.Windows.Data.BindingBase.FallbackValue"/> or the default value.
    /// </returns>
    /// <param name="values">The array of values that the source bindings in the <see cref="T:System.Windows.Data.MultiBinding"/> produces. The value <see cref="F:System.Windows.DependencyProperty.UnsetValue"/> indicates that the source binding has no value to provide for conversion.</param><param name="targetType">The type of the binding target property.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // UnsetValue stays the result unless at least one geometry is found; it tells the binding to
      // use FallbackValue or the property default instead of null.
      object ret = DependencyProperty.UnsetValue;

      // A fresh collection on every call keeps geometries from an earlier conversion out of this
      // result.
      GeometryCollection geometryCollection = new GeometryCollection();

      // Only the first value is used as the search root; a null array or a first value that is not
      // a UIElement returns UnsetValue, and later entries in the array are not read.
      if ((values != null) && (values[0] is UIElement))
      {
        foreach (SiCGeometryGrid geometryGrid in SiCVisualTreeTools.FindChildren<SiCGeometryGrid>(values[0] as UIElement))
        {
          // Grids whose Geometry is still null are skipped, so they add nothing to the union.
          if ((geometryGrid != null) && (geometryGrid.Geometry != null))
          {
            geometryCollection.Add(geometryGrid.Geometry);
          }
        }

        // With no geometry collected, the combiner is never called and UnsetValue is returned.
        if (geometryCollection.Count > 0)
        {
          ret = SiCGeometryCombiner.GetCombinedGeometry(geometryCollection, GeometryCombineMode.Union);
        }
      }

      return ret;
    }

    /// <summary>
    /// Converts a binding target value to the source binding values.
    /// </summary>
    /// <returns>
    /// An array of values that have been converted from the target value back to the source values.
    /// </returns>
    /// <param name="value">The value that the binding target produces.</param><param name="targetType">The array of types to convert to. The array length indicates the number and types of values that are suggested for the method to return.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
    /// <exception cref="System.NotSupportedException"></exception>
    public object[] ConvertBack(object value, Type[] targetType, object parameter,
        System.Globalization.CultureInfo culture)
    {
      // Always throws, so a TwoWay or OneWayToSource binding that tries to push a value back fails
      // here.
      throw new NotSupportedException();
    }
  }
}
