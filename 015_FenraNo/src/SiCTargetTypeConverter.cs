using System;
using System.ComponentModel;
using System.Globalization;

namespace FenraNo
{
    /// <summary>
    /// Converts values to the type a target property needs (XAML strings, numbers, ...).
    /// </summary>
    public static class SiCTargetTypeConverter
    {
        /// <summary>
        /// The value as the target type: unchanged when it is of the type already, else through the type
        /// converters of both types or IConvertible; unchanged when nothing can convert it.
        /// </summary>
        public static object Convert(object value, Type targetType, ITypeDescriptorContext typeDescriptorContext = null)
        {
            if (value == null || targetType == null || targetType.IsInstanceOfType(value))
                return value;
            var targetConverter = TypeDescriptor.GetConverter(targetType);
            if (targetConverter.CanConvertFrom(typeDescriptorContext, value.GetType()))
                return targetConverter.ConvertFrom(typeDescriptorContext, CultureInfo.InvariantCulture, value);
            var valueConverter = TypeDescriptor.GetConverter(value);
            if (valueConverter.CanConvertTo(typeDescriptorContext, targetType))
                return valueConverter.ConvertTo(typeDescriptorContext, CultureInfo.InvariantCulture, value, targetType);
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(targetType))
                return System.Convert.ChangeType(value, targetType, CultureInfo.InvariantCulture);
            return value;
        }
    }
}
