/*
 * Value converter that replaces NaN and the two infinities with configurable values and passes
 * every other value through unchanged. Returning itself from ProvideValue lets it be written
 * inline as a binding's Converter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace FenraNo.Markup
{
    [ValueConversion(typeof(double), typeof(double))]
    public class SiCDoubleNaNConverter : MarkupExtension, IValueConverter
    {
        [DefaultValue(double.NaN)]
        public double NaNValue { get; set; }
        [DefaultValue(double.PositiveInfinity)]
        public double PositiveInfinityValue { get; set; }
        [DefaultValue(double.NegativeInfinity)]
        public double NegativeInfinityValue { get; set; }

        /// <summary>
        /// The defaults map each special value to itself, so any property left unset leaves that
        /// case unchanged.
        /// </summary>
        public SiCDoubleNaNConverter()
        {
            NaNValue = double.NaN;
            PositiveInfinityValue = double.PositiveInfinity;
            NegativeInfinityValue = double.NegativeInfinity;
        }

        /// <summary>
        /// One value for all three cases: with 0, NaN, +∞ and −∞ all become 0.
        /// </summary>
        public SiCDoubleNaNConverter(double value)
        {
            PositiveInfinityValue = NegativeInfinityValue = NaNValue = value;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        /// <summary>
        /// Each special double is checked in turn. Any other double, and any value that is not a
        /// double, falls through and is returned unchanged.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double d)
            {
                if (double.IsNegativeInfinity(d))
                {
                    return NegativeInfinityValue;
                }
                if (double.IsPositiveInfinity(d))
                {
                    return PositiveInfinityValue;
                }
                if (double.IsNaN(d))
                {
                    return NaNValue;
                }
            }
            else if (value == null)
            {
                // A null source yields UnsetValue, which the binding treats as producing no value.
                return DependencyProperty.UnsetValue;
            }

            return value;
        }

        /// <summary>
        /// Values pass back unchanged; a replacement value is not mapped back to NaN or infinity.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
