using FenraNo.CustomControls.ToothSelector.Model;
namespace FenraNo.CustomControls.ToothSelector.Descriptions
{   
   /// <summary>
   /// Abstract base which holds the description and properties of the tooth selector element with the lowest level.
   /// </summary>
   public abstract class SiCToothSelectorDescriptionBase
   {
      #region "public properties"

      /// <summary>
      /// The check sum of the restoration Id.
      /// </summary>
      public string RestorationId { get; set; }

      /// <summary>
      /// The Element can switch between the four states visible, disabled, Hidden and Collapsed.
      /// With this property the element can switch between visible and disabled and hidden or collapsed.
      /// </summary>
      public bool IsEnabled { get; set; }

      /// <summary>
      /// Describes the selection state of the element.
      /// </summary>
      public SiEToothSelectionState ToothSelectionState { get; set; }

      #endregion

      #region "members"

      /// <summary>
      /// Override of the tostring method
      /// </summary>
      /// <returns>string e</returns>
      public override string ToString()
      {
         return string.Format("[ SiCToothSelectorDescriptionBase: RestorationId: {0}, IsEnabled: {1} ]",
                              RestorationId,
                              IsEnabled);
      }

      public abstract int SortPriority { get; }

      #endregion
   }
}
