using System.Collections;
using System.Windows;

namespace SiCommonGUI.Managers
{
    /// <summary>
    /// Brings the resource sets of the GUI and the product into the application resources, where
    /// the windows look their strings and resources up. A set merged later overrides the keys of
    /// an earlier one.
    /// </summary>
    public sealed class SiCAPIResourceManager
    {
        private static readonly SiCAPIResourceManager _instance = new SiCAPIResourceManager();

        public static SiCAPIResourceManager Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Merges the entries of resources into the application resources; clear empties them
        /// first, onlyStrings takes the string entries alone.
        /// </summary>
        public void Merge(ResourceDictionary resources, bool clear, bool onlyStrings)
        {
            ResourceDictionary target = Application.Current.Resources;
            if (clear)
            {
                target.Clear();
            }
            foreach (DictionaryEntry entry in resources)
            {
                if (!onlyStrings || entry.Value is string)
                {
                    target[entry.Key] = entry.Value;
                }
            }
        }
    }
}
