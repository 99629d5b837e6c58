namespace FenraNo
{
    /// <summary>
    /// How an edge region of SiCExtensionPanel follows the shift of the panel.
    /// </summary>
    public enum SiEDockAlignment
    {
        Fixed,
        Moveable,
        MoveableOnBoundedExtension
    }
}
