namespace FenraNo.DragDrop
{
   /// <summary>
   /// Drop info flags for the drag and drop context.
   /// </summary>
   public enum SiEDropState
   {
      /// <summary>
      /// The dropped item could be connected to the drop target.
      /// </summary>
      CanDrop = 1,

      /// <summary>
      /// The dropped item could not be connected to the drop target.
      /// </summary>
      CannotDrop = 2
   }
}
