namespace FenraNo.Converter
{
    /// <summary>
    /// Direction of the bool/visibility conversion.
    /// </summary>
    public enum VisibilityConverterMode
    {
        BoolToVisibility,
        BoolToVisibilityInverter,
        VisibilityToBool,
        VisibilityToBoolInverter
    }
}
