using System;
using System.Collections.Generic;
using System.Linq;

namespace FenraNo.CustomControls.ToothSelector.Model
{
   /// <summary>
   /// Holds the model of the tooth selector (the representations that the tooth, smarty and jaw controls bind to) and turns
   /// the controls' clicks and mouse-overs into events for the host.
   /// </summary>
   public class SiCToothSelectorController
   {
      #region "nested types"

      /// <summary>
      /// A restoration element with its tooth, as sorted by <see cref="Comparer.SiCBridgeSorter"/>.
      /// </summary>
      public class SiCRestorationElementInfo
      {
         public int ToothNumber { get; set; }

         public string RestorationElementID { get; set; }

         public bool IsConnector { get; set; }

         public int SortPriority { get; set; }
      }

      #endregion

      #region "members"

      private static readonly Lazy<SiCToothSelectorController> _instance = new Lazy<SiCToothSelectorController>(() => new SiCToothSelectorController());

      #endregion

      #region "construction"

      private SiCToothSelectorController()
      {
         Tooths = (SiCCloneableDictionary<int, SiCToothRepresentation>)SiCToothSelectorInitializer.Tooths.Clone();
         Smarties = (SiCCloneableDictionary<int, SiCSmartyRepresentation>)SiCToothSelectorInitializer.Smarties.Clone();
         Jaws = (SiCCloneableDictionary<SiEVirtualToothNumber, SiCJawRepresentation>)SiCToothSelectorInitializer.Jaws.Clone();
      }

      #endregion

      #region "events"

      /// <summary>
      /// A tooth or smarty was clicked.
      /// </summary>
      public event EventHandler<SiCToothSelectorClickEventArgs> ElementClicked;

      /// <summary>
      /// A jaw was clicked; <see cref="SiCToothSelectorClickEventArgs.ToothNumber"/> holds the <see cref="SiEVirtualToothNumber"/>.
      /// </summary>
      public event EventHandler<SiCToothSelectorClickEventArgs> JawClicked;

      /// <summary>
      /// An entry of a tooth's context menu was clicked.
      /// </summary>
      public event EventHandler<SiCToothSelectorClickEventArgs> ContextMenuCommandClicked;

      /// <summary>
      /// The mouse entered or left a tooth.
      /// </summary>
      public event EventHandler<SiCToothSelectorMouseOverEventArgs> ElementMouseOver;

      #endregion

      #region "properties"

      public static SiCToothSelectorController Instance => _instance.Value;

      /// <summary>
      /// The tooth numbering in use.
      /// </summary>
      public static SiEOdontogramType ToothFormType { get; set; } = SiEOdontogramType.eOT_International;

      public static SiEToothSelectorDisplayMode ToothSelectorDisplayMode { get; set; } = SiEToothSelectorDisplayMode.CERECMode;

      /// <summary>
      /// The teeth by FDI number.
      /// </summary>
      public IDictionary<int, SiCToothRepresentation> Tooths { get; }

      /// <summary>
      /// The smarties by FDI number, or by the two numbers of the neighbouring teeth (e.g. 1817).
      /// </summary>
      public IDictionary<int, SiCSmartyRepresentation> Smarties { get; }

      public IDictionary<SiEVirtualToothNumber, SiCJawRepresentation> Jaws { get; }

      /// <summary>
      /// The restoration that a tooth under the mouse previews.
      /// </summary>
      public SiEToothRestorationType ActiveRestorationType { get; set; }

      /// <summary>
      /// The smarty type that a smarty under the mouse previews.
      /// </summary>
      public SiEToothOverlaySmartyType ActiveSmartyType { get; set; }

      public bool ContextMenusEnabled { get; set; } = true;

      #endregion

      #region "methods"

      /// <summary>
      /// Inlays are made for premolars and molars (positions 4 to 8).
      /// </summary>
      public bool IsInlayPossibleTooth(SiCToothRepresentation tooth)
      {
         return GetNumber(Tooths, tooth) % 10 >= 4;
      }

      /// <summary>
      /// Veneers are made for incisors and canines (positions 1 to 3).
      /// </summary>
      public bool IsVeneerPossibleTooth(SiCToothRepresentation tooth)
      {
         int position = GetNumber(Tooths, tooth) % 10;
         return position >= 1 && position <= 3;
      }

      public void NotifyElementClicked(SiCToothSelectorElementRepresentationBase element, bool isLeft)
      {
         ElementClicked?.Invoke(this, CreateClickEventArgs(element, isLeft));
      }

      public void NotifyElementMouseOver(SiCToothRepresentation tooth)
      {
         ElementMouseOver?.Invoke(this, new SiCToothSelectorMouseOverEventArgs { ToothNumber = GetNumber(Tooths, tooth), IsMouseOver = tooth.IsMouseOver });
      }

      /// <param name="jaw">The <see cref="SiEVirtualToothNumber"/> of the jaw.</param>
      /// <param name="isLeft">Clicked with the left button.</param>
      /// <param name="fromSelector">Clicked on a jaw selector rather than a jaw button.</param>
      public void NotifyJawClicked(int jaw, bool isLeft, bool fromSelector)
      {
         Jaws.TryGetValue((SiEVirtualToothNumber)jaw, out SiCJawRepresentation representation);
         JawClicked?.Invoke(this, new SiCToothSelectorClickEventArgs { ToothNumber = jaw, IsLeftButton = isLeft, RestorationElementId = representation?.RestorationElementId });
      }

      public void NotifyContextMenuCommandClicked(SiCToothSelectorElementRepresentationBase element, string commandName)
      {
         SiCToothSelectorClickEventArgs args = CreateClickEventArgs(element, true);
         args.ContextMenuCommandName = commandName;
         ContextMenuCommandClicked?.Invoke(this, args);
      }

      private SiCToothSelectorClickEventArgs CreateClickEventArgs(SiCToothSelectorElementRepresentationBase element, bool isLeft)
      {
         var tooth = element as SiCToothRepresentation;
         return new SiCToothSelectorClickEventArgs
         {
            ToothNumber = tooth != null ? GetNumber(Tooths, tooth) : GetNumber(Smarties, element as SiCSmartyRepresentation),
            RestorationElementId = element?.RestorationElementId,
            IsLeftButton = isLeft,
            CanBiogenRef = tooth != null && tooth.CanBiogenRef,
            CanContralateralCopy = tooth != null && tooth.CanContralateralCopy
         };
      }

      private static int GetNumber<T>(IDictionary<int, T> elements, T element) where T : class
      {
         return elements.FirstOrDefault(pair => pair.Value == element).Key;
      }

      #endregion
   }
}
