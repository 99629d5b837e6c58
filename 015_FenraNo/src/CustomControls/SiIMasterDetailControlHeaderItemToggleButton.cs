namespace FenraNo.CustomControls
{
    /// <summary>
    /// A header item shown as a toggle button.
    /// </summary>
    public interface SiIMasterDetailControlHeaderItemToggleButton : SiIMasterDetailControlHeaderItem
    {
    }
}
