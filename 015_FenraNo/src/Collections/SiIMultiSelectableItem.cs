using System;
using System.Collections;

namespace FenraNo.Collections
{
    /// <summary>
    /// An item of a tree whose selection SiCMultiSelectionCoordinator handles (Ctrl/Shift-click).
    /// </summary>
    public interface SiIMultiSelectableItem
    {
        bool IsSelected { get; }

        /// <summary>
        /// Raised when the user clicks the item; a handler sets Handled when it did the selection.
        /// </summary>
        event EventHandler<SiCHandledEventArgs> SelectionRequested;

        IEnumerable GetSubItems();

        void HandleMultiSelectionStarted();

        void HandleMultiSelectionFinished();

        void SetMultiSelected(bool isSelected);
    }
}
