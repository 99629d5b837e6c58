namespace FenraNo.CustomControls.ToothSelector.Model
{
   using System.Collections.Generic;

   public class SiCToothSelectorContextMenuCommandInfo
   {
      /// <summary>
      /// The context menu command.
      /// </summary>
      public SiEToothSelectorContextMenuCommand ContextMenuCommand { get; set; }

      /// <summary>
      /// The displayed text of the item.
      /// </summary>
      public string Text { get; set; }

      /// <summary>
      /// Determines whether the item is visible or not.
      /// </summary>
      public bool IsVisible { get; set; }

      /// <summary>
      /// Determines whether the item is enabled or not.
      /// </summary>
      public bool IsEnabled { get; set; }

	  public bool IsLeftCommand { get; set; }

	  /// <summary>
	  /// The tooth numbers affected by the command.
	  /// </summary>
	  public List<uint> AffectedToothNumbers { get; set; }
   }
}
