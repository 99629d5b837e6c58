namespace FenraNo.CustomControls
{
    public enum SiEResizeThumbLocation
    {
        Top,
        TopLeft,
        TopRight,
        Left,
        Right,
        Bottom,
        BottomLeft,
        BottomRight
    }
}
