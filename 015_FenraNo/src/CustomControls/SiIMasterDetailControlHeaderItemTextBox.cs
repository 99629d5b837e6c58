namespace FenraNo.CustomControls
{
    /// <summary>
    /// A header item shown as a text box.
    /// </summary>
    public interface SiIMasterDetailControlHeaderItemTextBox : SiIMasterDetailControlHeaderItem
    {
    }
}
