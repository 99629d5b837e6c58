namespace FenraNo.CustomControls
{
    public enum SiEDiagonalResizeModes
    {
        None,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
        All
    }
}
