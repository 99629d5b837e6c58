/*
 * Tooltip layer row that adds, beside the two base columns, a value and a title string each for
 * current layer, design mode and restoration type.
 */
namespace FenraNo.CustomControls.ToothSelector.ToolTips.Informations
{
   public class SiCToothSelectorToolTipLayerItemInformation : SiCToothSelectorToolTipInformationBase
   {
      public string CurrentLayer { get; set; }

      public string CurrentLayerTitle { get; set; }

      public string DesignMode { get; set; }

      public string DesignModeTitle { get; set; }

      public string RestorationType { get; set; }

      public string RestorationTypeTitle { get; set; }
   }
}
