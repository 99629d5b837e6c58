namespace FenraNo.CustomControls
{
    /// <summary>
    /// View model of one item in the header of a SiCMasterDetailControl.
    /// </summary>
    public interface SiIMasterDetailControlHeaderItem
    {
    }
}
