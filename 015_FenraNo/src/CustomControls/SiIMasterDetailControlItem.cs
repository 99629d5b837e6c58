namespace FenraNo.CustomControls
{
    /// <summary>
    /// View model of one item in the list of a SiCMasterDetailControl.
    /// </summary>
    public interface SiIMasterDetailControlItem
    {
        bool IsEnabled { get; }
    }
}
