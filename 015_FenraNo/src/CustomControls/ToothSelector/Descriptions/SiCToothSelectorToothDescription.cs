using System.Collections.Generic;
using FenraNo.CustomControls.ToothSelector.Model;
using FenraNo.CustomControls.ToothSelector.ToolTips.Informations;

namespace FenraNo.CustomControls.ToothSelector.Descriptions
{
   /// <summary>
   /// Description of a selectable tooth (no arch like in deriving class) 
   /// </summary>
   public class SiCToothSelectorToothDescription : SiCToothSelectorDescriptionBase
   {
      #region "public properties"

      /// <summary>
      /// Number of the tooth by fdi.
      /// </summary>
      public int Tooth { get; set; }

      /// <summary>
      /// the corresponding tooth restoration type 
      /// </summary>
      public SiEToothRestorationType ToothRestorationType { get; set; }

      /// <summary>
      /// Collection of tootlip information.
      /// </summary>
      public List<SiCToothSelectorToolTipInformationBase> ToolTipInformations { get; set; }

      /// <summary>
      /// Flags if the tooth has a layer with a restoration.
      /// </summary>
      public bool? HasLayerWithRestoration { get; set; }

      /// <summary>
      /// Collection of tootlip layer information.
      /// </summary>
      public List<SiCToothSelectorToolTipInformationBase> ToolTipLayerInformations{ get; set; }

      /// <summary>
      /// Identifies if a biogen reference is allowed for this tooth.
      /// </summary>
      public bool CanBiogenRef { get; set; }

      /// <summary>
      /// Identifies if a contralateral tooth copy is allowed for this tooth.
      /// </summary>
      public bool CanContralateralCopy { get; set; }

      /// <summary>
      /// Context menu information for special commands.
      /// </summary>
      public List<SiCToothSelectorContextMenuCommandInfo> ContextMenuCommandInfos { get; set; }

      #endregion

      #region "override members"

      /// <summary>
      /// Override of the tostring method
      /// </summary>
      /// <returns>string e</returns>
      public override string ToString()
      {
         return string.Format("[ {3}{4}[ SiCToothSelectorToothDescription: Tooth: {0}, RestorationType: {1}, ToothSelectionState: {2} ] ]",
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
            return 5;
         }
      }
   }
}
