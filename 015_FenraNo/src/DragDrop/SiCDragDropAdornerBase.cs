using System.Windows.Controls;

namespace FenraNo.DragDrop
{
    /// <summary>
    /// Base of the previews SiCDragDropHelper moves with the mouse on the adorner layer while an item is dragged.
    /// </summary>
    public class SiCDragDropAdornerBase : UserControl
    {
        public SiCDragDropAdornerBase()
        {
            IsHitTestVisible = false;
        }
    }
}
