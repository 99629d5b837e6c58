/*
 * Coordinates Ctrl-click, Shift-click and Ctrl+A multi-selection across a tree of selectable
 * items. Construction walks the whole tree and subscribes to every item's SelectionRequested event
 * and to every observable list, so later additions and removals are tracked. A selection request
 * turns into a keyboard-dependent update, bracketed by start and finish notifications to all
 * items. Range selection works on a depth-first flattened copy of the tree, cached until any item
 * is added or removed. Stop unsubscribes using the list passed to the constructor.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Input;
using System.Collections;
using System.Windows.Controls;

namespace FenraNo.Collections
{
    /// <summary>
    /// Implements the logic to enable multi selection.
    /// </summary>
    public class SiCMultiSelectionCoordinator
    {
        /// <summary>
        /// Field to store the hierarchical items handled by this coordinator.
        /// </summary>
        private IEnumerable<SiIMultiSelectableItem> _items = null;

        /// <summary>
        /// Kept separately from _items because the non-generic constructor wraps the list in
        /// OfType, and that wrapper no longer exposes INotifyCollectionChanged for unsubscribing.
        /// </summary>
        private IEnumerable _originalItems = null;
        /// <summary>
        /// Field to store the item that is synchronized with the active item (the last item that was clicked on).
        /// </summary>
        private SiIMultiSelectableItem _activeItem;

        /// <summary>
        /// Field to cache the result of GetFlatItems().
        /// </summary>
        private IEnumerable<SiIMultiSelectableItem> _cachedFlatItems = null;

        /// <summary>
        /// Creates a new multi selection coordinator ...
        /// </summary>
        /// <param name="items">... for the passed hierarchical items.</param>
        public SiCMultiSelectionCoordinator(IEnumerable<SiIMultiSelectableItem> items)
        {
            if (items == null)
            {
                throw new ArgumentNullException(nameof(items));
            }

            _items = items;
            _originalItems = items;
            // Passing null as old items means only the subscription half runs, recursing into
            // every item's sub-items.
            HandleItemsChanged(null, items);
        }

        /// <summary>
        /// Creates a new multi selection coordinator ...
        /// </summary>
        /// <param name="items">... for the passed hierarchical items.</param>
        public SiCMultiSelectionCoordinator(IEnumerable items)
        {
            if (items == null)
            {
                throw new ArgumentNullException(nameof(items));
            }

            _items = items.OfType<SiIMultiSelectableItem>();
            _originalItems = items;
            // The raw list, not the OfType wrapper, is passed so that an observable collection is
            // still subscribed.
            HandleItemsChanged(null, items);
        }


        public void Stop()
        {
            // Mirrors the constructor: unsubscribes from the whole tree and the list itself,
            // leaving the coordinator inert.
            HandleItemsChanged(_originalItems, null);
        }
        /// <summary>
        /// Selects all items of a flat list of items IF the control key and the a key are hold down while calling this method.
        /// </summary>
        public void SelectAllItems()
        {
            var isControlKeyDown = IsControlKeyDown();
            var isAKeyDown = IsAKeyDown();

            if (isControlKeyDown && isAKeyDown)
            {
                if (this._items != null)
                {
                    StartMultiSelection();
                    // Only the top-level items are set, not their sub-items, although the start
                    // and finish calls reach the whole flattened tree.
                    foreach (var item in this._items)
                    {
                        item.SetMultiSelected(true);
                    }
                    FinishMultiSelection();
                }
            }
        }

        /// <summary>
        /// Gets all items handled by this coordinator.
        /// </summary>
        public IEnumerable<SiIMultiSelectableItem> GetAllItems()
        {
            return this._items;
        }

        /// <summary>
        /// Handles items that will no longer be hold by this coordinator and items which were added to this coordinator.
        /// </summary>
        /// <param name="oldItems">The list of removed items.</param>
        /// <param name="newItems">The list of added items.</param>
        private void HandleItemsChanged(IEnumerable oldItems, IEnumerable newItems)
        {
            // Removal runs first so that an item appearing in both lists ends up subscribed.
            HandleItemsRemoved(oldItems);
            HandleItemsAdded(newItems);
        }

        /// <summary>
        /// Handles changes of the items list.
        /// </summary>
        /// <param name="sender">Not used at the moment.</param>
        /// <param name="e">Event arguments that shows if any items were added or removed.</param>
        private void items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // For Replace both lists are present, so the new items are hooked before the old ones
            // are unhooked. For Reset both are null, so the flat cache is dropped and an anchor
            // that left the tree is cleared.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                _cachedFlatItems = null;
                if (_activeItem != null && !GetFlatItems().Contains(_activeItem))
                {
                    _activeItem = null;
                }
            }
            HandleItemsAdded(e.NewItems);
            HandleItemsRemoved(e.OldItems);
        }

        /// <summary>
        /// Handles items that were added. Subscribes to changes of the list and handles every added item.
        /// </summary>
        private void HandleItemsAdded(IEnumerable newItems)
        {
            if (newItems != null)
            {
                // Subscribe to changes of the items list
                var observable = newItems as INotifyCollectionChanged;
                // Handlers are attached to any observable sub-item list too, which is how nested
                // changes reach items_CollectionChanged.
                if (observable != null)
                    observable.CollectionChanged += items_CollectionChanged;

                foreach (var newItem in newItems.OfType<SiIMultiSelectableItem>())
                {
                    HandleItemAdded(newItem);
                }
            }
        }

        /// <summary>
        /// Handles items that were removed. Unsubscribes from changes of the list and handles every removed item.
        /// </summary>
        private void HandleItemsRemoved(IEnumerable oldItems)
        {
            if (oldItems != null)
            {
                // Unsubscribe to changes of the items list
                var observable = oldItems as INotifyCollectionChanged;
                if (observable != null)
                    observable.CollectionChanged -= items_CollectionChanged;

                foreach (var oldItem in oldItems.OfType<SiIMultiSelectableItem>())
                {
                    HandleItemRemoved(oldItem);
                }
            }
        }

        /// <summary>
        ///  Subscribes to all relevant events of the item and adds it to the sync-list.
        /// </summary>
        private void HandleItemAdded(SiIMultiSelectableItem addedItem)
        {
            _cachedFlatItems = null;
            if (addedItem != null)
            {
                // Each time an item is handled as added, another handler is attached, so adding
                // the same instance twice makes it raise duplicate requests.
                addedItem.SelectionRequested += item_SelectionRequested;

                // If the item has sub-items, handle them, too.
                var subItems = addedItem.GetSubItems();
                HandleItemsAdded(subItems);
            }
        }

        /// <summary>
        /// Unsubscribes and removes the item from the sync-list.
        /// </summary>
        private void HandleItemRemoved(SiIMultiSelectableItem removedItem)
        {
            _cachedFlatItems = null;
            if (removedItem != null)
            {
                removedItem.SelectionRequested -= item_SelectionRequested;

                // If the item has sub-items, handle them, too.
                var subItems = removedItem.GetSubItems();
                HandleItemsRemoved(subItems);

                // Clearing the anchor here makes the next selection request fall back to the first
                // selected item in flat order.
                if (Equals(removedItem, _activeItem))
                {
                    _activeItem = null;
                }
            }
        }

        /// <summary>
        /// Event handler for the clicked event of synchronized items: Determines whether the item is the active item and updates the sync-list.
        /// </summary>
        private void item_SelectionRequested(object sender, SiCHandledEventArgs e)
        {
            // The anchor is the previously clicked item, or if none, the first selected item in
            // flat order, which may also be null.
            var leastRecentlySelectedItem = _activeItem ??
                                              GetFlatItems().FirstOrDefault(item => item.IsSelected);
            // The clicked item becomes the anchor even when no modifier key is held, so a plain
            // click sets the start of the next Shift range.
            this._activeItem = sender as SiIMultiSelectableItem;

            if (UpdateMultiSelection(leastRecentlySelectedItem, _activeItem))
            {
                // Handled is only set when Ctrl or Shift is held, so the caller can tell the click
                // was consumed as a multi-selection gesture.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Updates the multi-selection and indicates whether the event was handled (ctrl or shift is down) or not .
        /// </summary>
        /// <returns>True, if the control or shift key are down, false otherwise.</returns>
        private bool UpdateMultiSelection(SiIMultiSelectableItem previousActiveItem, SiIMultiSelectableItem newActiveItem)
        {
            var isControlKeyDown = IsControlKeyDown();
            var isShiftKeyDown = IsShiftKeyDown();
            // Shift has priority: with Ctrl and Shift both held, the range branch runs and adds
            // the range to the existing selection without toggling.
            var isHandled = isControlKeyDown || isShiftKeyDown;

            if (isHandled)
            {
                StartMultiSelection();

                if (isShiftKeyDown)
                {
                    // The sequence is deferred and is evaluated twice below, once by Except and
                    // once by the loop that selects.
                    var itemsBetweenLastActiveAndFarthestItem = GetItemsBetween(previousActiveItem, newActiveItem);

                    if (!isControlKeyDown)
                    {
                        // If not just add some items (ctrl is pressed) clear all others
                        var deselectedItems = GetFlatItems().Where(item => item.IsSelected).Except(itemsBetweenLastActiveAndFarthestItem);
                        foreach (var item in deselectedItems)
                        {
                            item.SetMultiSelected(false);
                        }
                    }

                    foreach (var item in itemsBetweenLastActiveAndFarthestItem)
                    {
                        if (item != null &&
                            !item.IsSelected)  
                        {
                            item.SetMultiSelected(true);
                        }
                    }
                }
                else if (isControlKeyDown &&
                         newActiveItem != null)
                {
                    // Plain Ctrl-click toggles just the clicked item, leaving the rest of the
                    // selection untouched.
                    newActiveItem.SetMultiSelected(!newActiveItem.IsSelected);
                }

                FinishMultiSelection();
            }

            return isHandled;
        }

        /// <summary>
        /// Calls the HandleMultiSelectionStarted() method of every item in the list .
        /// </summary>
        private void StartMultiSelection()
        {
            foreach (var item in GetFlatItems())
            {
                item.HandleMultiSelectionStarted();
            }
        }
        /// <summary>
        /// Calls the HandleMultiSelectionFinished() method of every item in the list .
        /// </summary>
        private void FinishMultiSelection()
        {
            foreach (var item in GetFlatItems())
            {
                item.HandleMultiSelectionFinished();
            }
        }

        /// <summary>
        /// Gets a sequence of items that lays between the given items, items parameter included.
        /// </summary>
        /// <param name="item1">The start of the sequence.</param>
        /// <param name="item2">The end of the sequence.</param>
        private IEnumerable<SiIMultiSelectableItem> GetItemsBetween(SiIMultiSelectableItem item1, SiIMultiSelectableItem item2)
        {
            // With no anchor the range is empty, so a Shift-click with nothing selected selects
            // nothing.
            if (item1 != null)
            {
                if (item2 == null)
                {
                    yield break;
                }

                // Clicking the anchor again yields just that item.
                if (item1.Equals(item2))
                {
                    yield return item1;
                }
                else
                {
                    var allItems = GetFlatItems();
                    var startFound = false;
                    var endFound = false;

                    foreach (var item in allItems)
                    {
                        // Direction does not matter: whichever of the two comes first in flat
                        // order starts the range. Example: flat order A, A1, A2, B with anchor B
                        // and click on A1 yields A1, A2, B.
                        if (Equals(item, item1) ||
                            Equals(item, item2))
                        {
                            if (startFound == false)
                            {
                                startFound = true;
                            }
                            else
                            {
                                endFound = true;
                            }
                        }

                        // The matching item itself is yielded before the break, so both ends are
                        // included.
                        if (startFound)
                        {
                            yield return item;
                        }

                        // If only one end exists in the tree, every item from that end to the end
                        // of the list is yielded.
                        if (endFound)
                        {
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Provides a flat view of the items
        /// </summary>
        private IEnumerable<SiIMultiSelectableItem> GetFlatItems()
        {
            if (_cachedFlatItems == null)
            {
                // Built from _items at call time, so the result reflects the tree as it is when
                // the cache was last cleared.
                _cachedFlatItems = CreateFlatItems(this._items);
            }

            return _cachedFlatItems;
        }

        /// <summary>
        /// Depth-first pre-order: each parent is followed directly by all its descendants. Example:
        /// A with children A1 and A2, then B, gives A, A1, A2, B.
        /// </summary>
        private static IEnumerable<SiIMultiSelectableItem> CreateFlatItems(IEnumerable<SiIMultiSelectableItem> hierarchicalItems)
        {
            if (hierarchicalItems == null ||
                hierarchicalItems.Any() == false)
            {
                return Enumerable.Empty<SiIMultiSelectableItem>();
            }

            var flatItems = new List<SiIMultiSelectableItem>();

            foreach (var item in hierarchicalItems)
            {
                flatItems.Add(item);

                var subItems = item.GetSubItems();

                if (subItems != null)
                {
                    // Sub-items that do not implement the interface are skipped together with
                    // their whole subtree.
                    var flatSubItems = CreateFlatItems(subItems.OfType<SiIMultiSelectableItem>());
                    if (flatSubItems != null &&
                        flatSubItems.Any())
                    {
                        flatItems.AddRange(flatSubItems);
                    }
                }
            }

            return flatItems;
        }

        /// <summary>
        /// Indicates whether the control key is down or not.
        /// </summary>
        private static bool IsControlKeyDown()
        {
            // Reads the live keyboard state at call time rather than the state when the triggering
            // input event happened.
            return Keyboard.IsKeyDown(Key.LeftCtrl) ||
                   Keyboard.IsKeyDown(Key.RightCtrl);
        }

        /// <summary>
        /// Indicates whether the shift key is down or not.
        /// </summary>
        private static bool IsShiftKeyDown()
        {
            return Keyboard.IsKeyDown(Key.LeftShift) ||
                   Keyboard.IsKeyDown(Key.RightShift);
        }

        /// <summary>
        /// Indicates whether the A key is down or not.
        /// </summary>
        private static bool IsAKeyDown()
        {
            return Keyboard.IsKeyDown(Key.A);
        }
    }
}
