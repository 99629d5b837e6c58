using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace FenraNo.Converter
{
	/// <summary>
	/// Universal comparator converter class which compares the if a value is LesserThan/GreaterThan/NotEqual/ 
	/// LesserThanEqual/GreaterThanEqual to another value. (>, <, ><, >=, <=)
	/// </summary>
	public class SiCUniversalCompareConverter : MarkupExtension, IValueConverter, IMultiValueConverter
	{
		/// <summary>
		/// Represents the current comparison mode
		/// Possible values are LesserThan('<'), GreaterThan('>'), NotEqual('!='), 
		/// LesserThanEqual('<=') or GreaterThanEqual('>=')
		/// </summary>
		public CompareMode CurrentCompareMode { get; private set; }

		/// <summary>
		/// Constructor with CompareMode as input parameter
		/// </summary>
		/// <param name="currentCurrentCompareMode"></param>
		public SiCUniversalCompareConverter(CompareMode currentCurrentCompareMode)
		{
			CurrentCompareMode = currentCurrentCompareMode;
		}

		/// <summary>
		/// Returns the instance itself when used as a MarkupExtension in XAML.
		/// </summary>
		/// <param name="serviceProvider"></param>
		/// <returns></returns>
		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			//MarkupExtensions enable usage in XAML files.
			return this;
		}

		/// <summary>
		/// Single value converter which returns a boolean representing the 
		/// result of the (GreatherThan/LesserThan/GreaterThanEqual/LesserThanEqual) operation between two input values.
		/// </summary>
		/// <param name="value">Value(s)</param>
		/// <param name="targetType">Target type</param>
		/// <param name="parameter">Parameter object</param>
		/// <param name="culture">Culture object</param>
		/// <returns>Boolean value</returns>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			object result = false;
			double doubleValue = double.NaN;
			double doubleParameter = double.NaN;

			if (value != null)
			{
				if (!double.TryParse(value.ToString(), out doubleValue)) doubleValue = double.NaN;
			}

			if (parameter != null)
			{
				if (!double.TryParse(parameter.ToString(), out doubleParameter)) doubleParameter = double.NaN;
			}

			if (!double.IsNaN(doubleValue) && !double.IsNaN(doubleParameter))
			{
				switch (CurrentCompareMode)
				{
					case CompareMode.LesserThan:
						result = (doubleValue < doubleParameter);
						break;
					case CompareMode.GreaterThan:
						result = (doubleValue > doubleParameter);
						break;
					case CompareMode.LesserThanEqual:
						result = (doubleValue <= doubleParameter);
						break;
					case CompareMode.GreaterThanEqual:
						result = (doubleValue >= doubleParameter);
						break;
					case CompareMode.NotEqual:
						result = (doubleValue != doubleParameter);
						break;
					default:
						break;
				}
			}

			return result;
		}

		/// <summary>
		/// Single value converter back method. Returns null because backwards convertion
		/// does not make any sense here.
		/// </summary>
		/// <param name="value">Value(s)</param>
		/// <param name="targetType">Target type</param>
		/// <param name="parameter">Parameter object</param>
		/// <param name="culture">Culture object</param>
		/// <returns>null</returns>
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			//Not implemented since we don't need it.
			return null;
		}

		/// <summary>
		/// Returns a boolean value of the comparison of exactly two input values.
		/// </summary>
		/// <param name="values">Boolean value(s)</param>
		/// <param name="targetType">Target type</param>
		/// <param name="parameter">Parameter object</param>
		/// <param name="culture">Culture object</param>
		/// <returns>Boolean value</returns>
		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			//in case of values not being exactly 2 break convert
			if (values == null || values.Length != 2)
			{
				return DependencyProperty.UnsetValue;
			}

			object result = false;
			double doubleValue = double.NaN;
			double doubleParameter = double.NaN;

			if (values[0] == null || !double.TryParse(values[0].ToString(), out doubleValue)) doubleValue = double.NaN;
			if (values[1] == null || !double.TryParse(values[1].ToString(), out doubleParameter)) doubleParameter = double.NaN;

			if (!double.IsNaN(doubleValue) && !double.IsNaN(doubleParameter))
			{
				switch (CurrentCompareMode)
				{
					case CompareMode.LesserThan:
						result = (doubleValue < doubleParameter);
						break;
					case CompareMode.GreaterThan:
						result = (doubleValue > doubleParameter);
						break;
					case CompareMode.LesserThanEqual:
						result = (doubleValue <= doubleParameter);
						break;
					case CompareMode.GreaterThanEqual:
						result = (doubleValue >= doubleParameter);
						break;
					case CompareMode.NotEqual:
						result = (doubleValue != doubleParameter);
						break;
					default:
						break;
				}
			}

			return result;
		}

		/// <summary>
		/// Multi value converter back method. Returns null because backwards convertion
		/// does not make sense in this converter class.
		/// </summary>
		/// <param name="value">Value(s)</param>
		/// <param name="targetType">Target Type</param>
		/// <param name="parameter">Parameter object</param>
		/// <param name="culture">Culture object</param>
		/// <returns>null</returns>
		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			//Not implemented since we don't need it.
			return null;
		}
	}
}
