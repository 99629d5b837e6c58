namespace FenraNo.CustomControls
{
    /// <summary>
    /// A corner of a rectangle.
    /// </summary>
    public enum SiECorner
    {
        TopLeft,
        TopRight,
        BottomRight,
        BottomLeft
    }
}
