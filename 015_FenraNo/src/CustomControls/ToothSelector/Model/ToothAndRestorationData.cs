namespace FenraNo.CustomControls.ToothSelector.Model
{   
   /// <summary>
   /// Class to store ToothNumber and RestorationID for the ToothSelector
   /// </summary>
   public class ToothAndRestorationData
   {
      #region "properties"
      /// <summary>
      /// Attribute RestorationID to store a Tooth Restoration ID
      /// </summary>
      public string RestorationID { get; set; }
      /// <summary>
      /// Attribute ToothNumber to store a Tooth number
      /// </summary>
      public int ToothNumber { get; set; }
      #endregion
   }
}
