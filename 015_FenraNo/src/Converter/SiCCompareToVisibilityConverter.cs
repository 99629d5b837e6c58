using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace FenraNo.Converter
{
	/// <summary>
	/// Converter class that compares two values and returns a visibility
	/// depending on whether a certain rule applies:
	/// - Value1 is lesser than Value2
	/// - Value1 is greater than Value2
	/// 
	/// if true the element will be visible else it will be collapsed.
	/// </summary>
	public class SiCCompareToVisibilityConverter : MarkupExtension, IValueConverter
	{
		public CompareModeToVisibility CurrentCompareModeToVisibility { get; private set; }

		public SiCCompareToVisibilityConverter(CompareModeToVisibility currentCurrentCompareMode)
		{
			CurrentCompareModeToVisibility = currentCurrentCompareMode;
		}

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			//MarkupExtensions enable usage in XAML files.
			return this;
		}

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			System.Windows.Visibility visibility = System.Windows.Visibility.Collapsed;
			double valueDouble = double.NaN;
			double valueParameter = double.NaN;

			if(value != null)
			{
				if(!Double.TryParse(value.ToString(), out valueDouble)) valueDouble = double.NaN;
			}

			if(parameter != null)
			{
				if(!Double.TryParse(parameter.ToString(), out valueParameter)) valueParameter = double.NaN;
			}

			if(!double.IsNaN(valueDouble) && !double.IsNaN(valueParameter))
			{
				switch (CurrentCompareModeToVisibility)
				{
					case CompareModeToVisibility.LesserThan:
						visibility = valueDouble < valueParameter ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
						break;
					case CompareModeToVisibility.GreaterThan:
						visibility = valueDouble > valueParameter ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
						break;
					default:
						break;
				}
			}

			return visibility;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			//Not implemented since we don't need it.
			return null;
		}
	}
}
