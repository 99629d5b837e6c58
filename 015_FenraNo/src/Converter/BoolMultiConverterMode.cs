namespace FenraNo.Converter
{
    /// <summary>
    /// Logical combination of the bool values.
    /// </summary>
    public enum BoolMultiConverterMode
    {
        AND,
        OR,
        NAND,
        NOR,
        XOR,
        XNOR
    }
}
