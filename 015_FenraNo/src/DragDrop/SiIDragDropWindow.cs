using System.Windows;
using System.Windows.Controls;

namespace FenraNo.DragDrop
{
   /// <summary>
   /// Interface descriptor of a drag and drop operation window element.
   /// </summary>
   public interface SiIDragDropWindow
   {
      Canvas AdornerLayer { get; }
   }
}
