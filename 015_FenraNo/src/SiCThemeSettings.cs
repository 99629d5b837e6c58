namespace FenraNo
{
    /// <summary>
    /// Theme settings the controls read (replaces the obsolete SiCControlsStyleSelector).
    /// </summary>
    public static class SiCThemeSettings
    {
        /// <summary>
        /// Look of the controls.
        /// </summary>
        public static EControlStyle CurrentControlStyle { get; set; } = EControlStyle.Default;
    }
}
