namespace FenraNo.StepMenu
{
   /// <summary>
   /// Describes the different confirm types of a step item. 
   /// </summary>
   public enum SiEConfirmType
   {
      /// <summary>
      /// No confirm control.
      /// </summary>
      None,

      /// <summary>
      /// An item based ok/cancel box.
      /// </summary>
      OkCancel,
      
      /// <summary>
      /// A common scan barcode control.
      /// </summary>
      Scan
   }
}
