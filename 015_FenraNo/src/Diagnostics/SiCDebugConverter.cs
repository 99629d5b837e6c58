/*
 * Pass-through value converter that can also be used directly as a markup extension, because
 * ProvideValue returns the converter itself. Since ConvertBack throws, it only suits one-way
 * conversion.
 */
namespace FenraNo.Diagnostics {

  using System;
  using System.Globalization;
  using System.Windows.Data;
  using System.Windows.Markup;

  public class SiCDebugConverter : MarkupExtension, IValueConverter {

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
      return value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
      throw new NotImplementedException();
    }

    public override object ProvideValue(IServiceProvider serviceProvider) {
      return this;
    }
  }
}
