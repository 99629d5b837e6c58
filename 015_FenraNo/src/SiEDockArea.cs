namespace FenraNo
{
    /// <summary>
    /// Region of SiCExtensionPanel a child is placed in.
    /// </summary>
    public enum SiEDockArea
    {
        Center,
        Left,
        Top,
        Right,
        Bottom,
        Fill
    }
}
