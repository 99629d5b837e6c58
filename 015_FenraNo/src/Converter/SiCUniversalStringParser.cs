/*
 * Converts a bound value to the binding's target type through its string form: strings pass
 * through, the listed numeric types and char go through ChangeType, enums are parsed by name, and
 * Color or Brush targets are parsed as color strings, while any other type throws.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Media;

namespace FenraNo.Converter
{
	//StringParser
	public class SiCUniversalStringParser : IValueConverter
	{
		/// <summary>
		/// Matched by exact type, so a nullable int target is not in this list and reaches the
		/// exception.
		/// </summary>
		private readonly List<Type> _nativeConversions = new List<Type>() { typeof(int), typeof(short), typeof(byte), typeof(long), typeof(float), typeof(decimal), typeof(double), typeof(char) };

		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value == null)
				return null;
			string strVal = value.ToString();
			if (targetType == typeof(string))
				return strVal;

			// A null culture falls back to the invariant culture.
			if (_nativeConversions.Contains(targetType))
				return System.Convert.ChangeType(strVal, targetType, culture ?? System.Globalization.CultureInfo.InvariantCulture);

			if (targetType.IsEnum)
				return Enum.Parse(targetType, strVal);

			if (targetType == typeof(Color))
				return (Color)ColorConverter.ConvertFromString(strVal);

			// Exact match only, so a SolidColorBrush target type does not take this branch.
			if (targetType == typeof(Brush))
			{
				Color color = (Color)ColorConverter.ConvertFromString(strVal);
				return new SolidColorBrush() { Color = color };
			}

			throw new InvalidCastException(string.Format("Cannot cast {0} from {1} to {2}", value, value.GetType(), targetType));
		}

		// Only used when binding is TwoWay
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value is string)
			{
				return value;
			}
			// Non-strings return their ToString result, and null stays null.
			return value?.ToString();
		}
		#endregion
	}
}
