namespace FenraNo.CustomControls
{
    /// <summary>
    /// A corner or a side of a rectangle.
    /// </summary>
    public enum SiECornerOrSide
    {
        Left,
        TopLeft,
        Top,
        TopRight,
        Right,
        BottomRight,
        Bottom,
        BottomLeft
    }
}
