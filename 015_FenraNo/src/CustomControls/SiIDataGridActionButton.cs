namespace FenraNo.CustomControls
{
    /// <summary>
    /// An action shown as a button column.
    /// </summary>
    public interface SiIDataGridActionButton : SiIDataGridAction
    {
    }
}
