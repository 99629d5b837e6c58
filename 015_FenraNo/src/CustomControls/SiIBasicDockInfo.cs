namespace FenraNo.CustomControls
{
    /// <summary>
    /// Marks a window that can take part in docking.
    /// </summary>
    public interface SiIBasicDockInfo
    {
    }
}
