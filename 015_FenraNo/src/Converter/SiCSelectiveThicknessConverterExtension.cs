using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace FenraNo.Converter
{
	/// <summary>
	/// Converter class that handles the SelectiveThicknessConverter 
	/// MarkupExtension in XAML. It can output a new thickness out of
	/// a source thicness with only the selected values, e.g. only Top
	/// and Left.
	/// </summary>
	public class SiCSelectiveThicknessConverterExtension : MarkupExtension, IValueConverter, IMultiValueConverter
	{
		public SiEThicknessValue Top { get; set; }
		public SiEThicknessValue Bottom { get; set; }
		public SiEThicknessValue Left { get; set; }
		public SiEThicknessValue Right { get; set; }

		/// <summary>
		/// Operator for multi value conversion. 
		/// This operator will be used when multiple thicknesses are converted. For example:
		/// When converting two thicknesses where one is the container margin and the other is the
		/// element margin. Then the operator determines whether to add or subtratct the margins.
		/// </summary>
		public SiEMathOperator MathOperator { get; set; }

		/// <summary>
		/// Returns the instance itself when used as a MarkupExtension in XAML.
		/// </summary>
		/// <param name="serviceProvider"></param>
		/// <returns></returns>
		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			return this;
		}

		/// <summary>
		/// Returns the thickness value regarding the relevant input thickness 
		/// and relevant thickness value on which is clicked in the XAML code.
		/// </summary>
		/// <param name="inputThickness"></param>
		/// <param name="thicknessValue"></param>
		/// <returns></returns>
		private double GetThicknessValue(Thickness inputThickness, SiEThicknessValue thicknessValue)
		{
			switch (thicknessValue)
			{
				case SiEThicknessValue.Top:
					return inputThickness.Top;
				case SiEThicknessValue.Bottom:
					return inputThickness.Bottom;
				case SiEThicknessValue.Left:
					return inputThickness.Left;
				case SiEThicknessValue.Right:
					return inputThickness.Right;
				case SiEThicknessValue.Zero:
				default:
					return 0;
			}
		}

		/// <summary>
		/// Returns the sum/substraction/multiplication/division of the thickness values from the input thicknesses 
		/// regarding the relevant thickness value on which is clicked in the XAML code.
		/// 
		/// This method will be applied in case of multiple converting (Convert method with object[] values param).
		/// </summary>
		/// <param name="inputThicknesses"></param>
		/// <param name="thicknessValue"></param>
		/// <returns></returns>
		private double GetThicknessValue(IEnumerable<Thickness> inputThicknesses, SiEThicknessValue thicknessValue, SiEMathOperator mathOperator)
		{
			var firstElementAdded = true;
			var sumOfValues = 0d;
			foreach (var inputThickness in inputThicknesses)
			{
				if (firstElementAdded)
				{
					sumOfValues = GetThicknessValue(inputThickness, thicknessValue);
				}
				else
				{
					var thickness = GetThicknessValue(inputThickness, thicknessValue);
					switch (mathOperator)
					{
						case SiEMathOperator.Addition:
							sumOfValues += thickness;
							break;
						case SiEMathOperator.Subtraction:
							sumOfValues -= thickness;
							break;
						case SiEMathOperator.Multiplication:
							sumOfValues *= thickness;
							break;
						case SiEMathOperator.Division:
							if (thickness != 0)
							{
								sumOfValues /= thickness;
							}
							break;
					}
				}
				firstElementAdded = false;
			}
			return sumOfValues;
		}

		/// <summary>
		/// Standard single value converter which creates a new thickness out of a single source thickness.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="targetType"></param>
		/// <param name="parameter"></param>
		/// <param name="culture"></param>
		/// <returns></returns>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var outputThickness = DependencyProperty.UnsetValue;

			if (value is Thickness inputThickness)
			{
				outputThickness = new Thickness
				{
					Top = GetThicknessValue(inputThickness, Top),
					Bottom = GetThicknessValue(inputThickness, Bottom),
					Left = GetThicknessValue(inputThickness, Left),
					Right = GetThicknessValue(inputThickness, Right)
				};
			}

			return outputThickness;
		}

		/// <summary>
		/// Standard single value converter back which creates a new thickness out of a single source thickness.
		/// 
		/// Not supported at current state.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="targetType"></param>
		/// <param name="parameter"></param>
		/// <param name="culture"></param>
		/// <returns></returns>
		/// <exception cref="NotSupportedException"></exception>
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var outputThickness = DependencyProperty.UnsetValue;

			if (values != null)
			{
				// filter thicknesses from input values
				var inputThicknesses = values.OfType<Thickness>();

				if (inputThicknesses != null && inputThicknesses.Count() > 0)
				{
					outputThickness = new Thickness
					{
						Top = GetThicknessValue(inputThicknesses, Top, MathOperator),
						Bottom = GetThicknessValue(inputThicknesses, Bottom, MathOperator),
						Left = GetThicknessValue(inputThicknesses, Left, MathOperator),
						Right = GetThicknessValue(inputThicknesses, Right, MathOperator)
					};
				}
			}

			return outputThickness;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
