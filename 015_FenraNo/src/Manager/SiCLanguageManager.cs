/*
 * Wraps the WPFLocalizeExtension LocalizeDictionary so the application looks up strings across a
 * list of registered resource dictionaries and switches the UI culture in one place. Init sets the
 * dictionary options and makes RdLocalizationProvider the default provider, then assigns
 * CurrentCulture. AddResourceDictionary fills the static search list that TryRetrieveValue walks
 * in registration order, and TranslateString and BindDependencyProperty both build on that lookup.
 * Setting CurrentCulture updates both the thread culture and the dictionary culture, then notifies
 * CultureChanged subscribers. All state is static and shared by every caller.
 */
using FenraNo.Diagnostics;
using FenraNo.Helpers;
using FenraNo.Manager;
using FenraNo.Manager.WPFLocalizeExtension.Providers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using WPFLocalizeExtension.Engine;
using WPFLocalizeExtension.Extensions;

namespace FenraNo.Manager
{
    /// <summary>
    /// Carries the culture before and after a change; the CurrentCulture setter fills both
    /// properties before it switches the dictionary culture.
    /// </summary>
    public class CultureChangeEventArgs
    {
        public CultureInfo OldCultureInfo { get; set; }
        public CultureInfo NewCultureInfo { get; set; }
    }

    /// <summary>
    /// One registered lookup source: an assembly name and a resource dictionary name inside it,
    /// compared on both values to reject duplicates.
    /// </summary>
    internal class StringDictionary
    {
        public string Assembly { get; set; }
        public string Dictionary { get; set; }
    }

    /// <summary>
    /// Result of a lookup: the value plus the assembly and dictionary it came from; all three stay
    /// null when no registered dictionary held the key.
    /// </summary>
    public class StringDictionaryValue
    {
        public string Assembly { get; set; }
        public string Dictionary { get; set; }
        public string Value { get; set; }
    }

    public static class SiCLanguageManager
    {
        /// <summary>
        /// When true, a failed lookup throws KeyNotFoundException instead of only writing a trace
        /// message.
        /// </summary>
        public static bool CrashOnKeyNotFound { get; set; } = false;
        /// <summary>
        /// Ordered search list; earlier registrations win because TryRetrieveValue stops at the
        /// first dictionary with a non-blank value.
        /// </summary>
        private static readonly List<StringDictionary> SearchDictionaries = new List<StringDictionary>();

        public static event EventHandler<CultureChangeEventArgs> CultureChanged;

        /// <summary>
        /// Registers each assembly/dictionary pair once; a repeat call returns before the load
        /// attempt. If the assembly does not count as loaded, it tries Assembly.Load and ignores
        /// any failure, so the pair is still added and lookups against it fail later.
        /// </summary>
        public static void AddResourceDictionary(string assembly, string dictionary)
        {
            StringDictionary newDict = new StringDictionary { Assembly = assembly, Dictionary = dictionary };
            if (SearchDictionaries.Any(d => d.Assembly == newDict.Assembly && d.Dictionary == newDict.Dictionary))
            {
                return;
            }

            if (!IsCorrectAssemblyLoaded(newDict.Assembly))
            {
                try
                {
                    Assembly.Load(assembly);
                }
                catch (Exception) { }
            }

            SearchDictionaries.Add(newDict);
        }

