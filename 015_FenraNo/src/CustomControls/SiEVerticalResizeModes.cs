namespace FenraNo.CustomControls
{
    public enum SiEVerticalResizeModes
    {
        None,
        Top,
        Bottom,
        Both
    }
}
