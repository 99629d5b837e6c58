namespace FenraNo.Converter
{
    /// <summary>
    /// Which side of a thickness a side takes (Zero: none).
    /// </summary>
    public enum SiEThicknessValue
    {
        Zero,
        Left,
        Top,
        Right,
        Bottom
    }
}
