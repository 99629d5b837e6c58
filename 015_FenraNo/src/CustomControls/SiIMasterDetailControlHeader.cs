namespace FenraNo.CustomControls
{
    /// <summary>
    /// View model of the header of a SiCMasterDetailControl.
    /// </summary>
    public interface SiIMasterDetailControlHeader
    {
    }
}
