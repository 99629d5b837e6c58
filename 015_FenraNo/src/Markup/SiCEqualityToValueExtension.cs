/*
 * Maps a bound value to TrueValue or FalseValue by equality with a compare value, where either
 * side may be an array for a membership test. The extension only holds settings; ProvideValue
 * copies them into a new converter together with the type descriptor context. Convert then does
 * the work and passes the chosen result through SiCTargetTypeConverter for the binding's target
 * type.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using FenraNo.Diagnostics;

namespace FenraNo.Markup
{

	public class SiCEqualityToValueExtension : SiCAdapterExtension<System.Windows.DependencyObject, object>
	{
		[ConstructorArgument("compareValue"), DefaultValue((string)null)]
		public Object CompareValue { get; set; }

		[DefaultValue(false)]
		public Object FalseValue { get; set; }

		[DefaultValue(true)]
		public Object TrueValue { get; set; }

		public SiCEqualityToValueExtension()
		{
			FalseValue = false;
			TrueValue = true;
		}
		public SiCEqualityToValueExtension(Object compareValue)
			: this()
		{
			CompareValue = compareValue;
		}

		public override object ProvideValue(System.IServiceProvider serviceProvider)
		{

			// Each call creates a separate converter, so later edits to this extension's
			// properties do not reach converters already provided.
			return new SiCEqualityToValueConverter(this, serviceProvider as ITypeDescriptorContext);
		}
	}


	public class SiCEqualityToValueConverter : IValueConverter
	{
		/// <summary>
		/// Null when built through the public constructors or when the service provider was not a
		/// type descriptor context.
		/// </summary>
		private ITypeDescriptorContext typeDescriptorContext;

		[DefaultValue((string)null)]
		public Object CompareValue { get; set; }

		[DefaultValue(false)]
		public Object FalseValue { get; set; }

		[DefaultValue(true)]
		public Object TrueValue { get; set; }

		internal SiCEqualityToValueConverter(SiCEqualityToValueExtension extension, ITypeDescriptorContext typeDescriptorContext)
		{
			CompareValue = extension.CompareValue;
			FalseValue = extension.FalseValue;
			TrueValue = extension.TrueValue;
			this.typeDescriptorContext = typeDescriptorContext;
		}

		public SiCEqualityToValueConverter()
		{
			FalseValue = false;
			TrueValue = true;
		}

		public SiCEqualityToValueConverter(Object compareValue)
			: this()
		{
			CompareValue = compareValue;
		}

		public object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
		{
			var currValue = value;

			// Null input matches only a null CompareValue. This check runs before the targetType
			// check, so a null value never throws for a null targetType.
			if (currValue == null)
			{
				if (CompareValue == null)
					return SiCTargetTypeConverter.Convert(TrueValue, targetType, typeDescriptorContext);
				else
					return SiCTargetTypeConverter.Convert(FalseValue, targetType, typeDescriptorContext);
			}

			if (targetType == null)
				throw new ArgumentNullException("targetType");

			if (parameter == null)
				parameter = this;

			if (parameter is ObjectDataProvider)
				parameter = ((ObjectDataProvider)parameter).ObjectInstance;

			// Inside Blend the raw FalseValue is returned, without conversion to targetType.
			if (SiCDebugHelper.IsInBlend)
				return FalseValue;

			object compareValue = this.CompareValue;
			Type convType = null;
			// For arrays the element type is used, so CompareValue is later converted to the type
			// of the items rather than to the array type.
			bool valueIsArray = currValue is Array;
			if (currValue != null)
			{
				convType = currValue.GetType();
				if (valueIsArray)
				{
					valueIsArray = true;
					convType = convType.GetElementType();
				}
			}

			//the compare arg is an array -> check if it contains a adequate value compared to 'value'
			if (compareValue is Array)
			{
				// Elements of an array CompareValue are compared as they are, unconverted; for
				// example, CompareValue {1,2} with value 2 gives TrueValue.
				foreach (var v in (IEnumerable)compareValue)
				{
					if (Object.Equals(v, currValue))
						return SiCTargetTypeConverter.Convert(TrueValue, targetType, typeDescriptorContext);
				}
				return SiCTargetTypeConverter.Convert(FalseValue, targetType, typeDescriptorContext);
			}

			//the value to convert is an array and we have only a single 'compare value', let's check if it appears in the array
			compareValue = SiCTargetTypeConverter.Convert(CompareValue, convType, null);

			// CompareValue has been converted to the value's runtime type because Object.Equals on
			// boxed values of different types is false; for example, string "5" never equals int
			// 5.
			if (valueIsArray)
			{
				foreach (var v in (IEnumerable)currValue)
				{
					if (Object.Equals(compareValue, v))
						return SiCTargetTypeConverter.Convert(TrueValue, targetType, null);
				}
				return SiCTargetTypeConverter.Convert(FalseValue, targetType, null);
			}

			//the value to convert is simply a value and we have a single 'compare value'. Let's do the comparison now...
			var convertedValue = Object.Equals(compareValue, currValue) ? TrueValue : FalseValue;

			return SiCTargetTypeConverter.Convert(convertedValue, targetType, typeDescriptorContext);
		}

		public object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
		{
			// The converter is one-way; binding back throws.
			throw new NotSupportedException();
		}
	}

}
