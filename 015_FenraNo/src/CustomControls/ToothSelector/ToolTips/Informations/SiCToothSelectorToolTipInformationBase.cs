/*
 * Base for tooltip rows, each holding two column strings that stay null until set.
 */
namespace FenraNo.CustomControls.ToothSelector.ToolTips.Informations
{
   public abstract class SiCToothSelectorToolTipInformationBase
   {
      public string FirstColumn { get; set; }

      public string SecondColumn { get; set; }
   }
}
