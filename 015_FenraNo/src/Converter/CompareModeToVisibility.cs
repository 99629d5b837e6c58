namespace FenraNo.Converter
{
    /// <summary>
    /// Comparison of value and parameter that makes the target visible.
    /// </summary>
    public enum CompareModeToVisibility
    {
        GreaterThan,
        LesserThan
    }
}
