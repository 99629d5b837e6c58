// Stand-in for WPFLocalizeExtension (not served): the provider contract that LocalizeDictionary reads from.
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;

namespace WPFLocalizeExtension.Providers
{
    /// <summary>
    /// Source of localized values; the key has the form "assembly:dictionary:key".
    /// </summary>
    public interface ILocalizationProvider
    {
        object GetLocalizedObject(string key, DependencyObject target, CultureInfo culture);

        ObservableCollection<CultureInfo> AvailableCultures { get; }
    }
}
