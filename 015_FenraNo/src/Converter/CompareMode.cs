namespace FenraNo.Converter
{
    /// <summary>
    /// Comparison of value and parameter.
    /// </summary>
    public enum CompareMode
    {
        GreaterThan,
        GreaterThanEqual,
        LesserThan,
        LesserThanEqual,
        NotEqual
    }
}
