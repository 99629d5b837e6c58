using System;
using System.Windows;

namespace FenraNo.DragDrop
{
   /// <summary>
   /// Interface descriptor of a drag and drop proxy element.
   /// </summary>
   public interface SiIDragDropProxy : SiIDragDropTarget
   {
      /// <summary>
      /// Event which transfer the dropped data.
      /// </summary>
      event EventHandler<SiCDragDropEventArgs> ProxyItemDropped;

      /// <summary>
      /// Returns the window which is source of drag operation over proxy item.
      /// </summary>
      Window OperationWindow { get; }
   }
}
