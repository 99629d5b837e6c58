namespace FenraNo.DragDrop
{
   /// <summary>
   /// Interface description of a drag and drop target element.
   /// </summary>
   public interface SiIDragDropTarget
   {
      /// <summary>
      /// Check the given drag data could be dropped to the actual target (called on dragover).
      /// </summary>
      /// <param name="dragData">The drag data object.</param>
      /// <returns>"true" = drop is possible, "false" = cannot drop to this target.</returns>
      bool CanDrop(object dragData);

      /// <summary>
      /// Called if data can be dropped to the target (dragover).
      /// </summary>
      void OnDragEnter();

      /// <summary>
      /// Called if data cannot be dropped to the target (dragout / dragleave).
      /// </summary>
      void OnDragLeave();
   }
}
