namespace FenraNo.Converter
{
    /// <summary>
    /// Arithmetic operation of the math converters.
    /// </summary>
    public enum SiEMathOperator
    {
        Addition,
        Subtraction,
        Multiplication,
        Division
    }
}
