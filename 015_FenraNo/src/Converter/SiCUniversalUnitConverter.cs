using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace FenraNo.Converter
{
	public class SiCUniversalUnitConverter : MarkupExtension, IValueConverter
	{
		/// <summary>
		/// Represents the current unit mode which should be used for the converion
		/// Possible values are: MinutesToTime or MinutesTo12Hours
		/// </summary>
		public UnitMode CurrentUnitMode { get; private set; }

		/// <summary>
		/// Constructor with unit mode as input parameter
		/// </summary>
		/// <param name="currentUnitMode"></param>
		public SiCUniversalUnitConverter(UnitMode currentUnitMode)
		{
			CurrentUnitMode = currentUnitMode;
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
		/// Converts a numeric value without unit into a string value with unit
		/// Possible types of units are minutes (min) or Uhrzeit (e.g. 10min == 00:10)
		/// </summary>
		/// <param name="value"></param>
		/// <param name="targetType"></param>
		/// <param name="parameter"></param>
		/// <param name="culture"></param>
		/// <returns></returns>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			object result = string.Empty;
			if (value != null)
			{
				if (parameter == null)
				{
					result = value.ToString();
				}
				else
				{
					result = value.ToString() + parameter.ToString();
				}

				double valueInMinutes = 0;
				if (double.TryParse(value.ToString(), out valueInMinutes))
				{
					switch (CurrentUnitMode)
					{
						case UnitMode.MinutesToTime:
							var minToTimeDate = new DateTime();
							minToTimeDate = minToTimeDate.AddMinutes(valueInMinutes);
							result = minToTimeDate.ToShortTimeString();
							break;
						case UnitMode.MinutesTo12Hours:
							var hours12Date = new DateTime();
							string ending = string.Empty;
							if (valueInMinutes < 780)
							{
								hours12Date = hours12Date.AddMinutes(valueInMinutes);
								if (valueInMinutes < 720)
								{
									ending = " a.m.";
								}
								else
								{
									ending = " p.m.";
								}
							}
							else
							{
								hours12Date = hours12Date.AddMinutes(valueInMinutes - 720);
								ending = " p.m.";
							}

							result = hours12Date.ToString("hh:mm") + ending;
							break;
						default:
							break;
					}
				}
			}

			return result;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			//Not implemented since we don't need it.
			return null;
		}
	}
}
