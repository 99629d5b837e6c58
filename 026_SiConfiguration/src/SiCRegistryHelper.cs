using System.Collections.Generic;
using Microsoft.Win32;

namespace SiConfiguration
{
    /// <summary>
    /// Reads and writes settings under Software\&lt;CompanyKey&gt;\&lt;ProductKey&gt;\&lt;path&gt;, or
    /// Software\&lt;CompanyKey&gt;\&lt;path&gt; for settings common to all products. Paths use '/'.
    /// </summary>
    public static class SiCRegistryHelper
    {
        public enum SiERegistryScope
        {
            System = 0,
            User = 1
        };

        public static string ProductKey { get; set; }
        public static string CompanyKey { get; set; }

        /// <summary>
        /// Values read with useCache, and every value written, by full key and name.
        /// </summary>
        private static readonly Dictionary<string, object> cache = new Dictionary<string, object>();

        public static int GetConfigInt(SiERegistryScope scope, string path, string key, int defaultValue, bool useCache = true, bool useCommonPath = false)
        {
            object value = GetValue(scope, path, key, useCache, useCommonPath);
            return (value is int) ? (int)value : defaultValue;
        }

        public static void SetConfigInt(SiERegistryScope scope, string path, string key, int value, bool useCommonPath = false)
        {
            string keyPath = GetKeyPath(path, useCommonPath);
            using (RegistryKey rkey = GetBaseKey(scope).CreateSubKey(keyPath))
            {
                rkey.SetValue(key, value, RegistryValueKind.DWord);
            }
            cache[$"{scope}\\{keyPath}\\{key}"] = value;
        }

        public static string GetConfigString(SiERegistryScope scope, string path, string key, string defaultValue, bool useCache = true)
        {
            return (GetValue(scope, path, key, useCache, false) as string) ?? defaultValue;
        }

        private static object GetValue(SiERegistryScope scope, string path, string key, bool useCache, bool useCommonPath)
        {
            string keyPath = GetKeyPath(path, useCommonPath);
            string cacheKey = $"{scope}\\{keyPath}\\{key}";
            object value;
            if (useCache && cache.TryGetValue(cacheKey, out value))
            {
                return value;
            }
            using (RegistryKey rkey = GetBaseKey(scope).OpenSubKey(keyPath))
            {
                value = rkey?.GetValue(key);
            }
            if (useCache && value != null)
            {
                cache[cacheKey] = value;
            }
            return value;
        }

        private static RegistryKey GetBaseKey(SiERegistryScope scope)
        {
            return (scope == SiERegistryScope.System) ? Registry.LocalMachine : Registry.CurrentUser;
        }

        private static string GetKeyPath(string path, bool useCommonPath)
        {
            return $"Software\\{CompanyKey}\\" + (useCommonPath ? string.Empty : ProductKey + "\\") + path.Replace('/', '\\').Trim('\\');
        }
    }
}
