using FenraNo.CustomControls.ToothSelector.Model;

namespace FenraNo.CustomControls.ToothSelector.Descriptions
{
   using System;

   public class SiCToothSelectorMultiToothDescription : SiCToothSelectorDescriptionBase
   {
      #region "public properties"

      /// <summary>
      /// Start tooth number for a free end order
      /// </summary>
      public int Start { get; set; }

      /// <summary>
      /// Stop tooth number for a free end order
      /// </summary>
      public int Stop { get; set; }

      /// <summary>
      /// Mode of the bar
      /// </summary>
      public SiEToothSelectorBarMode BarMode { get; set; }

      /// <summary>
      /// Tooth restoration-type
      /// </summary>
      public SiEToothRestorationType ToothRestorationType { get; set; }
      
      #endregion

      #region "override members"

      /// <summary>
      /// Override of the tostring method
      /// </summary>
      /// <returns>string e</returns>
      public override string ToString()
      {
         return String.Format("[ {2}{3}[ SiCToothSelectorBarDescription: Start: {0}, Stop: {1}, BarMode: {6}, ToothRestorationType: {4}, ToothSelectionState{5} ] ]",
                              Start,
                              Stop,
                              base.ToString(),
                              Environment.NewLine,
                              ToothRestorationType,                              
                              ToothSelectionState,                              
                              BarMode);
      }
      #endregion

      public override int SortPriority
      {
         get
         {
            return 8;
         }
      }
   }
}
