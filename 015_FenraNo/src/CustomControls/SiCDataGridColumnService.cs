using System.Windows;
using System.Windows.Input;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Service with attached properties for the columns of a SiCDataGrid.
    /// </summary>
    public static class SiCDataGridColumnService
    {
        /// <summary>
        /// When <c>true</c>, the grid does not sort the column itself but executes <see cref="SortCommandProperty"/>.
        /// </summary>
        public static readonly DependencyProperty IsSortedByViewModelProperty =
            DependencyProperty.RegisterAttached("IsSortedByViewModel", typeof(bool), typeof(SiCDataGridColumnService), new PropertyMetadata(false));

        /// <summary>
        /// Command that sorts the column in the view model; it gets the column as <see cref="SiISortedCommandParameter"/>.
        /// </summary>
        public static readonly DependencyProperty SortCommandProperty =
            DependencyProperty.RegisterAttached("SortCommand", typeof(ICommand), typeof(SiCDataGridColumnService));

        /// <summary>
        /// When <c>true</c>, the cells of the column do not show the selection.
        /// </summary>
        public static readonly DependencyProperty PreventVisualSelectionProperty =
            DependencyProperty.RegisterAttached("PreventVisualSelection", typeof(bool), typeof(SiCDataGridColumnService), new PropertyMetadata(false));

        public static void SetIsSortedByViewModel(DependencyObject d, bool value) => d.SetValue(IsSortedByViewModelProperty, value);

        public static bool GetIsSortedByViewModel(DependencyObject d) => (bool)d.GetValue(IsSortedByViewModelProperty);

        public static void SetSortCommand(DependencyObject d, ICommand value) => d.SetValue(SortCommandProperty, value);

        public static ICommand GetSortCommand(DependencyObject d) => (ICommand)d.GetValue(SortCommandProperty);

        public static void SetPreventVisualSelection(DependencyObject d, bool value) => d.SetValue(PreventVisualSelectionProperty, value);

        public static bool GetPreventVisualSelection(DependencyObject d) => (bool)d.GetValue(PreventVisualSelectionProperty);
    }
}
