namespace FenraNo
{
    /// <summary>
    /// Corner the items of SiCWrapPanel start from.
    /// </summary>
    public enum SiERectPosition
    {
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }
}
