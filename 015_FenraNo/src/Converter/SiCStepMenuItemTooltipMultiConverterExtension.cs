using FenraNo.Manager;
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace FenraNo.Converter
{
	/// <summary>
	/// Converter class that builds the tooltip text of a StepMenuItem
	/// out of its header and the translated help description.
	/// </summary>
	public class SiCStepMenuItemTooltipMultiConverterExtension : MarkupExtension, IMultiValueConverter
	{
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
		/// Implemented interface methods of IMultiValueResolver
		/// 
		/// Is used to combine the header and the translated help description
		/// into one tooltip text.
		/// </summary>
		/// <param name="values"></param>
		/// <param name="targetType"></param>
		/// <param name="parameter"></param>
		/// <param name="culture"></param>
		/// <returns></returns>
		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			object tooltipHelpText = DependencyProperty.UnsetValue;

			if (values.Count() >= 2)
			{
				if (
					values[0] == null || values[0] == DependencyProperty.UnsetValue ||
					values[1] == null || values[1] == DependencyProperty.UnsetValue
					)
				{
					return DependencyProperty.UnsetValue;
				}

				bool addBraces = true;

				string currentHeaderString;
				string currentForwardHeaderString;
				if (values.Count() == 3)
				{
					if (values[2] == null || values[2] == DependencyProperty.UnsetValue)
					{
						return DependencyProperty.UnsetValue;
					}

					addBraces = (bool)values[0];
					currentHeaderString = values[1] as string;
					currentForwardHeaderString = values[2].ToString();
				}
				else
				{
					currentHeaderString = values[0] as string;
					currentForwardHeaderString = values[1].ToString();
				}

				string tooltipHelpDescription = SiCLanguageManager.TranslateString(
									string.Format("IDS_{0}_HelpToolTip", currentForwardHeaderString), null);

				// Show the tooltip text when a help description is available or the header is added
				if (!tooltipHelpDescription.IsNullOrEmpty() || addBraces)
				{
					StringBuilder tooltipTextSB = new StringBuilder();

					if (addBraces)
					{
						tooltipTextSB.Append(currentHeaderString);
					}

					if (tooltipHelpDescription != null)
					{
						if (addBraces)
						{
							tooltipTextSB.AppendLine($":");
						}
						tooltipTextSB.Append(tooltipHelpDescription);
					}

					tooltipHelpText = tooltipTextSB.ToString();
				}
			}

			return tooltipHelpText;
		}

		/// <summary>
		/// Not relevant function to be able to inherit the base method. 
		/// This converter is a multi-to-one converter.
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
	}
}
