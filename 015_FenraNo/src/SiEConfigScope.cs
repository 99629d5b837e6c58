namespace FenraNo
{
    /// <summary>
    /// Where a configuration value is stored.
    /// </summary>
    public enum SiEConfigScope
    {
        User,
        System,
        App,
        Version,
        Installation
    }
}
