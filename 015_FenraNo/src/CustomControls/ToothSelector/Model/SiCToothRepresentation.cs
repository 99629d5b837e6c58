/*
 * Holds the bindable state of one tooth: context menu, tooltip and layer rows, copy and reference
 * flags, selection state and restoration type. While the pointer is over the tooth or it is
 * group-highlighted, SelectionState reports MouseOver and ToothRestorationType previews the
 * controller's active restoration type, subject to the controller's veneer and inlay checks. Both
 * hover sources raise a change for all properties, so bindings reread these getters.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using FenraNo.CustomControls.ToothSelector.ToolTips.Informations;

namespace FenraNo.CustomControls.ToothSelector.Model
{
   /// <summary>
   /// Representation of a tooth selector tooth element.
   /// </summary>
   public class SiCToothRepresentation : SiCToothSelectorElementRepresentationBase
   {
      #region Member

      private ObservableCollection<SiCContextMenuItem> _contextMenuItems;

      private SiEToothSelectionState _selectionState = SiEToothSelectionState.Default;

      private SiEToothRestorationType _toothRestorationType = SiEToothRestorationType.Preparation;

      private List<SiCToothSelectorToolTipInformationBase> _toolTipInformations;

      private bool _hasLayerWithRestoration;

      private List<SiCToothSelectorToolTipInformationBase> _toolTipLayerInformations;

      private bool _canContralateralCopy;

      private bool _canBiogenRef;

      private bool _isGroupHighlighted;

      #endregion

      #region Public Properties

      /// <summary>
      /// The context menu of the element.
      /// </summary>
      public ObservableCollection<SiCContextMenuItem> ContextMenuItems
      {
         get
         {
            return _contextMenuItems;
         }
         set
         {
            _contextMenuItems = value;
            OnPropertyChanged(new PropertyChangedEventArgs("ContextMenuItems"));
         }
      }

      /// <summary>
      /// A plain auto-property that raises no change event; IsContextMenuEnabled is computed from
      /// it on each read.
      /// </summary>
      public List<SiCToothSelectorContextMenuCommandInfo> ContextMenuCommandInfos { get; set; }

      public List<SiCToothSelectorToolTipInformationBase> ToolTipInformations
      {
         get { return _toolTipInformations; }
         set
         {
            _toolTipInformations = value;
            OnPropertyChanged(new PropertyChangedEventArgs("ToolTipInformations"));
         }
      }

      public bool HasLayerWithRestoration
      {
         get
         {
            return _hasLayerWithRestoration;
         }
         set
         {
            // Raises on every assignment, even when the value does not change.
            _hasLayerWithRestoration = value;
            OnPropertyChanged(new PropertyChangedEventArgs("HasLayerWithRestoration"));
         }
      }

      public List<SiCToothSelectorToolTipInformationBase> ToolTipLayerInformations
      {
         get { return _toolTipLayerInformations; }
         set
         {
            _toolTipLayerInformations = value;
            OnPropertyChanged(new PropertyChangedEventArgs("ToolTipLayerInformations"));
         }
      }

      public SiEToothSelectionState SelectionState
      {
         get
         {
            // Group highlighting counts as hover here, so every tooth in a highlighted group shows
            // MouseOver while the stored state stays unchanged.
            if (IsMouseOver || IsGroupHighlighted)
            {
               return SiEToothSelectionState.MouseOver;
            }
            return _selectionState;
         }
         set
         {
            if (_selectionState == value)
            {
               return;
            }
            _selectionState = value;
            OnPropertyChanged(new PropertyChangedEventArgs("SelectionState"));
         }
      }

      public SiEToothRestorationType ToothRestorationType
      {
         get
         {
            var restoreType = _toothRestorationType;

            // No preview happens while the controller's active type is None; otherwise the
            // candidate must pass each check below before it replaces the stored type.
            if ((IsMouseOver || IsGroupHighlighted) && SiCToothSelectorController.Instance.ActiveRestorationType != SiEToothRestorationType.None)
            {
               var candidateRestoreType = SiCToothSelectorController.Instance.ActiveRestorationType;

               // Worked case: stored Preparation, hover on, active Veneer. If
               // IsVeneerPossibleTooth(this) is true the getter returns Veneer; if false it
               // returns Preparation. Inlay follows the same pattern with IsInlayPossibleTooth,
               // and any other active type passes both tests.
               if (candidateRestoreType != SiEToothRestorationType.Veneer || SiCToothSelectorController.Instance.IsVeneerPossibleTooth(this))
               {
                  if (candidateRestoreType != SiEToothRestorationType.Inlay || SiCToothSelectorController.Instance.IsInlayPossibleTooth(this))
                  {
                     // A tooth stored as ImplantPlanningUnused never shows a preview and always
                     // reports that type.
                     if (_toothRestorationType != SiEToothRestorationType.ImplantPlanningUnused)
                     {
                        restoreType = SiCToothSelectorController.Instance.ActiveRestorationType;
                     }
                  }
               }
            }
            return restoreType;
         }
         set
         {
            if (_toothRestorationType == value)
            {
               return;
            }
            // Stores the real type even while the getter shows a preview, so the preview
            // disappears once hover and group highlight end.
            _toothRestorationType = value;
            OnPropertyChanged(new PropertyChangedEventArgs("ToothRestorationType"));
         }
      }

      /// <summary>
      /// Identifies if a contralateral tooth copy is allowed for this tooth.
      /// </summary>
      public bool CanContralateralCopy
      {
         get
         {
            return _canContralateralCopy;
         }
         set
         {
            _canContralateralCopy = value;
            OnPropertyChanged(new PropertyChangedEventArgs("CanContralateralCopy"));
         }
      }

      /// <summary>
      /// Identifies if a biogen reference is allowed for this tooth.
      /// </summary>
      public bool CanBiogenRef
      {
         get
         {
            return _canBiogenRef;
         }
         set
         {
            _canBiogenRef = value;
            OnPropertyChanged(new PropertyChangedEventArgs("CanBiogenRef"));
         }
      }

      public bool IsGroupHighlighted
      {
         get
         {
            return _isGroupHighlighted;
         }
         set
         {
            _isGroupHighlighted = value;

            // An empty property name tells WPF bindings that all properties changed. This is
            // needed because SelectionState and ToothRestorationType both read this flag, and it
            // is raised even when the value is unchanged.
            OnPropertyChanged(new PropertyChangedEventArgs(""));
         }
      }

      /// <summary>
      /// Determines whether the context menu of the tooth is enabled or not.
      /// </summary>
      public bool IsContextMenuEnabled
      {
         get
         {
            var isEnabled = false;

            // A null list, or one with no visible command, leaves the menu disabled; the first
            // visible command ends the search.
            if (ContextMenuCommandInfos != null)
            {
               foreach (var info in ContextMenuCommandInfos)
               {
                  if (info.IsVisible == true)
                  {
                     isEnabled = true;
                     break;
                  }
               }
            }

            // Visible commands alone are not enough: the controller's global ContextMenusEnabled
            // switch must also be on.
            return isEnabled && SiCToothSelectorController.Instance.ContextMenusEnabled;
         }
      }

      #endregion
   }


}
