using FenraNo.Base;
using FenraNo.Data;

namespace FenraNo.SelectionList
{
   /// <summary>
   /// Interface description of a selection list item.
   /// </summary>
   public interface SiISelectionListItem : SiIChildObject, SiIItemObject, SiISelectable
   {
      /// <summary>
      /// Updates the item with the given information.
      /// </summary>
      /// <param name="info">The item information.</param>
      void Update(object info);
   }
}
