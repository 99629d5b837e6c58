namespace FenraNo.CustomControls
{
    /// <summary>
    /// View model of a SiCMasterDetailEditor.
    /// </summary>
    public interface SiIMasterDetailEditor
    {
    }
}
