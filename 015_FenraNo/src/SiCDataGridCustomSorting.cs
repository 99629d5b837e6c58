/*
 * Lets a DataGrid hand column sorting to a comparer attached to each column. Setting
 * AllowCustomSort to true on a grid subscribes HandleCustomSorting to the grid's Sorting event. On
 * a header click, the handler needs two things: the grid's ItemsSource must be a
 * ListCollectionView, and the clicked column must carry a SiICustomColumnComparer. If both are
 * present, it takes over the sort, flips the direction, passes the column's sort member path and
 * new direction to the comparer, and installs the comparer as the view's CustomSort. If either is
 * missing, the grid's built-in sorting runs unchanged.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace FenraNo
{
    public class SiCDataGridCustomSorting
    {
        /// <summary>
        /// Registered with no default value, so it reads null until set on a column, and a null
        /// comparer leaves that column to the grid's own sorting.
        /// </summary>
        public static readonly DependencyProperty CustomComparerProperty =
            DependencyProperty.RegisterAttached("CustomComparer", typeof(SiICustomColumnComparer), typeof(DataGridColumn));

        public static SiICustomColumnComparer GetCustomComparer(DataGridColumn gridColumn)
        {
            return (SiICustomColumnComparer)gridColumn.GetValue(CustomComparerProperty);
        }

        public static void SetCustomComparer(DataGridColumn gridColumn, SiICustomColumnComparer value)
        {
            gridColumn.SetValue(CustomComparerProperty, value);
        }



        public static readonly DependencyProperty AllowCustomSortProperty =
           DependencyProperty.RegisterAttached("AllowCustomSort", typeof(bool), typeof(DataGrid), new UIPropertyMetadata(false, OnAllowCustomSortChanged));

        public static bool GetAllowCustomSort(DataGrid grid)
        {
            return (bool)grid.GetValue(AllowCustomSortProperty);
        }

        public static void SetAllowCustomSort(DataGrid grid, bool value)
        {
            grid.SetValue(AllowCustomSortProperty, value);
        }

        private static void OnAllowCustomSortChanged(DependencyObject grid, DependencyPropertyChangedEventArgs e)
        {
            DataGrid dataGrid = grid as DataGrid;
            if (dataGrid == null)
            {
                return;
            }

            bool oldAllow = (bool)e.OldValue;
            bool newAllow = (bool)e.NewValue;

            // A change callback only fires when the value really changes, so the else branch is
            // the true-to-false case; it unsubscribes the handler added here.
            if (!oldAllow && newAllow)
            {
                dataGrid.Sorting += new DataGridSortingEventHandler(HandleCustomSorting);
            }
            else
            {
                dataGrid.Sorting -= new DataGridSortingEventHandler(HandleCustomSorting);
            }
        }

        private static void HandleCustomSorting(object sender, DataGridSortingEventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;
            // The flag is read again at sort time, so a grid whose flag was switched off mid-event
            // gets the default sort.
            if (dataGrid == null || (!GetAllowCustomSort(dataGrid)))
            {
                return;
            }

            // Only sort when the ItemsSource is a ListCollectionView
            ListCollectionView view = dataGrid.ItemsSource as ListCollectionView;
            // Returning without setting Handled lets the DataGrid sort the normal way, for example
            // when ItemsSource is a plain list.
            if (view == null)
            {
                return;
            }

            // Get the custom comparer of the column.
            SiICustomColumnComparer columnComparer = GetCustomComparer(e.Column);
            // Columns without a comparer return here unhandled, so custom and default sorting can
            // be mixed column by column in one grid.
            if (columnComparer == null)
            {
                return;
            }

            // The sort will be handled here, not by the binding.
            e.Handled = true;

            // Switch the sort order
            System.ComponentModel.ListSortDirection direction = (e.Column.SortDirection != System.ComponentModel.ListSortDirection.Ascending) ?
                System.ComponentModel.ListSortDirection.Ascending : System.ComponentModel.ListSortDirection.Descending;

            // A column that was never sorted has a null SortDirection, which is not Ascending, so
            // the first click sorts ascending; the next click sees Ascending and switches to
            // descending.
            columnComparer.SortMemberPath = e.Column.SortMemberPath;
            // The column and the comparer get the same direction, so the header arrow matches the
            // order, and the next click reads back the direction set here.
            e.Column.SortDirection = columnComparer.SortDirection = direction;

            // Apply the sort
            view.CustomSort = columnComparer;
        }
    }
}
