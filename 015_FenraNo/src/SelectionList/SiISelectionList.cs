/*
 * Declares a list contract over items of type TItemData, which can be added, replaced and removed,
 * plus a caller-chosen list type, UI flags and read access to the selected item.
 */
using System;
using System.Collections;

namespace FenraNo.SelectionList
{
   /// <summary>
   /// Interface description of a selection list.
   /// </summary>
   public interface SiISelectionList<TItemData, TSelectionListType>
   {
      void AddItem(TItemData info);

      /// <summary>
      /// AddRange takes an untyped IList, so its element types are not checked at compile time.
      /// </summary>
      void AddRange(IList list);

      bool UpdateItem(TItemData info);

      bool RemoveItem(TItemData info);

      void ClearItems();

      TSelectionListType SelectionListType { get; set; }

      bool IsVisible { get; set; }

      bool IsEnabled { get; set; }

      bool ShowOnCrystalLayer();

      Type ContainerType { get; }

      object GetSelectedItem();
   }
}
