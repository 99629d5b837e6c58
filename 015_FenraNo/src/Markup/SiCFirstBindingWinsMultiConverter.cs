/*
 * Multi-binding converter that returns the first bound value that is non-null and an instance of
 * the target type, or UnsetValue when none qualifies.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace FenraNo.Markup
{
    public class SiCFirstBindingWinsMultiConverter : MarkupExtension, IMultiValueConverter
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Values are checked in the order of the MultiBinding's bindings. For {null, "a", 5},
            // a target of object gives "a" and a target of int gives 5.
            foreach (var bindingResult in values)
            {
                if (bindingResult != null && targetType.IsInstanceOfType(bindingResult))
                {
                    return bindingResult;
                }
            }
            return DependencyProperty.UnsetValue;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
