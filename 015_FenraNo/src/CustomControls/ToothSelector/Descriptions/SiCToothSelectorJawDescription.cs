using System.Collections.Generic;
using FenraNo.CustomControls.ToothSelector.Model;
using FenraNo.CustomControls.ToothSelector.ToolTips.Informations;

namespace FenraNo.CustomControls.ToothSelector.Descriptions
{
   /// <summary>
   /// Description of a selectable jaw
   /// </summary>
   public class SiCToothSelectorJawDescription : SiCToothSelectorDescriptionBase
   {
      #region "public properties"

      /// <summary>
      /// Tooth number of the jaw. <defines>
      /// * 0 = full arch (upper and lower jaw) jaw
      /// * 1 = upper jaw
      /// * 2 = lower jaw
      /// </defines>
      /// </summary>
      public int Tooth { get; set; }

      /// <summary>
      /// Tooth restoration-type val-item of the corresponding crown or implant plan crown or toothrestorationelement?
      /// </summary>
      public SiEToothRestorationType ToothRestorationType { get; set; }

      /// <summary>
      /// Collection of tootlip information.
      /// </summary>
      public List<SiCToothSelectorToolTipInformationBase> ToolTipInformations { get; set; }

      #endregion

      #region "override members"

      /// <summary>
      /// Override of the tostring method
      /// </summary>
      /// <returns>string e</returns>
      public override string ToString()
      {
         return string.Format("[ {3}{4}[ SiCToothSelectorJawDescription: Tooth: {0}, RestorationType: {1}, ToothSelectionState: {2} ] ]",
                              Tooth,
                              ToothRestorationType,
                              ToothSelectionState,
                              base.ToString(),
                              System.Environment.NewLine);
      }
      #endregion

      public override int SortPriority
      {
         get
         {
            return 15;
         }
      }
   }
}
