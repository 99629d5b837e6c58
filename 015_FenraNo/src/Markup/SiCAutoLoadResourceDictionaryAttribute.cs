/*
 * Marks an assembly with a resource dictionary URI, once per dictionary since multiple attributes
 * are allowed; both constructors reject null.
 */
using System;

namespace FenraNo.Markup
{

	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true, Inherited = false)]
	public class SiCAutoLoadResourceDictionaryAttribute : Attribute
	{
		public Uri Source { get; private set; }

		public SiCAutoLoadResourceDictionaryAttribute(Uri resourceUri)
		{
			if (resourceUri == null)
				throw new ArgumentNullException("resourceUri");

			Source = resourceUri;
		}

		public SiCAutoLoadResourceDictionaryAttribute(String resourceUri)
		{
			if (resourceUri == null)
				throw new ArgumentNullException("resourceUri");

			// RelativeOrAbsolute lets the string be either a relative path or an absolute URI.
			Source = new Uri(resourceUri, UriKind.RelativeOrAbsolute);
		}
	}

}
