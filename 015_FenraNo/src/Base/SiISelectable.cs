namespace FenraNo.Base
{
    /// <summary>
    /// An item that can be selected.
    /// </summary>
    public interface SiISelectable
    {
        /// <summary>
        /// Whether the item is selected.
        /// </summary>
        bool IsSelected { get; set; }
    }
}
