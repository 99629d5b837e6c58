namespace FenraNo
{
    /// <summary>
    /// Reads and writes configuration strings (implemented by the configuration manager of the product).
    /// </summary>
    public interface SiIConfigurationHelper
    {
        string GetConfigString(SiEConfigScope scope, SiEConfigSection section, string key, string defaultValue, bool useCache = true);

        void SetConfigString(SiEConfigScope scope, SiEConfigSection section, string key, string value);
    }
}
