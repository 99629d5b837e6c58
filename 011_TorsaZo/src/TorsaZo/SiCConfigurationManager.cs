using System;
using System.Linq;
using Microsoft.Win32;

namespace TorsaZo
{
    /// <summary>
    /// Class used to store the configuration in the registry
    /// </summary>
    public class SiCConfigurationManager
    {
        /// <summary>
        /// Types of configuration data
        /// </summary>
        public enum SiEConfigSection
        {
            RememberedAnswers,
        }

        private static SiCConfigurationManager instance = null;

        /// <summary>
        /// Singleton patern
        /// </summary>
        public static SiCConfigurationManager Instance
        {
            get
            {
                InitInstance();
                return instance;
            }
        }

        /// <summary>
        /// Init the members of the class.
        /// </summary>
        internal static void InitInstance()
        {
            if (instance == null)
            {
                instance = new SiCConfigurationManager();
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        private SiCConfigurationManager()
        {
        }

        /// <summary>
        /// Function used to obtain integer value from the registry
        /// </summary>
        /// <param name="section">Type of the configuration data</param>
        /// <param name="key">Configuration key</param>
        /// <param name="defaultValue">Value to be returned in case of error</param>
        /// <returns></returns>
        public int GetConfigInt(SiEConfigSection section, string key, int defaultValue)
        {
            return SiCRegistryHelper.GetConfigInt(section.ToString(), key, defaultValue);
        }

        /// <summary>
        /// Function used to store an integer value in the registry
        /// </summary>
        /// <param name="section">Type of the configuration data</param>
        /// <param name="key">Configuration key</param>
        /// <param name="value">Value to be put in the registry</param>
        public void SetConfigInt(SiEConfigSection section, string key, int value)
        {
            SiCRegistryHelper.SetConfigInt(section.ToString(), key, value);
        }

        /// <summary>
        /// Function used to obtain string value from the registry
        /// </summary>
        /// <param name="section">Type of the configuration data</param>
        /// <param name="key">Configuration key</param>
        /// <param name="defaultValue">Value to be returned in case of error</param>
        /// <returns></returns>
        public string GetConfigString(SiEConfigSection section, string key, string defaultValue)
        {
            return SiCRegistryHelper.GetConfigString(section.ToString(), key, defaultValue);
        }

        /// <summary>
        /// Function used to store string value in the registry
        /// </summary>
        /// <param name="section">Type of the configuration data</param>
        /// <param name="key">Configuration key</param>
        /// <param name="value">Value to be put in the registry</param>
        public void SetConfigString(SiEConfigSection section, string key, string value)
        {
            SiCRegistryHelper.SetConfigString(section.ToString(), key, value);
        }

        /// <summary>
        /// Clean the configuration section.
        /// </summary>
        /// <param name="section">Type of the configuration data</param>
        public void CleanConfigurationSection(SiEConfigSection section)
        {
            SiCRegistryHelper.DeleteConfigKey(section.ToString());
        }
    }
}
