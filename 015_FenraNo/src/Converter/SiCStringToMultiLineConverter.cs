using System;
using System.Linq;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows;
namespace FenraNo.Converter
{
	/// <summary>
	/// A converter class that splits a string that was inserted with a XAML binding into multiple lines.
	/// The converter function looks for a "(" and splits the string if given up to that character.
	/// 
	/// Sample Input:
	/// Endpunktskala (Maximum 20)
	/// 
	/// Sample Output (ConverterParameter = 0)
	/// Endpunktskala (first line)
	/// 
	/// Sample Output (ConverterParameter = 1)
	/// (Maximum 20) (second line)
	/// </summary>
	public class SiCStringToMultiLineConverter : MarkupExtension, IValueConverter
	{
		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			//MarkupExtensions enable usage in XAML files.
			return this;
		}
		//Implement IValueConverter for convertion process
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			//resulting strings
			string[] resultStrings = { string.Empty, string.Empty };

			//if there is no parameter we just return the string
			if(parameter == null)
			{
				return value as string;
			}

			//check which line we want to have. 0(first default)/1
			string inputString = value as string;
			if (inputString == null)
			{
				return null;
			}
			int searchedIndex = inputString.IndexOf("(", StringComparison.CurrentCultureIgnoreCase);

			//check if there is a (
			bool containsParantheses = searchedIndex != -1;

			short outputLineIndex;
			//if we have numeric input use it otherwise set it always to 0
			short.TryParse(parameter.ToString(), out outputLineIndex);

			//if the string doesn't contain "(" return the string for the first line.
			//return string.empty if it would be the second line since we can't display it there
			if (!containsParantheses)
			{
				if (outputLineIndex == 1)
				{
					return string.Empty;
				}
				else
				{
					return inputString;
				}
			}

			//separate the two string parts
			resultStrings[0] = inputString.Substring(0, Math.Max(searchedIndex - 1, 0));
			resultStrings[1] = inputString.Substring(searchedIndex);

			return resultStrings[outputLineIndex];
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			//Not implemented since we don't need it.
			throw new NotImplementedException();
		}
	}
}
