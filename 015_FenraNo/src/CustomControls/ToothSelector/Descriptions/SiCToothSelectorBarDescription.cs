namespace FenraNo.CustomControls.ToothSelector.Descriptions
{
   using System;

   /// <summary>
   /// Description for a bar.
   /// </summary>
   public class SiCToothSelectorBarDescription : SiCToothSelectorDescriptionBase
   {
      #region "public properties"

      /// <summary>
      /// Start tooth number for a bar
      /// </summary>
      public int Start { get; set; }

      /// <summary>
      /// Stop tooth number for a bar
      /// </summary>
      public int Stop { get; set; }

      /// <summary>
      /// Mode of the bar
      /// </summary>
      public SiEToothSelectorBarMode BarMode { get; set; }

      #endregion

      #region "override members"

      /// <summary>
      /// Override of the tostring method
      /// </summary>
      /// <returns>string e</returns>
      public override string ToString()
      {
         const string barDescriptionString = "[ {3}{4}[ SiCToothSelectorBarDescription: Start: {0}, Stop: {1}, BarMode: {2} ] ]";

         return String.Format(barDescriptionString,
                              Start, 
                              Stop, 
                              BarMode, 
                              base.ToString(),
                              Environment.NewLine);
      }

      #endregion

      public override int SortPriority
      {
         get
         {
            return 11;
         }
      }
   }
}
