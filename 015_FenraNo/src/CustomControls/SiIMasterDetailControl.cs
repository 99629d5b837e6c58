namespace FenraNo.CustomControls
{
    /// <summary>
    /// View model of a SiCMasterDetailControl.
    /// </summary>
    public interface SiIMasterDetailControl
    {
    }
}
