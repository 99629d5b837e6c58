namespace FenraNo.CustomControls
{
    public enum SiEHorizontalResizeModes
    {
        None,
        Left,
        Right,
        Both
    }
}
