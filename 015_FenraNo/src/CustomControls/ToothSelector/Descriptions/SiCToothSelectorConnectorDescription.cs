using FenraNo.CustomControls.ToothSelector.Model;
using System;

namespace FenraNo.CustomControls.ToothSelector.Descriptions
{
   /// <summary>
   /// Description of a connector
   /// </summary>
   public class SiCToothSelectorConnectorDescription : SiCToothSelectorDescriptionBase
   {
      #region "public properties"

      /// <summary>
      /// Start tooth for a connector
      /// </summary>
      public int Start { get; set; }

      /// <summary>
      /// Stop tooth for a connector
      /// </summary>
      public int Stop { get; set; }

      /// <summary>
      /// Mode of the connector
      /// </summary>
      public SiEToothSelectorConnectorMode ConnectorMode { get; set; }

      #endregion

      #region "override members"

      /// <summary>
      /// Override of the tostring method
      /// </summary>
      /// <returns>string e</returns>
      public override string ToString()
      {
         return String.Format("[ {3}{4}[ SiCToothSelectorConnectorDescription: Start: {0}, Stop: {1}, ConnectorMode: {2} ] ]",
                              Start,
                              Stop,
                              ConnectorMode,
                              base.ToString(),
                              Environment.NewLine);
      }
      #endregion

      public override int SortPriority
      {
         get
         {
            return 9;
         }
      }
   }
}
