namespace FenraNo
{
    /// <summary>
    /// Look of the controls.
    /// </summary>
    public enum EControlStyle
    {
        Default,
        Fluent,
        Condensed
    }
}
