using System;

namespace FenraNo.CustomControls.ToothSelector.Descriptions
{
   /// <summary>
   /// Description of an attachment
   /// </summary>
   public class SiCToothSelectorAttachmentDescription : SiCToothSelectorDescriptionBase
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

      #endregion

      #region "override members"

      /// <summary>
      /// Override of the tostring method
      /// </summary>
      /// <returns>string e</returns>
      public override string ToString()
      {
         return String.Format("[ {2}{3}[ SiCToothSelectorAttachmentDescription: Start: {0}, Stop: {1} ] ]",
                              Start,
                              Stop,
                              base.ToString(),
                              Environment.NewLine);
      }


      #endregion

      public override int SortPriority
      {
         get
         {
            return 10;
         }
      }
   }
}
