/*
 * ResourceDictionary that loads a culture-specific variant of its Source. It inserts the current
 * UI culture into the path and falls back to the two-letter language and then to the plain path.
 * Setting Source or Delimiter reloads the dictionary, except during XAML initialization. There the
 * load is deferred to EndInit, so that both properties are applied before a single load.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Markup;

namespace FenraNo.Markup
{
    public class SiCLangResourceDictionary : ResourceDictionary, ISupportInitialize
    {
        #region Source
        Uri _source;
        /// <summary>
        /// Hides the base Source: this field keeps the requested path, while base.Source receives
        /// the resolved one.
        /// </summary>
        public new Uri Source
        {
            get { return _source; }
            set
            {
                if (_source == value)
                {
                    return;
                }
                _source = value;
                LoadResources(value, _delimiter);
            }
        }
        #endregion

        #region Delimiter
        /// <summary>
        /// The separator placed before the culture name; "/" instead puts the culture in a
        /// subfolder.
        /// </summary>
        string _delimiter = ".";
        [DefaultValue(".")]
        public string Delimiter
        {
            get { return _delimiter; }
            set
            {
                if (_delimiter == value)
                {
                    return;
                }
                _delimiter = value;
                LoadResources(_source, value);
            }
        }
        #endregion

        /// <summary>
        /// With ".", "Lang/Strings.xaml" becomes the pattern "Lang/Strings.{0}.xaml", and for de-DE
        /// it tries "Lang/Strings.de-DE.xaml", then "Lang/Strings.de.xaml", then the original. With
        /// "/", the pattern is "Lang/{0}/Strings.xaml".
        /// </summary>
        void LoadResources(Uri uri, string delimiter)
        {
            if (_inInit)
            {
                return;
            }
            if (uri == null)
            {
                // A null Source empties the dictionary.
                Clear();
                return;
            }

            var originalUri = uri.ToString();
            if (_delimiter == "/")
            {
                originalUri = Path.GetDirectoryName(originalUri) + "/{0}/" + Path.GetFileName(originalUri);
            }
            else
            {
                originalUri = originalUri.Substring(0, originalUri.Length - Path.GetExtension(originalUri).Length) + delimiter + "{0}" + Path.GetExtension(originalUri);
            }
            var culture = CultureInfo.CurrentUICulture;
            var uriKind = uri.IsAbsoluteUri ? UriKind.Absolute : UriKind.Relative;
            // Setting base.Source loads the dictionary and throws when the resource cannot be
            // loaded; the catch moves on to the next candidate.
            try
            {
                base.Source = new Uri(string.Format(originalUri, culture.Name), uriKind);
                return;
            }
            catch { }
            // Skips the second attempt when the culture name has no region part, since it would
            // repeat the first.
            if (culture.Name.Length > 2)
            {
                try
                {
                    base.Source = new Uri(string.Format(originalUri, culture.TwoLetterISOLanguageName), uriKind);
                    return;
                }
                catch { }
            }
            base.Source = uri;
        }

        /// <summary>
        /// Set between BeginInit and EndInit to hold back loads triggered by property setters.
        /// </summary>
        bool _inInit;

        void ISupportInitialize.BeginInit()
        {
            _inInit = true;
            BeginInit();
        }

        void ISupportInitialize.EndInit()
        {
            // The deferred load runs before the base EndInit, and the finally still completes
            // initialization if the last fallback load throws.
            try
            {
                _inInit = false;
                LoadResources(_source, _delimiter);
            }
            finally
            {
                EndInit();
            }
        }
    }
}
