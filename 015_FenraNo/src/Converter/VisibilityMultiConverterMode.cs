namespace FenraNo.Converter
{
    /// <summary>
    /// Combination of several bool or visibility values.
    /// </summary>
    public enum VisibilityMultiConverterMode
    {
        BoolToVisibilityAND,
        BoolToVisibilityOR,
        BoolToVisibilityNAND,
        BoolToVisibilityNOR,
        BoolToVisibilityXOR,
        BoolToVisibilityXNOR,
        BoolToVisibilityANDOR,
        VisibilityToBoolAND,
        VisibilityToBoolOR,
        VisibilityToBoolNAND,
        VisibilityToBoolNOR,
        VisibilityToBoolXOR,
        VisibilityToBoolXNOR
    }
}
