using Microsoft.Win32;

namespace TorsaZo
{
    /// <summary>
    /// Keeps the configuration under HKEY_CURRENT_USER\Software\Evvovik\TorsaZo, one subkey a
    /// section.
    /// </summary>
    public static class SiCRegistryHelper
    {
        public static string basePath = @"Software\Evvovik\TorsaZo";

        public static int GetConfigInt(string section, string key, int defaultValue)
        {
            using (RegistryKey rkey = Registry.CurrentUser.OpenSubKey(basePath + "\\" + section))
            {
                object value = rkey?.GetValue(key, defaultValue);
                return (value is int) ? (int)value : defaultValue;
            }
        }

        public static void SetConfigInt(string section, string key, int value)
        {
            using (RegistryKey rkey = Registry.CurrentUser.CreateSubKey(basePath + "\\" + section))
            {
                rkey.SetValue(key, value, RegistryValueKind.DWord);
            }
        }

        public static string GetConfigString(string section, string key, string defaultValue)
        {
            using (RegistryKey rkey = Registry.CurrentUser.OpenSubKey(basePath + "\\" + section))
            {
                return (rkey?.GetValue(key, defaultValue) as string) ?? defaultValue;
            }
        }

        public static void SetConfigString(string section, string key, string value)
        {
            using (RegistryKey rkey = Registry.CurrentUser.CreateSubKey(basePath + "\\" + section))
            {
                rkey.SetValue(key, value, RegistryValueKind.String);
            }
        }

        /// <summary>
        /// Removes the section with all its values; a missing section is no error.
        /// </summary>
        public static void DeleteConfigKey(string section)
        {
            Registry.CurrentUser.DeleteSubKeyTree(basePath + "\\" + section, false);
        }
    }
}