        /// <summary>
        /// Returns a null or whitespace key unchanged without doing a lookup. Otherwise it returns
        /// the found value, or defaultValue when no dictionary had it; with CrashOnKeyNotFound set,
        /// the exception from TryRetrieveValue propagates instead.
        /// </summary>
        public static string TranslateString(string key, string defaultValue = "")
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                return key;
            }
            StringDictionaryValue str = TryRetrieveValue(key);
            return str.Value ?? defaultValue;
        }

        /// <summary>
        /// Asks LocalizeDictionary for the key in each registered dictionary under the current
        /// dictionary culture. A value that is not a string, or is blank, counts as missing, and an
        /// exception from one dictionary just moves the search on to the next.
        /// </summary>
        public static StringDictionaryValue TryRetrieveValue(string key)
        {
            StringDictionaryValue finalString = new StringDictionaryValue();

            try
            {
                foreach (StringDictionary dict in SearchDictionaries)
                {
                    try
                    {
                        string tmp = LocalizeDictionary.Instance.GetLocalizedObject(dict.Assembly, dict.Dictionary, key, LocalizeDictionary.Instance.Culture) as string;
                        if (!string.IsNullOrWhiteSpace(tmp))
                        {
                            //if current culture ky-KG we want the key to display
                            if (LocalizeDictionary.Instance.Culture.Name == "ky-KG")
                            {
                                tmp = key;
                            }
                            // Records where the value came from so BindDependencyProperty can
                            // build a binding path against that same dictionary.
                            finalString.Value = tmp;
                            finalString.Assembly = dict.Assembly;
                            finalString.Dictionary = dict.Dictionary;
                            break;
                        }
                    }
                    catch
                    {
                        continue;
                    }
                }
            }
            catch
            {
            }

            // Value is only assigned from a non-blank string, so null here means every dictionary
            // missed.
            if (finalString.Value != null)
            {
                return finalString;
            }

            // Error loging
            if (CrashOnKeyNotFound)
            {
                throw new KeyNotFoundException(key);
            }

            SiCLogger.Trace($"Failed to get the value for {key}");
            return finalString;
        }

        /// <summary>
        /// Counts the assembly as loaded when a loaded assembly of that name, compared ignoring
        /// case, has a file location, or else a code base file name that is a prefix of the
        /// requested name. With no match, both helpers receive null and return false.
        /// </summary>
        private static bool IsCorrectAssemblyLoaded(string name)
        {
            Assembly assembly = AppDomain.CurrentDomain.GetAssemblies()
                .SingleOrDefault(a => a.GetName().Name.Equals(name, StringComparison.OrdinalIgnoreCase));

            if (HasAssemblyLocation(assembly, name))
            {
                return true;
            }
            if (HasAssemblyCorrectDLL(assembly, name))
            {
                return true;
            }
            return false;
        }

        private static bool HasAssemblyLocation(Assembly assembly, string name)
        {
            if (!string.IsNullOrWhiteSpace(assembly?.Location))
            {
                return true;
            }
            return false;
        }

        private static bool HasAssemblyCorrectDLL(Assembly assembly, string name)
        {
            string assemblyFileName = assembly?.CodeBase?.Split('/')?.Last();
            if (GetFileNameWithoutExtension(assemblyFileName) != null && name.StartsWith(GetFileNameWithoutExtension(assemblyFileName)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Cuts from the last dot onward and returns null for null, blank or dot-free input.
        /// </summary>
        private static string GetFileNameWithoutExtension(string assemblyFileName)
        {
            if (!string.IsNullOrWhiteSpace(assemblyFileName) && assemblyFileName.Contains('.'))
            {
                return assemblyFileName.Substring(0, assemblyFileName.LastIndexOf('.'));
            }
            return null;
        }

        /// <summary>
        /// Returns false and leaves the property untouched when the key has no value. For the ky-KG
        /// culture the key text is set as a fixed value, so it does not follow later culture
        /// changes. Otherwise a LocExtension binding in "assembly:dictionary:key" form is attached,
        /// and its SetBinding result is returned.
        /// </summary>
        public static bool BindDependencyProperty(string key, DependencyObject baseElement, DependencyProperty property)
        {
            StringDictionaryValue dictionnaryValue = TryRetrieveValue(key);
            if (string.IsNullOrEmpty(dictionnaryValue.Value))
            {
                return false;
            }

            if (LocalizeDictionary.Instance.Culture.Name == "ky-KG")
            {
                baseElement.SetValue(property, key);
            }
            else
            {
                LocExtension myLoc = new LocExtension($"{dictionnaryValue.Assembly}:{dictionnaryValue.Dictionary}:{key}");
                return myLoc.SetBinding(baseElement, property);
            }

            return true;
        }

        /// <summary>
        /// Returns the dictionary's merged culture collection itself rather than a new list, so
        /// removing the invariant culture changes that shared collection.
        /// </summary>
        public static IEnumerable<CultureInfo> AvailabileCultures
        {
            get
            {
                ObservableCollection<CultureInfo> cultures;
                if (LocalizeDictionary.Instance.MergedAvailableCultures != null)
                {
                    // When fewer cultures are merged than the provider reports, clearing and
                    // reassigning DefaultProvider makes the dictionary take up the provider again
                    // before the list is read.
                    if (LocalizeDictionary.Instance.MergedAvailableCultures.Count < RdLocalizationProvider.Instance.AvailableCultures.Count)
                    {
                        LocalizeDictionary.Instance.DefaultProvider = null;
                        LocalizeDictionary.Instance.DefaultProvider = RdLocalizationProvider.Instance;
                    }
                    cultures = LocalizeDictionary.Instance.MergedAvailableCultures;
                }
                else
                {
                    // With no merged list yet, an empty collection is returned.
                    cultures = new ObservableCollection<CultureInfo>();
                }
                if (!LocalizeDictionary.Instance.IncludeInvariantCulture && cultures.Contains(CultureInfo.InvariantCulture))
                {
                    cultures.Remove(CultureInfo.InvariantCulture);
                }
                return cultures;
            }
        }

        /// <summary>
        /// The getter reads the dictionary culture, which can differ from
        /// CultureInfo.CurrentCulture because Init turns off SetCurrentThreadCulture.
        /// </summary>
        public static CultureInfo CurrentCulture
        {
            get => LocalizeDictionary.Instance.Culture;

            set
            {
                // The thread culture is synced first, even when the dictionary already has the
                // value, so a repeated set still corrects a thread culture that was changed
                // elsewhere.
                if (!Equals(CultureInfo.CurrentCulture, value))
                {
                    CultureInfo.CurrentCulture = value;
                }

                if (Equals(LocalizeDictionary.Instance.Culture, value))
                {
                    return;
                }

                // The old culture is captured before the assignment below overwrites it.
                CultureChangeEventArgs args = new CultureChangeEventArgs { NewCultureInfo = value, OldCultureInfo = LocalizeDictionary.Instance.Culture };
                LocalizeDictionary.Instance.Culture = value;
                if (CultureChanged == null)
                {
                    return;
                }

                // Each handler is invoked in turn with a null sender; an exception from one stops
                // the remaining handlers, with the new culture already applied.
                foreach (EventHandler<CultureChangeEventArgs> @delegate in CultureChanged.GetInvocationList())
                {
                    @delegate(null, args);
                }

            }
        }

        /// <summary>
        /// Initialize the SiCLanguageManager
        /// </summary>
        /// <param name="cultureInfo">Default CultureInfo for the language</param>
        public static void Init(string cultureInfo)
        {
            // Options and provider are set before the culture, so the first culture change already
            // uses RdLocalizationProvider.
            LocalizeDictionary.Instance.IncludeInvariantCulture = false;
            LocalizeDictionary.Instance.SetCurrentThreadCulture = false;
            LocalizeDictionary.Instance.DefaultProvider = RdLocalizationProvider.Instance;

            try
            {
                // An invalid culture name throws from the CultureInfo constructor; that is logged,
                // and the dictionary keeps its previous culture.
                CurrentCulture = new CultureInfo(cultureInfo);
            }
            catch
            {
                SiCLogger.Debug("Failed to initialize default culture. We'll use neutral resources for now");
            }
        }
    }
}
