/*
 * Picks a Style by formatting two values read from the item into a resource key and looking that
 * key up.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Globalization;
using FenraNo.Diagnostics;



namespace FenraNo
{
	public class SiCStyleResourceSelector : StyleSelector
	{
		#region construction / finalization

		public SiCStyleResourceSelector()
		{
		}

		#endregion construction / finalization



		#region public properties

		public string StringFormat { get; set; }
		public string PropertyName { get; set; }
		public string PropertyName1 { get; set; }
		public IValueConverter PropertyValueConverter { get; set; }
		public IValueConverter Property1ValueConverter { get; set; }
		public object DefaultValue { get; set; }

		#endregion public properties



		#region interface StyleSelector

		public override Style SelectStyle(object item, DependencyObject container)
		{
			string resourceKey = StringFormat;
			if (String.IsNullOrEmpty(resourceKey))
			{
				resourceKey = "{0}{1}";
			}
			// With no StringFormat the two values are simply joined: values "Row" and "Even" give
			// the key "RowEven".
			resourceKey = String.Format(resourceKey, GetValue(item, PropertyName, PropertyValueConverter), GetValue(item, PropertyName1, Property1ValueConverter));

			// container is passed as the container argument, not as source, so the key is looked
			// up through Application.Current and container only reaches a StyleSelector found
			// there; a missing key returns null.
			Style result = SiCStyleManager.TryFindStyle(resourceKey, item, container: container);
			if (SiCLogger.IsDevelopmentLoggingEnabled && result == null)
			{
				SiCDebugHelper.DebugWithSource(new SiCCallSiteInfo(), "SiCStyleResourceSelector", "Cannot find Resource '{0}'", resourceKey);
			}
			return result;
		}

		private object GetValue(object item, string propertyName, IValueConverter converter)
		{
			// DefaultValue replaces a null lookup result; the converter receives the item as its
			// parameter and invariant culture.
			object value = SiCWpfTools.GetValue(item, propertyName) ?? DefaultValue;
			return (converter == null ? value : converter.Convert(value, typeof(string), item, CultureInfo.InvariantCulture));
		}

		#endregion interface StyleSelector
	}
}
