/*
 * Supplies the header row of an SiCDataGrid: it makes SiCDataGridColumnHeader containers and keeps
 * their position flags and neighbour links up to date. Each time a container is prepared, and each
 * time the parent grid raises ColumnDisplayIndexChanged, InvalidateLastItem recomputes which
 * visible header is first, which is last, which is last with content, and which visible columns
 * sit directly before and after each one. On Loaded the presenter finds the enclosing SiCDataGrid,
 * registers itself as that grid's ColumnHeadersPresenter and subscribes to its event. Unloaded
 * undoes both steps, so a presenter removed from the tree stops reacting to the grid.
 */
namespace FenraNo.CustomControls {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    public class SiCDataGridColumnHeadersPresenter : DataGridColumnHeadersPresenter {

        /// <summary>
        /// Holds the enclosing grid once it is found. A null lookup result is not stored as final,
        /// so the next access searches again.
        /// </summary>
        private SiCDataGrid _parentDataGrid;
        /// <summary>
        /// The grid is looked up lazily because the visual parent may not exist yet while the
        /// constructor runs.
        /// </summary>
        internal SiCDataGrid ParentDataGrid {
            get {
                if(this._parentDataGrid == null) {
                    this._parentDataGrid = SiCVisualTreeTools.FindParent<SiCDataGrid>(this, false);
                }
                return this._parentDataGrid;
            }
        }

        public SiCDataGridColumnHeadersPresenter() {
            // Hooking Loaded and Unloaded in the constructor lets the grid subscription follow the
            // presenter's presence in the visual tree. A presenter that is loaded again simply
            // re-subscribes.
            this.Loaded += new RoutedEventHandler(this.AttachColumnDisplayIndexChangedEventOnLoad);
            this.Unloaded += new RoutedEventHandler(this.DetachColumnDisplayIndexChangedEventOnUnload);
        }

        static SiCDataGridColumnHeadersPresenter() {
            // Makes WPF look up the theme style keyed by this type rather than the base
            // DataGridColumnHeadersPresenter style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCDataGridColumnHeadersPresenter), new FrameworkPropertyMetadata(typeof(SiCDataGridColumnHeadersPresenter)));
        }

