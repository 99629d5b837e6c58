/*
 * A DataGrid that sorts SiCDataGridTextColumn columns by putting a per-column comparer into the
 * ListCollectionView's CustomSort, instead of the DataGrid's default sorting. Header clicks reach
 * sortColumn through OnSorting and toggle the direction. The Loaded handler calls it once without
 * toggling, so a direction already set on the first column is applied. OnPropertyChanged keeps
 * GroupStyleWrapper in the GroupStyle collection only while the grid has items. The static
 * constructor turns AutoGenerateColumns off by default and hooks IsEnabled changes to re-coerce
 * the add/delete row flags and requery commands.
 */
namespace FenraNo
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Threading;
    using System.Windows.Input;

    #region SiCDataGrid Class

    /// <summary>
    /// Custom DataGrid
    /// </summary>

    public class SiCDataGrid : DataGrid
    {
        #region Members

        /// <summary>
        /// Dependency property GroupStyleWrapper
        /// </summary>
        public static readonly DependencyProperty GroupStyleWrapperProperty;

        #endregion

        #region Properties

        /// <summary>
        /// GetSets the group style wrapper.
        /// Property GroupStyleWrapper
        /// </summary>
        [Description("Diese Property dient als quasi Wrapper der eigentlichen GroupStyle-Property. Sobald Items in das DataGrid geladen wurden wird der hier als Wrapper definierte GroupStyle als richtiger GroupStyle gesetzt. ")]
        [Browsable(true)]
        [Category("Evvovik")]
        public GroupStyle GroupStyleWrapper
        {
            get { return (GroupStyle)GetValue(GroupStyleWrapperProperty); }
            set { SetValue(GroupStyleWrapperProperty, value); }
        }

        #endregion

        #region Constructors & Destructors

        /// <summary>
        /// Initializes the <see cref="SiCDataGrid"/> class.
        /// </summary>
        ///
        static SiCDataGrid()
        {
            // Register the Proerties
            GroupStyleWrapperProperty = DependencyProperty.Register("GroupStyleWrapper", typeof(GroupStyle), typeof(SiCDataGrid));

            // Override the IsEnabled Property Metadata
            IsEnabledProperty.OverrideMetadata(typeof(SiCDataGrid), new FrameworkPropertyMetadata(OnIsEnabledChanged));

            // Override the AutoGenerateColumns Property Metadata
            AutoGenerateColumnsProperty.OverrideMetadata(typeof(SiCDataGrid), new FrameworkPropertyMetadata(false));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SiCDataGrid"/> class.
        /// </summary>
        public SiCDataGrid()
        {
            // Subscribed per instance, so the initial sort is applied once the grid is loaded
            // rather than at construction.
            Loaded += new RoutedEventHandler(SiCDataGrid_Loaded);
        }

        #endregion

        #region Methods

        #region Events

        /// <summary>
        /// Handles Loaded event of SiCDataGrid.
        /// Sorts the first column of DataGrid, if there is any.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        void SiCDataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // Only the first column is considered, and only when it is a SiCDataGridTextColumn.
            // Passing false keeps its current SortDirection, and sortColumn does nothing when that
            // direction is unset.
            if (Columns.Count > 0)
            {
                DataGridTextColumn column = Columns[0] as DataGridTextColumn;
                if (column != null && column is SiCDataGridTextColumn)
                {
                    sortColumn(column as SiCDataGridTextColumn, false);
                }
            }
        }

        /// <summary>
        /// Handle the sorting in the view. Is called whenever the user sorts by clicking
        /// the column header in the DataGrid. This is a RoutedEvent.
        /// </summary>
        /// <param name="eventArgs">Raising event args.</param>
        protected override void OnSorting(DataGridSortingEventArgs eventArgs)
        {
            // Set DataGridTextColumn sorting properties depending on column type.
            if (eventArgs.Column is SiCDataGridTextColumn)
            {
                SiCDataGridTextColumn column = eventArgs.Column as SiCDataGridTextColumn;
                if (column != null)
                {
                    // Marking the event handled stops the DataGrid's own sorting for these
                    // columns. Every other column type falls through to base.OnSorting.
                    eventArgs.Handled = true;
                    foreach (DataGridColumn otherColumn in Columns)
                    {
                        if (otherColumn != column)
                        {
                            otherColumn.SortDirection = null;
                        }
                    }
                    sortColumn(column);
                }
            }
            else
            {
                base.OnSorting(eventArgs);
            }
        }

        /// <summary>
        /// Sorts the rows with respect to the selected column type and current sort direction.
        /// </summary>
        /// <param name="column">DataGridTextColumn</param>
        /// <param name="switchDirection">
        /// Flag which indicates whether to change sorting direction or not.
        /// </param>
        private void sortColumn(SiCDataGridTextColumn column, bool switchDirection = true)
        {
            // This is the Loaded path on an unsorted column: there is no direction to restore, so
            // the view is left untouched.
            if (!column.SortDirection.HasValue && !switchDirection)
            {
                return;
            }

            IComparer customSort = null;
            // CustomSort exists only on ListCollectionView. If the default view of ItemsSource is
            // another type, nothing is sorted and the column's direction is not changed.
            ListCollectionView lcv =
                CollectionViewSource.GetDefaultView(this.ItemsSource) as ListCollectionView;
            if (lcv != null)
            {
                // Get CurrentColumnComparer of specified column and 
                // use it.
                customSort = column.CurrentColumnComparer;
                if (customSort == null)
                {
                    // This fallback compares whole row items, not the bound property. It is used
                    // only when no property path is known; otherwise SortDescriptions are used.
                    customSort = new System.Collections.Comparer(Thread.CurrentThread.CurrentUICulture);
                }

                // The path stays empty when the column's binding is not a plain Binding or has no
                // Path.
                string propertyPath = string.Empty;
                if (column.Binding != null)
                {
                    if (column.Binding is Binding)
                    {
                        Binding binding = (Binding)column.Binding;
                        if (binding.Path != null)
                        {
                            propertyPath = binding.Path.Path;
                        }
                    }

                    // Only a SiCComparatorBase receives the property path and direction. A plain
                    // comparer is given neither; without a column comparer the path and direction
                    // are applied through SortDescriptions below.
                    SiCComparatorBase customComparer = customSort as SiCComparatorBase;

                    ListSortDirection direction;
                    if (switchDirection)
                    {
                        // Toggle rule: a null or Descending direction becomes Ascending, and
                        // Ascending becomes Descending. Clicking an unsorted column three times
                        // gives Ascending, then Descending, then Ascending.
                        direction = (column.SortDirection == null
                            || column.SortDirection == ListSortDirection.Descending) ?
                                ListSortDirection.Ascending : ListSortDirection.Descending;
                    }
                    else
                    {
                        // Reached only with a non-null direction, because of the early return
                        // above. Descending stays Descending; Ascending stays Ascending.
                        direction = (column.SortDirection == ListSortDirection.Descending) ? ListSortDirection.Descending : ListSortDirection.Ascending;
                    }

                    column.SortDirection = direction;

                    if (customComparer != null)
                    {
                        customComparer.PropertyName = propertyPath;
                        customComparer.SortDirection = direction;
                    }
                }

                // Assigning CustomSort re-sorts the view. It is assigned even when the column has
                // no Binding, in which case the direction was not updated and no path was passed.
                if (column.CurrentColumnComparer == null && !string.IsNullOrEmpty(propertyPath) && column.SortDirection.HasValue)
                {
                    using (lcv.DeferRefresh())
                    {
                        lcv.CustomSort = null;
                        lcv.SortDescriptions.Clear();
                        lcv.SortDescriptions.Add(new SortDescription(propertyPath, column.SortDirection.Value));
                    }
                }
                else
                {
                    lcv.CustomSort = customSort;
                }
            }
        }

        /// <summary>
        /// Called when the value of any dependency property changes.
        /// </summary>
        /// <param name="e">Arguments of the event.</param>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // Make sure to add the eventually defined GroupStyleWrapper to the GroupStyles in case items are loaded or deleted
            // and that items are loaded.
            base.OnPropertyChanged(e);

            // The wrapper is added only when items appear and GroupStyle is still empty, so it is
            // never added twice. It is removed once the grid has no items. Example: binding an
            // empty list adds nothing; adding the first row adds the wrapper; removing the last
            // row removes it again.
            if (e.Property == ItemsControl.HasItemsProperty && this.GroupStyle != null && GroupStyleWrapper != null)
            {
                if (this.HasItems && this.GroupStyle.Count == 0)
                {
                    this.GroupStyle.Add(this.GroupStyleWrapper);
                }
                else if (!this.HasItems)
                {
                    this.GroupStyle.Remove(this.GroupStyleWrapper);
                }
            }
            else if (e.Property == GroupStyleWrapperProperty && this.GroupStyle != null)
            {
                // When the wrapper itself is replaced, the old style is always removed. The new
                // one is added only if rows exist; otherwise the HasItems branch adds it later.
                // Unlike that branch, this one adds even if GroupStyle already holds other
                // entries.
                if (e.OldValue is GroupStyle)
                {
                    this.GroupStyle.Remove(e.OldValue as GroupStyle);
                }

                if (e.NewValue is GroupStyle && this.HasItems)
                {
                    this.GroupStyle.Add(e.NewValue as GroupStyle);
                }
            }
        }

        #endregion

        /// <summary>
        /// Method OnIsEnabledChanged
        /// </summary>
        /// <param name="d">Object</param>
        /// <param name="e">Event args</param>
        static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Re-coercing makes any coercion the DataGrid applies to these two properties be
            // evaluated again against the new IsEnabled value.
            d.CoerceValue(CanUserAddRowsProperty);
            d.CoerceValue(CanUserDeleteRowsProperty);
            // Forces commands to re-run CanExecute, so controls bound to grid commands pick up the
            // changed enabled state.
            CommandManager.InvalidateRequerySuggested();
        }

        #endregion
    }

    #endregion
}
