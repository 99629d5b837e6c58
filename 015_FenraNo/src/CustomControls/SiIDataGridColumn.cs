namespace FenraNo.CustomControls
{
    /// <summary>
    /// Marks the columns of a SiCDataGrid.
    /// </summary>
    public interface SiIDataGridColumn
    {
    }
}
