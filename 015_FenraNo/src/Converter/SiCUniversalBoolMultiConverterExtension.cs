using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace FenraNo.Converter
{
	/// <summary>
	/// Universal boolean converter class to execute basic boolean operations in xaml markup
	/// </summary>
	public class SiCUniversalBoolMultiConverterExtension : MarkupExtension, IMultiValueConverter
	{
		/// <summary>
		/// Current boolean multi converter operation mode of the converter (OR/NOR/AND/NAND/XOR/XNOR)
		/// </summary>
		public BoolMultiConverterMode CurrentBoolMultiConverterMode { get; private set; }

		private Func<Boolean, Boolean, Boolean> ORComparator = (left, right) => left || right;
		private Func<Boolean, Boolean, Boolean> XORComparator = (left, right) => left ^ right;
		private Func<Boolean, Boolean, Boolean> ANDComparator = (left, right) => left && right;

		/// <summary>
		/// Default constructor with BoolMultiConverterMode given as parameter
		/// </summary>
		/// <param name="currentBoolMultiConverterMode"></param>
		public SiCUniversalBoolMultiConverterExtension(BoolMultiConverterMode currentBoolMultiConverterMode)
		{
			CurrentBoolMultiConverterMode = currentBoolMultiConverterMode;
		}

		/// <summary>
		/// Returns the reduced boolean result based on the given boolean values and the given comparator function (AND or OR or XOR).
		/// Optionally the result boolean can also be inverted.
		/// </summary>
		/// <param name="values">values which should be used in the comparator chain</param>
		/// <param name="comparator">comparator function</param>
		/// <param name="invertResult">invert result indicator</param>
		/// <returns></returns>
		private bool GetBool(Object[] values, Func<Boolean, Boolean, Boolean> comparator, bool invertResult)
		{
			var result = false;
			if (values != null && comparator != null)
			{
				bool currentValue = false;
				if (values.Length > 0 && values[0] is bool)
				{
					currentValue = (bool)values[0];
				}

				for (int i = 1; i < values.Length; i++)
				{
					bool otherValue = false;
					if (values[i] is bool)
					{
						otherValue = (bool)values[i];
					}

					currentValue = comparator(currentValue, otherValue);
				}

				if (invertResult)
				{
					currentValue = !currentValue;
				}

				result = currentValue;
			}
			return result;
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
		/// Implemented interface methods of IMultiValueResolver.
		/// 
		/// Method which is called when one or multiple boolean values are given as input.
		/// </summary>
		/// <param name="values">Boolean values</param>
		/// <param name="targetType">Target type of the boolean result</param>
		/// <param name="parameter">Parameter object</param>
		/// <param name="culture">Culture object</param>
		/// <returns></returns>
		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			object resultBool = DependencyProperty.UnsetValue;

			if (values != null)
			{
				switch (CurrentBoolMultiConverterMode)
				{
					case BoolMultiConverterMode.OR:
						resultBool = GetBool(values, ORComparator, false);
						break;
					case BoolMultiConverterMode.NOR:
						resultBool = GetBool(values, ORComparator, true);
						break;
					case BoolMultiConverterMode.AND:
						resultBool = GetBool(values, ANDComparator, false);
						break;
					case BoolMultiConverterMode.NAND:
						resultBool = GetBool(values, ANDComparator, true);
						break;
					case BoolMultiConverterMode.XOR:
						resultBool = GetBool(values, XORComparator, false);
						break;
					case BoolMultiConverterMode.XNOR:
						resultBool = GetBool(values, XORComparator, true);
						break;
					default:
						break;
				}
			}

			return resultBool;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
