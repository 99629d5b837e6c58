// Stand-in for WPFLocalizeExtension (not served): the current culture and the default provider, as FenraNo's
// SiCLanguageManager uses them.
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading;
using WPFLocalizeExtension.Providers;

namespace WPFLocalizeExtension.Engine
{
    /// <summary>
    /// Holds the culture of the localized values and hands the look-ups to the default provider.
    /// </summary>
    public class LocalizeDictionary
    {
        private CultureInfo _culture = CultureInfo.CurrentUICulture;
        private ILocalizationProvider _defaultProvider;

        public static LocalizeDictionary Instance { get; } = new LocalizeDictionary();

        /// <summary>
        /// Raised after the culture changed (the LocExtension bindings refresh on it).
        /// </summary>
        internal event EventHandler CultureChanged;

        public bool IncludeInvariantCulture { get; set; } = true;

        public bool SetCurrentThreadCulture { get; set; } = true;

        /// <summary>
        /// The cultures of the default provider.
        /// </summary>
        public ObservableCollection<CultureInfo> MergedAvailableCultures { get; } = new ObservableCollection<CultureInfo>();

        public ILocalizationProvider DefaultProvider
        {
            get { return _defaultProvider; }
            set
            {
                _defaultProvider = value;
                MergedAvailableCultures.Clear();
                if (value != null)
                {
                    foreach (var culture in value.AvailableCultures)
                        MergedAvailableCultures.Add(culture);
                }
            }
        }

        public CultureInfo Culture
        {
            get { return _culture; }
            set
            {
                if (Equals(_culture, value))
                    return;
                _culture = value;
                if (SetCurrentThreadCulture)
                {
                    Thread.CurrentThread.CurrentCulture = value;
                    Thread.CurrentThread.CurrentUICulture = value;
                }
                CultureChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The value of the key in the dictionary of the assembly for the culture, or null.
        /// </summary>
        public object GetLocalizedObject(string assembly, string dictionary, string key, CultureInfo culture)
        {
            return DefaultProvider?.GetLocalizedObject($"{assembly}:{dictionary}:{key}", null, culture);
        }
    }
}
