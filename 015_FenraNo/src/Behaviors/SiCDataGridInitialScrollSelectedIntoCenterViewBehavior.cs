/*
 * On the grid's own Loaded event, queues work at Loaded priority that scrolls the selected item to
 * about the vertical centre of the view. It acts only when the template's ScrollViewer scrolls by
 * item, where offsets count rows, so the item's index can be used directly as an offset.
 */
using FenraNo.CustomControls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Threading;


namespace FenraNo.Behaviors
{
    /// <summary>
    /// 使控件在加载完成后滚动到SelectedItem处
    /// </summary>
    public class SiCDataGridInitialScrollSelectedIntoCenterViewBehavior : Behavior<SiCDataGrid>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.Loaded += AssociatedObject_Loaded;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            this.AssociatedObject.Loaded -= AssociatedObject_Loaded;
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            // Ignores Loaded notifications that come from any element other than a SiCDataGrid.
            if (sender is SiCDataGrid &&
                (e.OriginalSource is SiCDataGrid)
                )
            {
                SiCDataGrid grid = sender as SiCDataGrid;
                grid.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    if (grid.SelectedItem != null)
                    {
                        // Forces a layout pass so the template parts exist and the viewport size
                        // is current before they are read.
                        grid.UpdateLayout();
                        ScrollViewer sv = grid.Template?.FindName("DG_ScrollViewer", grid) as ScrollViewer;
                        if (sv != null && sv.CanContentScroll)
                        {
                            // Making the selected item current turns CurrentPosition into its
                            // index in the items view.
                            grid.Items.MoveCurrentTo(grid.SelectedItem);
                            double selectedPos = grid.Items.CurrentPosition;
                            double viewPortHeight = sv.ViewportHeight;
                            // Both values are in rows: selected index 50 with a 20-row viewport
                            // gives 50 - 10 + 1 = 41, which is then clamped to the range 0 to
                            // ScrollableHeight.
                            double offset = selectedPos - viewPortHeight / 2 + 1;
                            if (offset < 0)
                                offset = 0;
                            else if (offset > sv.ScrollableHeight)
                                offset = sv.ScrollableHeight;
                            sv.ScrollToVerticalOffset(offset);
                        }
                    }
                }), DispatcherPriority.Loaded);
            }
        }

    }
}
