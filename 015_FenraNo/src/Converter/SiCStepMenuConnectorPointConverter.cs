using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace FenraNo.Converter
{
	/// <summary>
	/// Converter class that handles the X position of the right connector
	/// of the relevant StepMenuItem.
	/// 
	/// This converter is basically nothing else but a collection of rules.
	/// </summary>
	public class SiCStepMenuConnectorPointConverter : MarkupExtension, IMultiValueConverter
	{
		private const Int32 _pointOffset = 35;

		/// <summary>
		/// MultiValueConverter method to be able to override it
		/// from the relevant StepMenu class.
		/// </summary>
		/// <param name="values">Input parameter values</param>
		/// <param name="targetType">Target data type</param>
		/// <param name="parameter">Parameter value</param>
		/// <param name="culture">Current culture info object</param>
		/// <returns></returns>
		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			object calculatedPointX = DependencyProperty.UnsetValue;
			if (values.Length == 3)
			{
				HorizontalAlignment horizontalAlignment = HorizontalAlignment.Stretch;
				Point connectorRightOriginPoint = new Point(-1, -1);
				double currentElementWidth = 0;
				foreach (object value in values)
				{
					if(value is HorizontalAlignment)
					{
						horizontalAlignment = (HorizontalAlignment)value;
					}
					else if(value is Point)
					{
						connectorRightOriginPoint = (Point)value;
					}
					else if(value is double)
					{
						currentElementWidth = (double)value;
					}
				}

				if (horizontalAlignment != HorizontalAlignment.Stretch &&
					!connectorRightOriginPoint.Equals(new Point(-1,-1)) &&
					currentElementWidth > 0)
				{
					if(horizontalAlignment == HorizontalAlignment.Left)
					{
						calculatedPointX = connectorRightOriginPoint.X + currentElementWidth / 2 - _pointOffset;
					}
					else if(horizontalAlignment == HorizontalAlignment.Right)
					{
						calculatedPointX = connectorRightOriginPoint.X - currentElementWidth / 2 + _pointOffset;
					}
					else
					{
						calculatedPointX = connectorRightOriginPoint.X;
					}
				}
			}

			return calculatedPointX;
		}

		/// <summary>
		/// Not relevant function to be able to inherit the base method. 
		/// But this conversation does not need these conversions
		/// description.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="targetTypes"></param>
		/// <param name="parameter"></param>
		/// <param name="culture"></param>
		/// <returns></returns>
		/// <exception cref="NotImplementedException"></exception>
		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Returns the instance itself when used as a MarkupExtension in XAML.
		/// </summary>
		/// <param name="serviceProvider"></param>
		/// <returns></returns>
		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			return this;
		}
	}
}
