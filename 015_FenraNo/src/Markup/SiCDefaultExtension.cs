/*
 * Wraps another markup extension and forwards its value, falling back to Default only when a
 * Default was set and the inner extension throws.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;

namespace FenraNo.Markup
{

	[DefaultProperty("Extension")]
	public class SiCDefaultExtension : MarkupExtension
	{
		[ConstructorArgument("extension")]
		public MarkupExtension Extension { get; set; }

		public object Default { get; set; }

		public SiCDefaultExtension(MarkupExtension extension)
		{
			Default = DependencyProperty.UnsetValue;
			Extension = extension;
		}

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			if (Extension == null)
				throw new NullReferenceException("Extensision-Property is not set");

			// UnsetValue is the no-fallback sentinel, so inner exceptions propagate unchanged.
			if (Default == DependencyProperty.UnsetValue)
				return Extension.ProvideValue(serviceProvider);

			try
			{
				return Extension.ProvideValue(serviceProvider);
			}
			catch (Exception)
			{ }

			// Reached only after the inner call threw; every exception type is swallowed.
			return Default;
		}
	}

}
