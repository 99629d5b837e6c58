using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using WPFLocalizeExtension.Providers;

namespace FenraNo.Manager.WPFLocalizeExtension.Providers
{
    /// <summary>
    /// Localization provider reading the values from the resource dictionaries of the resource assemblies:
    /// "assembly:dictionary:key" is looked up in /assembly;component/dictionary.{culture}.xaml, then in the
    /// two-letter language variant, then in the neutral dictionary.xaml.
    /// </summary>
    public class RdLocalizationProvider : ILocalizationProvider
    {
        private readonly Dictionary<string, ResourceDictionary> _dictionaries = new Dictionary<string, ResourceDictionary>();

        public static RdLocalizationProvider Instance { get; } = new RdLocalizationProvider();

        /// <summary>
        /// The cultures a dictionary was found for (the invariant culture stands for the neutral ones).
        /// </summary>
        public ObservableCollection<CultureInfo> AvailableCultures { get; } = new ObservableCollection<CultureInfo>();

        public object GetLocalizedObject(string key, DependencyObject target, CultureInfo culture)
        {
            var parts = key.Split(':');
            if (parts.Length != 3)
                return null;
            culture = culture ?? CultureInfo.InvariantCulture;
            foreach (var c in new[] { culture, culture.Parent, CultureInfo.InvariantCulture })
            {
                var dictionary = GetDictionary(parts[0], parts[1], c);
                if (dictionary != null && dictionary.Contains(parts[2]))
                    return dictionary[parts[2]];
            }
            return null;
        }

        private ResourceDictionary GetDictionary(string assembly, string dictionary, CultureInfo culture)
        {
            var name = string.IsNullOrEmpty(culture.Name) ? dictionary : dictionary + "." + culture.Name;
            var uri = $"/{assembly};component/{name}.xaml";
            ResourceDictionary result;
            if (_dictionaries.TryGetValue(uri, out result))
                return result;
            try
            {
                result = Application.LoadComponent(new Uri(uri, UriKind.Relative)) as ResourceDictionary;
            }
            catch (Exception)
            {
                result = null;
            }
            _dictionaries[uri] = result;
            if (result != null && !AvailableCultures.Contains(culture))
                AvailableCultures.Add(culture);
            return result;
        }
    }
}
