/*
 * Converts doubles and strings to GridLength, with the converter parameter choosing the unit for
 * plain numbers, and converts back to a pixel number or NaN.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace FenraNo.Markup
{
    public class SiCGridLengthConverter : MarkupExtension, IValueConverter
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double)
            {
                // NaN means "fill", so it becomes one star.
                if (Double.IsNaN((double)value))
                    return new GridLength(1, GridUnitType.Star);
                return CheckParameter((double)value, parameter?.ToString());
            }
            if (value is string)
            {
                // Matching "auto" ignores case. A trailing "*" makes a star length: "2*" gives 2
                // stars, and a bare "*" fails to parse and gives 1 star.
                if (value.ToString().ToUpper() == "AUTO")
                    return new GridLength(1, GridUnitType.Auto);
                if (value.ToString().EndsWith("*"))
                {
                    if (Double.TryParse(value.ToString().Substring(0, value.ToString().Length - 1), out var val))
                    {
                        return new GridLength(val, GridUnitType.Star);
                    }

                    return new GridLength(1, GridUnitType.Star);
                }
                // A numeric string takes the same path as a double. Parsing uses the current
                // culture.
                if (Double.TryParse(value.ToString(), out var val2))
                {
                    return CheckParameter(val2, parameter?.ToString());
                }
            }
            // Reached by any other type and by strings that are neither auto, a star form nor a
            // number.
            throw new InvalidCastException("Cannot cast value to double");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Pixel lengths give back their number; star and auto give NaN, which Convert turns
            // into one star.
            var retVal = (GridLength)value;
            if (retVal.IsAbsolute)
                return retVal.Value;
            return Double.NaN;
        }

        /// <summary>
        /// The parameter is matched without regard to case: none or "pixel" gives pixels, and
        /// "star" gives stars. "auto" ignores the number entirely, and any other parameter throws.
        /// For example, 3 with "star" gives 3*.
        /// </summary>
        private GridLength CheckParameter(double value, string param)
        {
            switch (param?.ToUpperInvariant())
            {
                case null:
                case "PIXEL":
                    return new GridLength(value, GridUnitType.Pixel);

                case "STAR":
                    return new GridLength(value, GridUnitType.Star);

                case "AUTO":
                    return new GridLength(1, GridUnitType.Auto);

                default:
                    throw new InvalidCastException("Cannot convert value to GridLength");
            }
        }
    }
}
