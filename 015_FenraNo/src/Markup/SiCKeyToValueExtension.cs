/*
 * Looks up a bound value as a dictionary key and returns the mapped entry, or DefaultValue when
 * there is none. The generic class is both markup extension and converter; the non-generic
 * subclass gives XAML a plain type to name.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using FenraNo.Diagnostics;

namespace FenraNo.Markup
{

	public class SiCKeyToValueExtension : SiCKeyToValueExtension<Object, object>
	{
		public SiCKeyToValueExtension() : base()
		{ }

		public SiCKeyToValueExtension(IDictionary dictionary)
			: base(dictionary)
		{ }
	}

	public class SiCKeyToValueExtension<TKey, TValue> : System.Windows.Markup.MarkupExtension, IValueConverter
	{
		[ConstructorArgument("dictionary")]
		public IDictionary Dictionary { get; set; }
		public TValue DefaultValue { get; set; }

		public SiCKeyToValueExtension() : base()
		{ }

		public SiCKeyToValueExtension(IDictionary dictionary)
		{
			Dictionary = dictionary;
		}

		/// <summary>
		/// Returns itself, so the instance written in XAML is the converter.
		/// </summary>
		public override object ProvideValue(System.IServiceProvider serviceProvider)
		{
			return this;
		}

		public object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
		{
			if (targetType == null)
				throw new ArgumentNullException("targetType");

			if (parameter == null)
				parameter = this;

			if (parameter is ObjectDataProvider)
				parameter = ((ObjectDataProvider)parameter).ObjectInstance;

			// ConverterParameter may be omitted, an ObjectDataProvider around such an instance, or
			// the instance itself; anything else throws.
			if (!(parameter is SiCKeyToValueExtension<TKey, TValue>))
				throw new ArgumentException("Wrong Type", "parameter");

			object convertedValue = null;
			IDictionary dict = Dictionary;
			// A null key is not looked up. IDictionary indexers return null for missing keys, so
			// absent keys and keys mapped to null both yield DefaultValue.
			if (dict != null && value != null)
			{
				convertedValue = dict[value];
			}

			if (convertedValue != null)
				return convertedValue;

			return DefaultValue;
		}

		public object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}

}
