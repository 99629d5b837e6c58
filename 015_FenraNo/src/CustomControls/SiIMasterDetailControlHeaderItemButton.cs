namespace FenraNo.CustomControls
{
    /// <summary>
    /// A header item shown as a button.
    /// </summary>
    public interface SiIMasterDetailControlHeaderItemButton : SiIMasterDetailControlHeaderItem
    {
    }
}
