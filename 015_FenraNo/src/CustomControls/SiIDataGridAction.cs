using System.Windows.Input;
using System.Windows.Media;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// A view-model property that SiCDataGrid shows as an action column.
    /// </summary>
    public interface SiIDataGridAction
    {
        bool IsVisible { get; }

        ICommand Command { get; }

        string Description { get; }

        Geometry ContentGeometry { get; }

        bool HasAdditionalActionOnTheRight { get; }
    }
}
