using System.Windows.Media;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// An action shown as a toggle button column.
    /// </summary>
    public interface SiIDataGridActionToggleButton : SiIDataGridAction
    {
        Geometry CheckedContentGeometry { get; }

        bool IsChecked { get; set; }
    }
}
