/*
 * Lets XAML give a value as a string plus a target type and converts it when the markup is
 * evaluated. The converter lets serializers write the extension back through its two-argument
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Windows.Markup;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using System.Collections;

namespace FenraNo
{
	[TypeConverter(typeof(SiCValueExtensionConverter))]
	[MarkupExtensionReturnType(typeof(Object))]
	public class SiCValueExtension : MarkupExtension
	{
		private Type valueType;

		public Type ValueType
		{
			get { return valueType; }
			set { valueType = value; }
		}

		private string value;

		public string Value
		{
			get { return this.value; }
			set { this.value = value; }
		}

		public SiCValueExtension()
		{
		}

		public SiCValueExtension(string value, Type type)
		{
			this.value = value;
			this.valueType = type;
		}

		/// <summary>
		/// Without ValueType the raw string is returned. Otherwise the type's TypeConverter is used
		/// when it accepts strings; for example, Value "3" with ValueType int yields the integer 3.
		/// Convert.ChangeType is used only when no converter accepts strings.
		/// </summary>
		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			if (valueType == null)
			{
				return Value;
			}
			TypeConverter converter = TypeDescriptor.GetConverter(valueType);
			if (converter != null && converter.CanConvertFrom(typeof(string)))
			{
				return converter.ConvertFromString(value);
			}
			return Convert.ChangeType(value, valueType);
		}
	}

	class SiCValueExtensionConverter : TypeConverter
	{
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return destinationType == (typeof (InstanceDescriptor)) || base.CanConvertTo(context, destinationType);
		}

		/// <summary>
		/// Pairs the (string, Type) constructor with the current Value and ValueType, so the
		/// extension can be rebuilt as a constructor call. A value that is not a SiCValueExtension
		/// throws ArgumentException.
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType != typeof(InstanceDescriptor))
			{
				return base.ConvertTo(context, culture, value, destinationType);
			}
			SiCValueExtension extension = value as SiCValueExtension;
			if (extension == null)
			{
				throw new ArgumentException(string.Format("'{0}' must be of type '{1}'", "value", "SiCValueExtension"));
			}
			ConstructorInfo ci = typeof(SiCValueExtension).GetConstructor(new Type[]{typeof(string),typeof(Type)});
			ICollection ce = new Object[] { extension.Value, extension.ValueType };
			return new InstanceDescriptor(ci, ce);
		}
	}
}
