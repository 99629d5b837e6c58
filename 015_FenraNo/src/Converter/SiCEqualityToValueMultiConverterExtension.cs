using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Linq;
using System.Globalization;
using System.ComponentModel;
using FenraNo.Markup;

namespace FenraNo.Converter
{
    public class SiCEqualityToValueMultiConverterExtension : MarkupExtension, IMultiValueConverter
    {
        /// <summary>
        /// Compare values with this object.
        /// All <paramref name="values"/> will be compared against this.
        /// </summary>
        /// <returns></returns>
        [DefaultValue(null)]
        public object CompareValue { get; set; }
        /// <summary>
        /// When <see langword="true"/> and CompareValue is <see langword="null"/> the first value of <paramref name="values"/> will be compared against the CompareValue. It is explicitly not checked if CompareValue is actually null.
        /// </summary>
        [DefaultValue(false)]
        public bool UseCompareValueIfNull { get; set; }
        /// <summary>
        /// This value will be returned by convert when the values do not match.
        /// </summary>
        /// <returns></returns>
        [DefaultValue(false)]
        public object FalseValue { get; set; }
        /// <summary>
        /// This value will be returned by convert when the values match.
        /// </summary>
        /// <returns></returns>
        [DefaultValue(true)]
        public object TrueValue { get; set; } = true;

        public SiCEqualityToValueMultiConverterExtension()
        {
            CompareValue = null;
            UseCompareValueIfNull = false;
            TrueValue = true;
            FalseValue = false;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length == 0)
            {
                return DependencyProperty.UnsetValue;
            }

            object cmpVal;
            if (CompareValue != null || UseCompareValueIfNull)
            {
                cmpVal = this.CompareValue;
            }
            else
            {
                cmpVal = values[0];
            }

            var converted = values.All(value => object.Equals(value, cmpVal)) ? TrueValue : FalseValue;
            if (converted == null && targetType.IsValueType || converted != null && !targetType.IsAssignableFrom(converted.GetType()))
            {
                return SiCTargetTypeConverter.Convert(converted, targetType, null);
            }
            return converted;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