        /// <summary>
        /// Recomputes the flags in a single pass over all items, with a nested pass for the
        /// neighbours, so the cost grows with the square of the column count. Example: visible
        /// headers at display indices 0, 2 and 3, where index 3 has null Content, give first = 0,
        /// last = 3 and last with content = 2. Header 2 gets 0 as its previous column and 3 as its
        /// next.
        /// </summary>
        internal void InvalidateLastItem() {
            if(Items != null && Items.Count > 0) {
                SiCDataGridColumnHeader lastPossibleColumn = null;
                SiCDataGridColumnHeader firstColumn = null;

                SiCDataGridColumnHeader lastColumnWithContent = null;

                for(int i = 0; i < Items.Count; i++) {
                    // An item may already be a header or may be a data item whose container has to
                    // be fetched. An item whose container has not been generated yet resolves to
                    // null and is skipped.
                    SiCDataGridColumnHeader currentColumn = Items[i] as SiCDataGridColumnHeader;
                    if(currentColumn == null) {
                        currentColumn = ItemContainerGenerator.ContainerFromItem(Items[i]) as SiCDataGridColumnHeader;
                    }
                    if(currentColumn != null) {
                        // All three flags are cleared before the winners are chosen, so only one
                        // header per flag ends up true.
                        currentColumn.IsFirstItem = false;
                        currentColumn.IsLastItem = false;
                        currentColumn.IsLastItemWithContent = false;
                        // Headers that are not Visible take no part in the first, last or
                        // neighbour choices, and their PreviousColumn and NextColumn are left
                        // unchanged.
                        if(currentColumn.Visibility == Visibility.Visible) {
                            // The comparisons are strict, so when two headers share a display
                            // index the one met earlier in Items keeps the mark.
                            if((lastColumnWithContent == null && currentColumn.Content != null) || (lastColumnWithContent != null && lastColumnWithContent.Column.DisplayIndex < currentColumn.Column.DisplayIndex && currentColumn.Content != null)) {
                                lastColumnWithContent = currentColumn;
                            }
                            if(lastPossibleColumn == null || (lastPossibleColumn != null && lastPossibleColumn.Column.DisplayIndex < currentColumn.Column.DisplayIndex)) {
                                lastPossibleColumn = currentColumn;
                            }
                            if(firstColumn == null || (firstColumn != null && firstColumn.Column.DisplayIndex > currentColumn.Column.DisplayIndex)) {
                                firstColumn = currentColumn;
                            }
                            SiCDataGridColumnHeader previousColumn = null;
                            SiCDataGridColumnHeader nextColumn = null;
                            // This inner scan keeps the nearest visible header on each side: the
                            // largest display index below the current header and the smallest one
                            // above it.
                            for(int j = 0; j < Items.Count; j++) {
                                SiCDataGridColumnHeader matchingColumnHeader = Items[j] as SiCDataGridColumnHeader;
                                if(matchingColumnHeader == null) {
                                    matchingColumnHeader = ItemContainerGenerator.ContainerFromItem(Items[j]) as SiCDataGridColumnHeader;
                                }
                                if(matchingColumnHeader != null && matchingColumnHeader != currentColumn && matchingColumnHeader.Visibility == Visibility.Visible) {
                                    if((previousColumn == null && matchingColumnHeader.DisplayIndex < currentColumn.DisplayIndex) || (previousColumn != null && matchingColumnHeader.DisplayIndex < currentColumn.DisplayIndex && matchingColumnHeader.DisplayIndex > previousColumn.DisplayIndex)) {
                                        // A neighbour without a Column is never chosen, because it
                                        // could not supply a column for the links below.
                                        if(matchingColumnHeader.Column != null) {
                                            previousColumn = matchingColumnHeader;
                                        }
                                    }
                                    if((nextColumn == null && matchingColumnHeader.DisplayIndex > currentColumn.DisplayIndex) || (nextColumn != null && matchingColumnHeader.DisplayIndex > currentColumn.DisplayIndex && matchingColumnHeader.DisplayIndex < nextColumn.DisplayIndex && nextColumn.Column != null)) {
                                        if(matchingColumnHeader.Column != null) {
                                            nextColumn = matchingColumnHeader;
                                        }
                                    }
                                }
                            }
                            // The "as" cast yields null when the neighbouring column does not
                            // implement SiIDataGridColumn, so such a column looks like no
                            // neighbour.
                            currentColumn.PreviousColumn = previousColumn != null ? previousColumn.Column as SiIDataGridColumn : null;
                            currentColumn.NextColumn = nextColumn != null ? nextColumn.Column as SiIDataGridColumn : null;
                        }
                    }
                }
                // The flags are set only after every header has been compared, because the winners
                // are known only then.
                if(firstColumn != null) {
                    firstColumn.IsFirstItem = true;
                }
                if(lastPossibleColumn != null) {
                    lastPossibleColumn.IsLastItem = true;
                }
                if(lastColumnWithContent != null) {
                    lastColumnWithContent.IsLastItemWithContent = true;
                }
            }
        }

        protected override bool IsItemItsOwnContainerOverride(object item) {
            // Items that are already headers serve as their own containers. This is what makes the
            // direct cast in InvalidateLastItem succeed.
            return item is SiCDataGridColumnHeader;
        }

        protected override DependencyObject GetContainerForItemOverride() {
            return new SiCDataGridColumnHeader();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item) {
            base.PrepareContainerForItemOverride(element, item);
            SiCDataGridColumnHeader columnHeader = element as SiCDataGridColumnHeader;
            if(columnHeader != null) {
                // Every prepared container triggers a full recompute, so generating n headers runs
                // InvalidateLastItem n times.
                columnHeader.SetValue(SiCFrameworkElementService.PreventVisualEnabledStackingProperty, true);
            }
            this.InvalidateLastItem();
        }

        private void ParentDataGrid_ColumnDisplayIndexChanged(object sender, DataGridColumnEventArgs e) {
            this.InvalidateLastItem();
        }

        private void AttachColumnDisplayIndexChangedEventOnLoad(object sender, RoutedEventArgs e) {
            if(this.ParentDataGrid != null) {
                // Registers this presenter on the grid so the grid can reach its header row.
                this.ParentDataGrid.ColumnHeadersPresenter = this;
                this.ParentDataGrid.ColumnDisplayIndexChanged += new EventHandler<DataGridColumnEventArgs>(this.ParentDataGrid_ColumnDisplayIndexChanged);
            }
        }

        private void DetachColumnDisplayIndexChangedEventOnUnload(object sender, RoutedEventArgs e) {
            if(this.ParentDataGrid != null) {
                this.ParentDataGrid.ColumnHeadersPresenter = null;
                // Removal with a new delegate instance works because delegates compare equal when
                // they have the same target and method.
                this.ParentDataGrid.ColumnDisplayIndexChanged -= new EventHandler<DataGridColumnEventArgs>(this.ParentDataGrid_ColumnDisplayIndexChanged);
            }
        }
    }
}
