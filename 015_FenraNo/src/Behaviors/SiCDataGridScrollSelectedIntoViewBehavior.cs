/*
 * Subscribes to the grid's SelectionChanged event on attach and unsubscribes on detach; for each
 * selection raised by the grid itself, it queues a deferred step that makes the selected item
 * current and scrolls it into view.
 */
using System;
using System.Windows.Controls;
using FenraNo.CustomControls;

namespace FenraNo.Behaviors
{
    /// <summary>
    /// Behaviour that automatically scrolls the selected index in the DataGrid
    /// into view.
    /// </summary>
    public class SiCDataGridScrollSelectedIntoViewBehavior : System.Windows.Interactivity.Behavior<SiCDataGrid>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            this.AssociatedObject.SelectionChanged += this.AssociatedObject_SelectionChanged;
        }

        /// <summary>
        /// Scroll the selected index into view if the selection came from the
        /// DataGrid (and not by direct manipulation of the underlying collection)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AssociatedObject_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            //Only handle it when the selection was made in the DataGrid
            if ((sender is SiCDataGrid) &&
                (e.OriginalSource is SiCDataGrid))
            {
                SiCDataGrid grid = sender as SiCDataGrid;
                // Deferred to Loaded priority so the scroll runs after the selection change and
                // pending layout work have finished; by then the selection may have been cleared,
                // hence the null check.
                grid.Dispatcher.BeginInvoke((Action)(() =>
                {
                    if (grid.SelectedItem != null)
                    {
                        // Forces a layout pass so row containers exist before scrolling.
                        grid.UpdateLayout();

                        // Keeps the items view's current item in step with the selection.
                        grid.Items.MoveCurrentTo(grid.SelectedItem);
                        grid.ScrollIntoView(grid.SelectedItem);
                    }

                }), System.Windows.Threading.DispatcherPriority.Loaded, Array.Empty<object>());
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            this.AssociatedObject.SelectionChanged -= this.AssociatedObject_SelectionChanged;
        }
    }
}
