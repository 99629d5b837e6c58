namespace FenraNo.CustomControls
{
    /// <summary>
    /// An item whose sub-items can be selected.
    /// </summary>
    public interface SiISelectableSubItems
    {
        bool IsAnySubItemSelected { get; }
    }
}
