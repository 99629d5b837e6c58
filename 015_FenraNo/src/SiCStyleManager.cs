/*
 * Resolves a resource key against the current Application, a given Application or FrameworkElement
 * (which search their resource scopes), or a plain IDictionary. It then turns the found resource
 * into a Style, either directly or by asking a StyleSelector. Find* methods throw when nothing is
 * found; TryFind* return null for a missing resource.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections;
using System.Collections.Generic;



namespace FenraNo
{
	public class SiCStyleManager
	{
		private const string dataTemplateStoreName = "__SiCStyleManager_Style__";

		#region public methods

		/// <summary>
		/// Finds a <see cref="Style"/> through a resource key.
		/// </summary>
		/// <seealso cref="FindResource"/>
		public static Style FindStyle(object resourceKey, object item, object source = null, DependencyObject container = null)
		{
			// Throws when the key is missing or the resource yields no Style.
			return SelectStyleInternal(FindResource(resourceKey, source), resourceKey, item, container);
		}

		/// <summary>
		/// Tries to find a <see cref="Style"/> through a resource key.
		/// </summary>
		/// <seealso cref="FindResource"/>
		public static Style TryFindStyle(object resourceKey, object item, object source = null, DependencyObject container = null)
		{
			object resource = TryFindResource(resourceKey, source);
			// Only a missing resource gives null; a found resource that is neither Style nor
			// StyleSelector, or a selector returning null, still throws from SelectStyleInternal.
			return (resource == null ? null : SelectStyleInternal(resource, resourceKey, item, container));
		}

		/// <summary>
		/// Finds a resource through a resource key.
		/// </summary>
		public static object FindResource(object resourceKey, object source = null)
		{
			if (resourceKey == null)
			{
				throw new ArgumentNullException("resourceKey");
			}

			// With no source the lookup uses Application.Current.
			if (source == null || source is Application)
			{
				return ((Application)source ?? Application.Current).FindResource(resourceKey);
			}

			if (source is FrameworkElement)
			{
				return ((FrameworkElement)source).FindResource(resourceKey);
			}

			if (source is IDictionary)
			{
				// A null value, whether the key is missing or stored with null, throws here.
				object result = ((IDictionary)source)[resourceKey];
				if (result == null)
				{
					throw new KeyNotFoundException(String.Format("Cannot find Resource'{0}' in {1}", resourceKey, SiCWpfTools.GetName(source, true)));
				}
				return result;
			}
			throw new NotSupportedException(String.Format("Type {0} does not Supported Resources", resourceKey));
		}

		/// <summary>
		/// Tries to find a resource through a resource key.
		/// </summary>
		public static object TryFindResource(object resourceKey, object source = null)
		{
			if (resourceKey == null)
			{
				throw new ArgumentNullException("resourceKey");
			}

			if (source == null || source is Application)
			{
				return ((Application)source ?? Application.Current).TryFindResource(resourceKey);
			}

			if (source is FrameworkElement)
			{
				return ((FrameworkElement)source).TryFindResource(resourceKey);
			}

			if (source is IDictionary)
			{
				return ((IDictionary)source)[resourceKey];
			}
			// Unsupported source types give null here, where FindResource throws.
			return null;
		}
		#endregion public methods

		#region private helper methods

		/// <summary>
		/// Select <see cref="Style"/> through a selector or style
		/// </summary>
		/// <seealso cref="StyleSelector.SelectStyle"/>, <paramref name="key"/>, <paramref name="item"/>, <paramref name="container"/>
		internal static Style SelectStyleInternal(object resource, object key, object item, DependencyObject container)
		{
			// item and container only reach a selector, and the key only appears in error
			// messages.
			if (resource is Style)
			{
				return (Style)resource;
			}

			StyleSelector selector = resource as StyleSelector;
			if (selector != null)
			{
				Style result = selector.SelectStyle(item, container);
				if (result != null)
				{
					return result;
				}

				// A selector that returns null is an error, not a fallback.
				if (key != null)
				{
					throw new InvalidOperationException(String.Format("StyleSelector with resource key '{0}' cannot result a Style", key));
				}
				throw new InvalidOperationException("StyleSelector cannot result a Style");
			}

			// Any other resource type is rejected, with its type name in the message.
			if (key != null)
			{
				throw new System.InvalidCastException(String.Format("Cannot convert Resource '{0}' ({1}) to Style", key, resource.GetType().FullName));
			}
			throw new System.InvalidCastException(String.Format("Cannot convert Type {0} to Style", resource.GetType().FullName));
		}
		#endregion
	}
}
